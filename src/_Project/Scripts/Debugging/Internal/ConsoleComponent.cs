/*
 * Base class for the console's panels, which form a tree through m_ChildComponents. Initialize,
 * Shutdown, OnUpdate and OnStatRefresh pass down the tree. The last two go only into children that
 * are open, so a closed panel's whole subtree stops updating. Open affects only this node, while
 * Close always recurses first, so closing a parent closes every descendant.
 */
using UnityEngine;

namespace Pelnono.Debugging.Internal
{
    public abstract class ConsoleComponent : MonoBehaviour
    {
        [SerializeField] private ConsoleComponent[] m_ChildComponents = null;
        
        protected DebugConsole m_Console;

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Searches direct children only and returns the first one that is a T, or null. Callers
        /// use the result directly, so a child of that type must be assigned.
        /// </summary>
        public ConsoleComponent GetConsoleComponent<T>() where T : ConsoleComponent
        {
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                ConsoleComponent component = m_ChildComponents[i] as T;
                if (component != null)
                    return component;
            }

            return null;
        }

        public virtual void Initialize(DebugConsole inConsole)
        {
            m_Console = inConsole;
            // Forced, so OnClose runs even though IsOpen starts false. This puts each panel's
            // visuals into the closed state from the start.
            Close(true);

            for (int i = 0; i < m_ChildComponents.Length; ++i)
                m_ChildComponents[i].Initialize(inConsole);
        }

        public virtual void Shutdown()
        {
            for (int i = 0; i < m_ChildComponents.Length; ++i)
                m_ChildComponents[i].Shutdown();

            m_Console = null;
        }

        public virtual void OnUpdate()
        {
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                if (m_ChildComponents[i].IsOpen)
                    m_ChildComponents[i].OnUpdate();
            }
        }

        public virtual void OnStatRefresh()
        {
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                if (m_ChildComponents[i].IsOpen)
                    m_ChildComponents[i].OnStatRefresh();
            }
        }

        public void Open(bool inbForce = false)
        {
            if (!inbForce && IsOpen)
                return;

            IsOpen = true;
            OnOpen();
        }

        public void Close(bool inbForce = false)
        {
            // Children close before the early return, so they end up closed even when this node
            // already was.
            for (int i = 0; i < m_ChildComponents.Length; ++i)
                m_ChildComponents[i].Close(inbForce);

            if (!inbForce && !IsOpen)
                return;

            IsOpen = false;
            OnClose();
        }

        public void ToggleOpen()
        {
            if (!IsOpen)
                Open();
            else
                Close();
        }

        protected virtual void OnOpen() { }
        protected virtual void OnClose() { }
    }
}
