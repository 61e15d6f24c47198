/*
 * Collects key/value statistics from every console module on each stat refresh while this panel is
 * open. It shows them as two text columns, keys in one and values in the other, with line i of
 * each column belonging to the same stat.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Pelnono.Debugging.Internal
{
    public sealed class StatsComponent : ConsoleComponent
    {
        [SerializeField] private Transform m_Group = null;
        [SerializeField] private Text m_KeyText = null;
        [SerializeField] private Text m_ValueText = null;

        /// <summary>
        /// Refilled from scratch on every refresh, so a stat that a module stops reporting
        /// disappears.
        /// </summary>
        private ConsoleStats m_Stats = new ConsoleStats();
        private StringBuilder m_KeyBuilder = new StringBuilder();
        private StringBuilder m_ValueBuilder = new StringBuilder();

        private void BuildStats()
        {
            m_KeyBuilder.Length = 0;
            m_ValueBuilder.Length = 0;
            
            // Each pair adds one line to both builders, which keeps the two columns aligned line
            // for line.
            foreach (var kv in m_Stats)
            {
                var key = kv.Key;
                var value = kv.Value.ToString();

                if (m_KeyBuilder.Length > 0)
                    m_KeyBuilder.Append('\n');

                m_KeyBuilder.Append(key);

                if (m_ValueBuilder.Length > 0)
                    m_ValueBuilder.Append('\n');

                m_ValueBuilder.Append(value);
            }

            m_KeyText.text = m_KeyBuilder.ToString();
            m_ValueText.text = m_ValueBuilder.ToString();
        }

        public override void OnStatRefresh()
        {
            base.OnStatRefresh();
            m_Stats.Clear();

            foreach (IConsoleModule module in m_Console.Modules)
            {
                module.ReportStats(m_Stats);
            }

            BuildStats();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            m_Group.gameObject.SetActive(true);
            // Cleared so that values from the last time the panel was open are not shown before
            // the next refresh.
            m_KeyText.text = string.Empty;
            m_ValueText.text = string.Empty;
        }

        protected override void OnClose()
        {
            base.OnClose();
            m_Group.gameObject.SetActive(false);
        }
    }
}
