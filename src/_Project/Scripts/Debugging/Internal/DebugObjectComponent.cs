/*
 * Shows text from each of the console's debug objects while this panel is open. Every update
 * clears the renderer, lets each object write its text into it, and then renders the result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelnono.Debugging.Internal
{
    public sealed class DebugObjectComponent : ConsoleComponent
    {
        [SerializeField] private RectTransform m_Group = null;
        [SerializeField] private Text m_TextPrefab = null;
        private ConsoleDebugRenderer m_DebugRenderer;

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);
            // Created after base.Initialize, whose forced Close calls OnClose. That path touches
            // only m_Group, not the renderer.
            m_DebugRenderer = new ConsoleDebugRenderer(m_Group, m_TextPrefab);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            m_DebugRenderer.Clear();
            foreach (IConsoleDebugObject debugObject in m_Console.DebugObjects)
            {
                debugObject.RenderDebugText(m_DebugRenderer);
            }
            m_DebugRenderer.Render();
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
    }
}
