/*
 * Draws a small IMGUI overlay with frame rate and managed memory, centred horizontally near the
 * top of the screen. LateUpdate ticks a FramerateCounter once per frame. About once a second the
 * counter calls OnNewEntry, which rebuilds the cached text and picks its colour, while OnGUI only
 * draws that string. Escape toggles visibility.
 */
using UnityEngine;
using System.Text;
using System;

namespace Pelnono.Debugging
{
    public class MinimalDebugConsole : MonoBehaviour
    {
        [SerializeField] private Font m_Font = null;
        [SerializeField] private Rect m_Box = new Rect(8, 8, 256, 56);

        private StringBuilder m_TextBuilder;
        private string m_Text;
        private bool m_Visible = true;
        private Texture2D m_BackgroundTexture;
        private GUIStyle m_FontStyle;
        private FramerateCounter m_Counter;

        private void Awake()
        {
            Color backgroundColor = Color.black;
            backgroundColor.a = 0.5f;

            // A 2x2 half-transparent black texture serves as the label background. It is created
            // at runtime, hence the Destroy in OnDestroy.
            m_BackgroundTexture = new Texture2D(2, 2);
            m_BackgroundTexture.SetPixels(new Color[] { backgroundColor, backgroundColor, backgroundColor, backgroundColor });
            m_BackgroundTexture.Apply();

            m_FontStyle = new GUIStyle();
            m_FontStyle.normal.textColor = Color.white;
            m_FontStyle.font = m_Font;
            m_FontStyle.alignment = TextAnchor.MiddleLeft;
            m_FontStyle.normal.background = m_BackgroundTexture;
            m_FontStyle.padding = new RectOffset(8, 8, 8, 8);

            // A history of one entry is enough, since each entry is consumed by the callback as
            // soon as it arrives.
            m_Counter = new FramerateCounter(1);
            m_Counter.OnNewEntry = OnNewEntry;

            m_TextBuilder = new StringBuilder(64);
            m_Text = String.Empty;

            // Skips IMGUI's layout pass, since only GUI.Label with a fixed rect is used.
            useGUILayout = false;
        }

        private void OnDestroy()
        {
            Destroy(m_BackgroundTexture);
        }

        private void OnNewEntry(ref FramerateCounter.Entry inEntry)
        {
            // While hidden, no text is built, so after showing again the old text stays until the
            // next entry arrives.
            if (!m_Visible)
                return;

            m_TextBuilder.Length = 0;
            // The d2 format pads to two digits, and the percent is truncated: 27 fps against a
            // target of 30 is 0.9, which gives FPS 27 (90%).
            m_TextBuilder
                .Append("FPS ")
                .Append(inEntry.FramesPerSecond.ToString("d2"))
                .Append(" (")
                .Append(((int) (inEntry.PercentOfDesired * 100f)).ToString("d2"))
                .Append("%)")

                .Append("\nMEM ")
                .Append(DebugPlugins.GetUsedMemorySize().ToString("f1"))
                .Append(" MB");
            m_Text = m_TextBuilder.ToString();

            // The thresholds here are 0.25 and 0.8, looser than the stats panel's 0.5 and 0.9.
            if (inEntry.PercentOfDesired < 0.25f)
                m_FontStyle.normal.textColor = Color.red;
            else if (inEntry.PercentOfDesired < 0.8f)
                m_FontStyle.normal.textColor = Color.yellow;
            else
                m_FontStyle.normal.textColor = Color.white;
        }

        private void LateUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                m_Visible = !m_Visible;

            m_Counter.Tick();
        }

        private void OnGUI()
        {
            if (!m_Visible) return;

            // Recentred on every draw so the overlay follows screen size changes. Only x moves; y
            // keeps its serialized value.
            m_Box.x = (Screen.width - m_Box.width) * 0.5f;
            GUI.Label(m_Box, m_Text, m_FontStyle);
        }
    }
}
