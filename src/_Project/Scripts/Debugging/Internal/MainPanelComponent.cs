/*
 * Top panel that, when opened, shows m_Group and opens its frame stats, pause, extended panel and
 * command children. Each of these must be assigned as a direct child, since the
 * GetConsoleComponent results are used without a null check. Closing this panel closes all of them
 * through the base Close.
 */
using UnityEngine;

namespace Pelnono.Debugging.Internal
{
    public sealed class MainPanelComponent : ConsoleComponent
    {
        [SerializeField] private Transform m_Group = null;

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        public override void OnStatRefresh()
        {
            base.OnStatRefresh();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            m_Group.gameObject.SetActive(true);

            GetConsoleComponent<FrameStatsComponent>().Open();
            GetConsoleComponent<PauseComponent>().Open();
            GetConsoleComponent<ExtendedPanelComponent>().Open();
            GetConsoleComponent<CommandComponent>().Open();
        }

        protected override void OnClose()
        {
            base.OnClose();
            m_Group.gameObject.SetActive(false);
        }
    }
}
