/*
 * Writes the current frame statistics into three text fields on every stat refresh while this
 * panel is open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelnono.Debugging.Internal
{
    public sealed class FrameStatsComponent : ConsoleComponent
    {
        [SerializeField] private Text m_FPSText = null;
        [SerializeField] private Text m_AvgMSText = null;
        [SerializeField] private Text m_MemoryText = null;

        public void UpdateStats(FramerateCounter.Entry inEntry)
        {
            // The 00 format pads to two digits, so 7 shows as 07fps.
            m_FPSText.text = inEntry.FramesPerSecond.ToString("00") + "fps";
            m_AvgMSText.text = inEntry.AvgMillisecs.ToString("00.00") + "ms";
            // Memory is read at refresh time; it is not taken from the entry.
            m_MemoryText.text = DebugPlugins.GetUsedMemorySize().ToString("00.00") + "MB";

            // The colour follows the share of the target rate. Against a target of 60, 20 fps is
            // 0.33 and shows red, 45 fps is 0.75 and shows yellow, and 54 fps or more shows white.
            if (inEntry.PercentOfDesired < 0.5)
                m_FPSText.color = Color.red;
            else if (inEntry.PercentOfDesired < 0.9)
                m_FPSText.color = Color.yellow;
            else
                m_FPSText.color = Color.white;
        }

        public override void OnStatRefresh()
        {
            base.OnStatRefresh();
            UpdateStats(m_Console.FrameStats);
        }
    }
}
