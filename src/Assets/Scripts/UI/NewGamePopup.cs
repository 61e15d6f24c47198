/*
 * Confirmation dialog for starting a new game: continue raises OnConfirm and closes, and cancel
 * only closes. Both buttons get listeners only when the On state exits and lose them at the start
 * of HandleClose, so they cannot fire while the popup animates.
 */
using System;
using FenbeTra;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI
{
    public class NewGamePopup : UIRoot
    {
        public event Action OnConfirm;

        [SerializeField] private Animator animator;
        [SerializeField] private Button continueButton;
        [SerializeField] private Button cancelButton;

		// UIRoot
		// ------------
		protected override void HandleOpen()
		{
			gameObject.SetActive(true);

            var stateEvent = StateEvent.Find(animator, "On");
            Action<StateEvent.EventType> handler = null;
            // The handler removes itself on the first Exit, so each open adds the button listeners
            // once.
            handler = (t) =>
            {
                if (t == StateEvent.EventType.Exit)
                {
                    stateEvent.OnEvent -= handler;
                    continueButton.onClick.AddListener(HandleContinueClick);
                    cancelButton.onClick.AddListener(HandleCancelClick);
                }
            };
            stateEvent.OnEvent += handler;
			animator.SetTrigger("on");
		}

		protected override void HandleClose()
		{
            continueButton.onClick.RemoveListener(HandleContinueClick);
            cancelButton.onClick.RemoveListener(HandleCancelClick);

            var stateEvent = StateEvent.Find(animator, "Off");
            Action<StateEvent.EventType> handler = null;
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

        private void HandleContinueClick()
        {
            // OnConfirm runs before Close, so listeners run while the popup is still fully shown,
            // and the Off animation starts afterwards.
            if (OnConfirm != null)
            {
                OnConfirm();
            }
            Close();
        }

        private void HandleCancelClick()
        {
            Close();
        }
	}
}
