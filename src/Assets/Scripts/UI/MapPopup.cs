/*
 * Animated popup with an optional header image, header text and body text, dismissed by a continue
 * button. SetContent only stores the values, and AnimOpen applies them when the popup actually
 * animates in. Content set while the previous popup is still closing therefore appears only after
 * that Off animation exits. isClosing marks that window. The continue button is wired only after
 * the On state exits and is unwired on the first click.
 */
using System;
using FenbeTra;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Ratify.UI
{
    public class MapPopup : UIRoot
    {
        [SerializeField] private Animator animator;
        [SerializeField] private TextMeshProUGUI header;
        [SerializeField] private TextMeshProUGUI content;
		[SerializeField] private Image headerImage;

		[SerializeField] private Button continueButton;

        /// <summary>
        /// True from HandleClose until the Off state exits; while it is set, HandleOpen defers
        /// opening.
        /// </summary>
        private bool isClosing = false;

        private Sprite newSprite;
        private string newHeader = string.Empty;
        private string newContent = string.Empty;

		// UIRoot
		// ------------
		protected override void HandleOpen()
		{
            if (isClosing)
            {
                var stateEvent = StateEvent.Find(animator, "Off");
                System.Action<StateEvent.EventType> handler = null;
                handler = (t) =>
                {
                    if (t == StateEvent.EventType.Exit)
                    {
                        stateEvent.OnEvent -= handler;
                        AnimOpen();
                    }
                };
                stateEvent.OnEvent += handler;
            }
            else
            {
                AnimOpen();
            }
		}

        private void AnimOpen()
        {
            headerImage.sprite = newSprite;
            // A null sprite hides the header image instead of showing an empty one.
            headerImage.gameObject.SetActive(newSprite != null);
            this.header.text = newHeader;
            this.content.text = newContent;
            gameObject.SetActive(true);

            var stateEvent = StateEvent.Find(animator, "On");
            System.Action<StateEvent.EventType> handler = null;
            handler = (t) =>
            {
                if (t == StateEvent.EventType.Exit)
                {
                    stateEvent.OnEvent -= handler;
                    // Listening starts only after the On animation ends, so clicks during that
                    // animation do nothing.
                    continueButton.onClick.AddListener(HandleContinueClick);
                }
            };
            stateEvent.OnEvent += handler;
            animator.SetTrigger("on");
        }

		protected override void HandleClose()
		{
            isClosing = true;
            var stateEvent = StateEvent.Find(animator, "Off");
            System.Action<StateEvent.EventType> handler = null;
            handler = (t) => 
            { 
                if (t == StateEvent.EventType.Exit)
                {
                    stateEvent.OnEvent -= handler;
                    gameObject.SetActive(false);
                    isClosing = false;
                }
            };
            stateEvent.OnEvent += handler;
            animator.SetTrigger("off");
		}
		// ------------

        public void SetContent(Sprite sprite, string header, string content)
        {
			newSprite = sprite;
            newHeader = header;
            newContent = content;
        }

        private void HandleContinueClick()
        {
            // Removed before closing so one press closes only once, and the next open can add the
            // listener again without doubling it.
            continueButton.onClick.RemoveListener(HandleContinueClick);
            Close();
        }
	}
}
