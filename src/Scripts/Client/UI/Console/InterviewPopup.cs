/*
 * Shows a confirm-or-cancel dialog for starting an interview, with the character's name, origin,
 * picture and a message built from localized strings. Button listeners are attached on each open
 * and removed on either click, and the click raises OnConfirm or OnCancel and then closes the
 * popup. Closing plays the animator's "off" trigger, and the popup deactivates and raises
 * OnClosedCompletely only when the "Off" state reports its end.
 */
using Ratify.Data;
using FenbeTra;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI
{
    public class InterviewPopup : UIRoot
    {
        public event Action OnConfirm;
        public event Action OnCancel;
        public event Action OnClosedCompletely;

        [SerializeField]
        private Animator animator = default;
        [SerializeField]
        private TextMeshProUGUI locationName = default;
        [SerializeField]
        private TextMeshProUGUI characterName = default;
        [SerializeField]
        private TextMeshProUGUI content = default;
        [SerializeField]
        private Image pawnImage = default;
        [SerializeField]
        private Button confirmButton = default;
        [SerializeField]
        private Button cancelButton = default;

        protected override void HandleOpen()
        {
            // Listeners are added on every open and removed only in the click handlers, so a popup
            // closed by other means keeps them and the next open adds a second copy.
            confirmButton.onClick.AddListener(HandleConfirmClick);
            cancelButton.onClick.AddListener(HandleCancelClick);

            gameObject.SetActive(true);
            animator.SetTrigger("on");
        }

        protected override void HandleClose()
        {
            // Each close subscribes a handler to the "Off" state's event and removes it on the
            // first End, so handlers do not pile up across closes.
            var stateEvent = StateEvent.Find(animator, "Off");

            Action<StateEvent.EventType> handler = null;
            handler = new Action<StateEvent.EventType>((type) => {
                if (type == StateEvent.EventType.End)
                {
                    stateEvent.OnEvent -= handler;
                    gameObject.SetActive(false);
                    OnClosedCompletely?.Invoke();
                }
            });

            stateEvent.OnEvent += handler;

            animator.SetTrigger("off");
        }

        public void SetContent(string characterName, string occupation, string locationName, Sprite sprite, int interviewRemaining)
        {
            this.characterName.text = characterName;
            // The second label joins occupation and location, for example "Printer from Boston".
            this.locationName.text = occupation + " from " + locationName;
            this.pawnImage.sprite = sprite;

            // Both forms are fetched every time; only the exact count 1 takes the singular, so 0
            // and 2 both use the plural.
            var sing = GameManager.Instance.Strings.GetFormat($"Map/Interview/Confirmation1/Singular", interviewRemaining.ToString());
            var plur = GameManager.Instance.Strings.GetFormat($"Map/Interview/Confirmation1/Plural", interviewRemaining.ToString());

            var conf = GameManager.Instance.Strings.Get($"Map/Interview/Confirmation2");

            if (interviewRemaining == 1)
            {
                content.text = sing + " " + conf;
            }
            else
            {
                content.text = plur + " " + conf;
            }

        }

        /// <summary>
        /// Listeners are removed before the event is raised, so a second click during the closing
        /// animation does nothing.
        /// </summary>
        private void HandleCancelClick()
        {
            confirmButton.onClick.RemoveListener(HandleConfirmClick);
            cancelButton.onClick.RemoveListener(HandleCancelClick);
            OnCancel?.Invoke();
            Close();
        }
        
        private void HandleConfirmClick()
        {
            confirmButton.onClick.RemoveListener(HandleConfirmClick);
            cancelButton.onClick.RemoveListener(HandleCancelClick);
            OnConfirm?.Invoke();
            Close();
        }
    }
}
