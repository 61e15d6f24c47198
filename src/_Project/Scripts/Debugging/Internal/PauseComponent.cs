/*
 * Pauses, single-steps and rescales game time for the console. Pausing saves Time.timeScale into
 * m_TimeScale and sets it to 0; unpausing restores the saved value, and every console module is
 * told of each change. A step runs one unpaused frame through a coroutine on the console,
 * bracketed by BeginBlockingOperation and EndBlockingOperation, and every button handler ignores
 * input while the console is blocking. Closing the panel ends any step and unpauses.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Pelnono.Debugging.Internal
{
    public sealed class PauseComponent : ConsoleComponent
    {
        [SerializeField] private Button m_PauseButton = null;
        [SerializeField] private Text m_PauseButtonText = null;

        [SerializeField] private Button m_StepButton = null;
        [SerializeField] private Text m_TimeScaleText = null;
        [SerializeField] private Button m_AddTimeScaleButton = null;
        [SerializeField] private Button m_SubTimeScaleButton = null;

        [SerializeField] private Transform m_InputBlocker = null;

        [SerializeField] private KeyCode m_PauseShortcut = KeyCode.F11;
        [SerializeField] private KeyCode m_StepShortcut = KeyCode.F10;

        /// <summary>
        /// Scale to restore on unpause and to display. It can change while paused, even though
        /// Time.timeScale stays at 0.
        /// </summary>
        private float m_TimeScale = 1f;
        private bool m_Paused;
        private bool m_Stepping;
        private Coroutine m_StepCoroutine;

        private void SetPaused(bool inbPaused)
        {
            // Repeat calls are ignored, so a second pause does not overwrite the saved scale with
            // 0.
            if (m_Paused == inbPaused)
                return;

            m_Paused = inbPaused;

            if (m_Paused)
            {
                m_TimeScale = Time.timeScale;
                Time.timeScale = 0;
            }
            else
                Time.timeScale = m_TimeScale;

            foreach (IConsoleModule module in m_Console.Modules)
            {
                module.Paused = m_Paused;
            }

            // During a step, the blocker, step button and label keep their paused state, so the
            // one-frame unpause does not flicker them.
            if (!m_Stepping)
            {
                m_InputBlocker.gameObject.SetActive(m_Paused);
                m_StepButton.gameObject.SetActive(m_Paused);
                m_PauseButtonText.text = m_Paused ? "Paused" : "Running";
            }
        }

        /// <summary>
        /// Unpauses at the end of one frame and pauses again at the end of the next, so exactly one
        /// frame runs at m_TimeScale.
        /// </summary>
        private IEnumerator StepCoroutine()
        {
            // Step
            yield return new WaitForEndOfFrame();
            SetPaused(false);

            yield return new WaitForEndOfFrame();
            SetPaused(true);

            // End stepping
            m_Stepping = false;
            m_StepCoroutine = null;
            // Pairs with the BeginBlockingOperation call in OnStepClick.
            m_Console.EndBlockingOperation();
        }

        private void StopStepping()
        {
            if (m_StepCoroutine != null)
            {
                // The coroutine was started on the console, so it is stopped there too. Ending the
                // block here keeps Begin and End paired when a step is cut short.
                m_Console.StopCoroutine(m_StepCoroutine);
                m_StepCoroutine = null;
                m_Stepping = false;
                m_Console.EndBlockingOperation();
            }
        }

        private void OnAddTimeScaleClick()
        {
            if (m_Console.IsBlocking)
                return;

            // Doubling stops before 100. From 1 the scale goes 2, 4 and on to 64; the next value,
            // 128, is refused, so 64 is the highest scale.
            if (m_TimeScale * 2 < 100)
                m_TimeScale *= 2f;

            // While paused, only the stored scale changes; it takes effect on unpause.
            if (!m_Paused)
                Time.timeScale = m_TimeScale;

            string formatString = "0";
            // Below 1 the label shows three decimals, so 0.5 reads x0.500 while 2 reads x2.
            if (m_TimeScale < 1f)
                formatString = "0.000";

            m_TimeScaleText.text = "x" + m_TimeScale.ToString(formatString);

            foreach (IConsoleModule module in m_Console.Modules)
            {
                // Modules receive the live Time.timeScale, which is 0 while paused.
                module.OnTimeScaleChanged(Time.timeScale);
            }
        }

        private void OnSubTimeScaleClick()
        {
            if (m_Console.IsBlocking)
                return;

            // Halving stops at 0.01. 0.03125 halves to 0.015625, whose half is below 0.01, so
            // x0.016 is the lowest scale shown.
            if (m_TimeScale / 2 > 0.01f)
                m_TimeScale /= 2f;

            if (!m_Paused)
                Time.timeScale = m_TimeScale;

            string formatString = "0";
            if (m_TimeScale < 1f)
                formatString = "0.000";
            
            m_TimeScaleText.text = "x" + m_TimeScale.ToString(formatString);

            foreach (IConsoleModule module in m_Console.Modules)
            {
                module.OnTimeScaleChanged(Time.timeScale);
            }
        }

        private void OnPauseClick()
        {
            if (m_Console.IsBlocking)
                return;

            SetPaused(!m_Paused);
        }

        private void OnStepClick()
        {
            // A step needs the paused state, and a step already in progress is not restarted.
            if (m_Console.IsBlocking || !m_Paused)
                return;

            if (!m_Stepping)
            {
                m_Stepping = true;
                m_Console.BeginBlockingOperation();
                m_StepCoroutine = m_Console.StartCoroutine(StepCoroutine());
            }
        }

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);
            m_PauseButton.onClick.AddListener(OnPauseClick);
            m_StepButton.onClick.AddListener(OnStepClick);
            m_AddTimeScaleButton.onClick.AddListener(OnAddTimeScaleClick);
            m_SubTimeScaleButton.onClick.AddListener(OnSubTimeScaleClick);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Detect time scale changes from outside the console
            if (!m_Paused && m_TimeScale != Time.timeScale)
            {
                // Checked only while unpaused, because pausing deliberately holds Time.timeScale
                // at 0. The outside value becomes the new stored scale and is reported to modules
                // the same way a button change is.
                m_TimeScale = Time.timeScale;

                string formatString = "0";
                if (m_TimeScale < 1f)
                    formatString = "0.000";

                m_TimeScaleText.text = "x" + m_TimeScale.ToString(formatString);

                foreach (IConsoleModule module in m_Console.Modules)
                {
                    module.OnTimeScaleChanged(Time.timeScale);
                }
            }

            // Shortcuts go through the same handlers, so the blocking checks apply to them. If
            // both keys go down in the same frame, pause wins.
            if (Input.GetKeyDown(m_PauseShortcut))
                OnPauseClick();
            else if (Input.GetKeyDown(m_StepShortcut))
                OnStepClick();
        }

        protected override void OnClose()
        {
            base.OnClose();

            // Stops the step first, so the coroutine's final re-pause cannot undo the unpause
            // below. This also clears m_Stepping, so SetPaused updates the UI.
            StopStepping();
            SetPaused(false);

            m_InputBlocker.gameObject.SetActive(false);
            // Hidden explicitly because SetPaused returns early, changing no UI, when the game is
            // already running.
            m_StepButton.gameObject.SetActive(false);
        }
    }
}
