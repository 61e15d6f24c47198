/*
 * Drives the editorial screen. The publish button raises OnPublish, and the caller then shows
 * either the confirm popup or the bad pamphlet popup through ShowConfirmPopup or
 * ShowBadPamphletPopup. Confirming raises OnFinalizePublish. Cancelling plays "ConfirmOff" and
 * raises OnCancel only after the "Off" state exits, while dismissing the bad pamphlet raises
 * OnCancel at once. Publishing stays disabled on each open until SetPublishButton enables it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FenbeTra;

namespace Ratify.UI
{
    public class Editorial : UIRoot
    {
        public event Action OnPublish;
        public event Action OnCancel;
        public event Action OnFinalizePublish;

        [SerializeField]
        private Animator popupAnimator = default;

        [SerializeField]
        private Button publishButton = default;
        
        [SerializeField]
        private TokenInspector tokenInspector = default;
        
        [SerializeField]
        private Button confirmPublishButton = default;

        [SerializeField]
        private Button cancelPublishButton = default;

        [SerializeField]
        private Button dismissBadPampletButton = default;

        protected override void HandleInitialize()
        {
            publishButton.onClick.AddListener(HandlePublishClick);
            confirmPublishButton.onClick.AddListener(HandleConfirmPublish);
            cancelPublishButton.onClick.AddListener(HandleCancelPublish);
            dismissBadPampletButton.onClick.AddListener(HandleDimissBadPamphlet);
            // The popup's object is activated once at setup, so its animator is running when the
            // popup triggers are set later.
            popupAnimator.gameObject.SetActive(true);
        }

        protected override void HandleOpen()
        {
            // Each open starts with publishing off; only SetPublishButton turns it on.
            publishButton.interactable = false;
            gameObject.SetActive(true);
        }

        public void InspectToken(Token token)
        {
            tokenInspector.SetToken(token);
            // Passing true includes inactive children, so every text under the inspector is
            // enabled after the token is set.
            foreach (var component in tokenInspector.GetComponentsInChildren<TextMeshProUGUI>(true))
            {
                component.enabled = true;
            }
        }

        public void SetPublishButton(bool enable)
        {
            publishButton.interactable = enable;
        }

        public void ShowBadPamphletPopup()
        {
            popupAnimator.SetTrigger("BadOn");
        }

        public void ShowConfirmPopup()
        {
            popupAnimator.SetTrigger("ConfirmOn");
        }

        private void HandlePublishClick()
        {
            OnPublish?.Invoke();
        }

        private void HandleConfirmPublish()
        {
            OnFinalizePublish?.Invoke();
        }

        private void HandleCancelPublish()
        {
            var stateEvent = StateEvent.Find(popupAnimator, "Off");
            Action<StateEvent.EventType> handler = null;
            handler = (t) => {
                if (t == StateEvent.EventType.Exit)
                {
                    stateEvent.OnEvent -= handler;
                    OnCancel?.Invoke();
                }
            };
            // The handler detaches itself on the first Exit, so one cancel raises OnCancel once.
            stateEvent.OnEvent += handler;

            popupAnimator.SetTrigger("ConfirmOff");
        }

        private void HandleDimissBadPamphlet()
        {
            // Unlike cancelling, this raises OnCancel before the "BadOff" animation instead of
            // after it.
            OnCancel?.Invoke();
            popupAnimator.SetTrigger("BadOff");
        }
    }
}
