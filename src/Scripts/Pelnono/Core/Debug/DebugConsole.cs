/*
 * In debug builds only, this component acts as a single console instance that opens and closes a
 * main panel by key or button, tracks frame timing and keeps sets of registered modules and debug
 * objects. Awake sets up the instance, the framerate counter and the panel. Update ticks the
 * counter, polls the shortcut and drives the panel while it is open. The static register methods
 * forward to the instance and do nothing when no console exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelnono.Debugging
{
    /// <summary>
    /// In-game command line console.
    /// Used for development purposes.
    /// </summary>
    public sealed class DebugConsole: MonoBehaviour {
        #region Inspector

        [SerializeField] private Transform m_VisibleGroup = null;
        [SerializeField] private UnityEngine.KeyCode m_SummonShortcut = KeyCode.BackQuote;
        [SerializeField] private Button m_SummonButton = null;
        [SerializeField] private Internal.MainPanelComponent m_MainPanel = null;

        public readonly HashSet<IConsoleModule> Modules = new HashSet<IConsoleModule>();
        public readonly HashSet<IConsoleDebugObject> DebugObjects = new HashSet<IConsoleDebugObject>();

        #endregion // Inspector

        #region Blocking

        /// <summary>
        /// Operations are counted, so two Begin calls need two End calls before the console can be
        /// toggled again.
        /// </summary>
        public bool IsBlocking { get { return m_BlockingOperationCount > 0; } }

        public void BeginBlockingOperation() {
            m_BlockingOperationCount++;
        }

        public void EndBlockingOperation() {
            m_BlockingOperationCount--;
        }

        private int m_BlockingOperationCount = 0;

        #endregion // Blocking

        #region Stats

        /// <summary>
        /// Current framerate stats.
        /// </summary>
        public FramerateCounter.Entry FrameStats { get; private set; }

        private FramerateCounter m_FramerateCounter;

        #endregion // Stats

        private void Awake() {
            // Only available in debug builds
            if (!Debug.isDebugBuild) {
                // Removes only this component, so s_Instance stays unset and every static
                // registration call returns early.
                Destroy(this);
                return;
            }

            // Only one console may exist
            if (s_Instance) {
                // Immediate removal keeps the duplicate's Update from ever running and leaves
                // s_Instance on the first console.
                DestroyImmediate(this);
                return;
            }

            // We turn the visible group on here
            // This allows it's Unity lifecycle hooks to run before we hide it
            m_VisibleGroup.gameObject.SetActive(true);
            // Set as singleton instance
            s_Instance = this;
            // Create framerate counter
            m_FramerateCounter = new FramerateCounter(1);
            // The counter reports each finished sample through this callback, which copies it into
            // FrameStats.
            m_FramerateCounter.OnNewEntry = UpdateStats;

            FramerateCounter.Entry defaultEntry = new FramerateCounter.Entry() {
                AvgMillisecs = 0,
                FramesPerSecond = 0
            };
            // Seeds FrameStats with zeros so readers get a defined value before the counter's
            // first entry arrives.
            UpdateStats(ref defaultEntry);
            // Setup summon button
            m_SummonButton.onClick.AddListener(OnSummonClick);
            // Special key case for mobile touch devices
            if (Application.isMobilePlatform)
                m_SummonShortcut = KeyCode.Escape;

            // Fetch panel components
            m_MainPanel.Initialize(this);
            // Close the console
            m_MainPanel.Close(true);

            // Initialize consoleside commands
            Command.Parse();
        }

        private void Update() {
            m_FramerateCounter.Tick();

            // Check summon shortcut
            if (Input.GetKeyDown(m_SummonShortcut)) {
                // The key and the button share one handler, so both respect blocking operations.
                OnSummonClick();
            }

            // If the main panel is active, update it
            if (m_MainPanel.IsOpen) {
                m_MainPanel.OnUpdate();
            }
        }

        /// <summary>
        /// Stores the entry and redraws stats only when the panel is visible, so a closed console
        /// skips the UI work.
        /// </summary>
        private void UpdateStats(ref FramerateCounter.Entry inEntry) {
            FrameStats = inEntry;

            if (m_MainPanel.IsOpen) {
                m_MainPanel.OnStatRefresh();
            }
        }

        private void OnSummonClick() {
            if (IsBlocking) {
                return;
            }

            m_MainPanel.ToggleOpen();
        }
        
        #region Instance Methods

        /// <summary>
        /// Modules that register before a console's Awake has run are dropped rather than queued.
        /// </summary>
        public static void RegisterModule(IConsoleModule inModule) {
            if (!s_Instance)
                return;
            s_Instance.Modules.Add(inModule);
        }

        public static void DeregisterModule(IConsoleModule inModule) {
            if (!s_Instance)
                return;

            s_Instance.Modules.Remove(inModule);
        }

        public static void RegisterDebugObject(IConsoleDebugObject inObject) {
            if (!s_Instance)
                return;
            s_Instance.DebugObjects.Add(inObject);
        }
       
        public static void DeregisterDebugObject(IConsoleDebugObject inObject) {
            if (!s_Instance)
                return;

            s_Instance.DebugObjects.Remove(inObject);
        }

        /// <summary>
        /// Assigned in Awake by the first console that passes the debug-build check.
        /// </summary>
        private static DebugConsole s_Instance = null;

        #endregion // Instance Methods
    }
}
