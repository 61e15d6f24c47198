/*
 * Runs a popup with an animator. Each open adds a close-button listener and plays the "on"
 * trigger. A click removes the listener and closes. Closing plays "off" and deactivates when the
 * animator's Off state exits.
 */
using System;
using FenbeTra;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify {
    public class TimelinePopup : UIRoot {
        [SerializeField]
        private Animator animator = default;

        [SerializeField]
        private Button closeButton = default;

        //----------

        protected override void HandleOpen() {
            // Added on every open and removed again by the click handler.
            this.closeButton.onClick.AddListener(HandleContinueClock);
            this.gameObject.SetActive(true);
            this.animator.SetTrigger("on");
        }

        protected override void HandleClose() {
            var stateEvent = FenbeTra.StateEvent.Find(this.animator, "Off");

            // Acts only on Exit and unsubscribes itself, so one close deactivates the popup
            // exactly once.
            Action<FenbeTra.StateEvent.EventType> handler = null;
            handler = (t) => {
                if (t == FenbeTra.StateEvent.EventType.Exit) {
                    stateEvent.OnEvent -= handler;
                    this.gameObject.SetActive(false);
                }
            };
            stateEvent.OnEvent += handler;

            this.animator.SetTrigger("off");
        }

        //----------

        void HandleContinueClock() {
            this.closeButton.onClick.RemoveListener(HandleContinueClock);
            this.Close();
        }

    }
}
