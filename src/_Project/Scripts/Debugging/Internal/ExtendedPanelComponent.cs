/*
 * Panel of buttons that toggle its Log, Stats and DebugObject child panels and take screenshots;
 * m_Group is shown only while the panel is open. The screenshot shortcut is polled in OnUpdate,
 * which the parent calls only while this panel is open, so the key does nothing otherwise.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Pelnono.Debugging.Internal
{
    public sealed class ExtendedPanelComponent : ConsoleComponent
    {
        [SerializeField] private Transform m_Group = null;
        
        [SerializeField] private Button m_LogButton = null;
        [SerializeField] private Button m_StatsButton = null;
        [SerializeField] private Button m_DebugObjectButton = null;
        [SerializeField] private Button m_ScreenshotButton = null;
        [SerializeField] private KeyCode m_ScreenshotShortcut = KeyCode.F6;

        /// <summary>
        /// Each toggle needs a child of the matching type in m_ChildComponents, because ToggleOpen
        /// is called on the lookup result without a check.
        /// </summary>
        private void OnLogClick()
        {
            GetConsoleComponent<LogComponent>().ToggleOpen();
        }

        private void OnStatsClick()
        {
            GetConsoleComponent<StatsComponent>().ToggleOpen();
        }

        private void OnDebugObjectClick()
        {
            GetConsoleComponent<DebugObjectComponent>().ToggleOpen();
        }

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);
            m_LogButton.onClick.AddListener(OnLogClick);
            m_StatsButton.onClick.AddListener(OnStatsClick);
            m_DebugObjectButton.onClick.AddListener(OnDebugObjectClick);
            m_ScreenshotButton.onClick.AddListener(TakeScreenshot);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (Input.GetKeyDown(m_ScreenshotShortcut))
                TakeScreenshot();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            m_Group.gameObject.SetActive(true);
        }

        protected override void OnClose()
        {
            base.OnClose();
            m_Group.gameObject.SetActive(false);
        }

        private void TakeScreenshot()
        {
            // Ensure directory ///////////////////////////////////////////////////
            if (!Directory.Exists("Screenshots"))
                Directory.CreateDirectory("Screenshots");

            // A relative path named down to the second, so two captures within the same second map
            // to the same file name.
            string screenshotPath = $"Screenshots/{GetDateTimeString()}.png";

            try
            {
                // Any exception from the capture is swallowed, so a failed screenshot leaves the
                // console running and logs nothing.
                ScreenCapture.CaptureScreenshot(screenshotPath);
            }
            catch (Exception) { }
        }

        private string GetDateTimeString()
        {
            return DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        }
    }
}
