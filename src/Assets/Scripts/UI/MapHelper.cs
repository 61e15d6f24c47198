/*
 * Wraps a TutorialWidget in an animated panel. SetContent passes the character and messages to the
 * widget, opening shows both the widget and the panel, and the widget's OnComplete closes the
 * panel. Closing plays "off" and deactivates the panel once the Off state exits.
 */
using FenbeTra;
using UnityEngine;

namespace Ratify.UI
{
	public class MapHelper : UIRoot
    {
        [SerializeField] private TutorialWidget widget;
		[SerializeField] private Animator animator;

        // UIRoot
		// ------------
        protected override void HandleInitialize()
        {
            widget.OnComplete += () =>
            {
                Close();
            };
		}

		protected override void HandleOpen()
		{
            widget.gameObject.SetActive(true);
            gameObject.SetActive(true);
            animator.SetTrigger("on");
        }

		protected override void HandleClose()
		{
            var stateEvent = StateEvent.Find(animator, "Off");
            // Set to null first so the lambda can refer to itself and unsubscribe after the first
            // Exit, which keeps repeated closes from piling up handlers.
            System.Action<StateEvent.EventType> handler = null; 
            handler = (t) => 
            { 
                if (t == StateEvent.EventType.Exit)
                {
                    stateEvent.OnEvent -= handler;
                    gameObject.SetActive(false);
                }
            };
            stateEvent.OnEvent += handler;
            animator.SetTrigger("off");
		}
		// ------------

        public void SetContent(TutorialWidget.CharacterType type, params TutorialWidget.MessageData[] messages)
        {
            widget.SetCharacter(type);
            widget.SetContent(messages);
		}
	}
}
