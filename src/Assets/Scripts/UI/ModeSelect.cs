/*
 * Lets the player pick the historical or freeplay Mode. The buttons respond only after the On
 * state exits and stop responding as soon as closing starts. A click registers a handler on the
 * Off state and then calls Close. OnSelectMode is therefore raised, with the Mode loaded from the
 * database, only after the closing animation has finished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FenbeTra;
using Ratify.Data;

namespace Ratify.UI
{
	public class ModeSelect : UIRoot
    {
        /// <summary>
        /// Raised once per choice, after the Off animation ends; the Mode is fetched only when
        /// something is listening.
        /// </summary>
        public event Action<Mode> OnSelectMode;
        
        [SerializeField] private Animator animator;
        [SerializeField] private Button historicalButton;
        [SerializeField] private Button freeplayButton;

		// UIRoot
		// ------------
		protected override void HandleOpen()
		{
            gameObject.SetActive(true);

            var stateEvent = StateEvent.Find(animator, "On");
            System.Action<StateEvent.EventType> handler = null;
            handler = (t) =>
            {
                if (t == StateEvent.EventType.Exit)
                {
                    stateEvent.OnEvent -= handler;
                    historicalButton.onClick.AddListener(HandleHistoricalClick);
                    freeplayButton.onClick.AddListener(HandleFreeplayClick);
                }
            };
            stateEvent.OnEvent += handler;
            animator.SetTrigger("ModeSelectOnTrigger");
		}

		protected override void HandleClose()
		{
            // Listeners are removed first, so a second click during the Off animation cannot queue
            // another selection.
            historicalButton.onClick.RemoveListener(HandleHistoricalClick);
            freeplayButton.onClick.RemoveListener(HandleFreeplayClick);

            var stateEvent = StateEvent.Find(animator, "Off");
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
			animator.SetTrigger("ModeSelectOffTrigger");
		}
		// ------------

		private void HandleHistoricalClick()
        {
            var stateEvent = StateEvent.Find(animator, "Off");
            System.Action<StateEvent.EventType> handler = null;
            handler = (t) =>
            {
                if (t != StateEvent.EventType.Exit) return;
                stateEvent.OnEvent -= handler;
				if (OnSelectMode != null)
				{
					var historical = GameManager.Instance.Database.Get<Mode>(Constants.Modes.HISTORICAL);
					OnSelectMode(historical);
				}
            };             
            // Subscribed before Close triggers "off", so the Exit of that transition cannot be
            // missed.
            stateEvent.OnEvent += handler;
            Close();
        }

        private void HandleFreeplayClick()
        {
			var stateEvent = StateEvent.Find(animator, "Off");
			System.Action<StateEvent.EventType> handler = null;
			handler = (t) =>
			{
				if (t != StateEvent.EventType.Exit) return;
				stateEvent.OnEvent -= handler;
				if (OnSelectMode != null)
                {
					var freeplay = GameManager.Instance.Database.Get<Mode>(Constants.Modes.FREEPLAY);
					OnSelectMode(freeplay);
				}
			};
			stateEvent.OnEvent += handler;
			Close();
		}
	}
}
