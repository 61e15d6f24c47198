/*
 * Mirrors Unity log messages into a text panel. Every message received between Initialize and
 * Shutdown is appended to m_TextHistory. The visible text is at most 32 lines starting at
 * m_TextHistoryOffset. It is rebuilt at once when the panel is open; otherwise it is marked dirty
 * and rebuilt on the next OnOpen.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using Math = System.Math;

namespace Pelnono.Debugging.Internal
{
    public sealed class LogComponent : ConsoleComponent
    {
        [SerializeField] private Transform m_Group = null;
        [SerializeField] private Text m_LogText = null;

        private int m_MaxLinesToDisplay = 32;
        private int m_TextHistoryOffset = 0;
        private bool m_TextDirty = false;
        private List<LogEntry> m_TextHistory = new List<LogEntry>();
        private StringBuilder m_LogTextBuilder = new StringBuilder();

        private struct LogEntry
        {
            public string Condition;
            public string StackTrace;
            public LogType Type;
        }

        private void OnApplicationLog(string condition, string stackTrace, LogType type)
        {
            AddEntry(new LogEntry
            {
                Condition = condition,
                StackTrace = stackTrace,
                Type = type
            });

            if (IsOpen)
                m_LogText.text = BuildText();
            else
                m_TextDirty = true;
        }

        /// <summary>
        /// Shows only each entry's Condition, one per line, with no trailing newline.
        /// </summary>
        private string BuildText()
        {
            m_LogTextBuilder.Length = 0;

            for (int i = 0; i < m_MaxLinesToDisplay; ++i)
            {
                int index = i + m_TextHistoryOffset;
                if (index >= m_TextHistory.Count)
                    break;

                if (i > 0)
                    m_LogTextBuilder.Append('\n');

                m_LogTextBuilder.Append(m_TextHistory[index].Condition);
            }

            return m_LogTextBuilder.ToString();
        }

        private void AddEntry(in LogEntry inEntry)
        {
            if ((m_TextHistoryOffset + m_MaxLinesToDisplay) >= m_TextHistory.Count)
                m_TextHistoryOffset = Math.Max(m_TextHistory.Count - m_MaxLinesToDisplay + 1, 0);

            m_TextHistory.Add(inEntry);
        }

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);
            Application.logMessageReceived += OnApplicationLog;
        }

        public override void Shutdown()
        {
            // Unsubscribes before the base shutdown, since the static event would otherwise keep
            // calling this component.
            Application.logMessageReceived -= OnApplicationLog;
            base.Shutdown();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            m_Group.gameObject.SetActive(true);

            if (m_TextDirty)
            {
                m_TextDirty = false;
                m_LogText.text = BuildText();
            }
        }

        protected override void OnClose()
        {
            // The group is hidden before the base OnClose runs.
            m_Group.gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
