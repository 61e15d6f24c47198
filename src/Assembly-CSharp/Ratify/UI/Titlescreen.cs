/*
 * Runs the title menu. It raises an event for each of its three buttons and plays one of two
 * timelines for showing and hiding. Opening stops the off timeline and plays the on timeline.
 * Closing does the reverse and deactivates the object only when the off timeline stops.
 * ToggleContinue hides the continue button.
 */
using System;
using Ratify.Data;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Ratify.UI {
    public class Titlescreen : FenbeTra.UIRoot {

        public event Action OnNewClick = default;
        public event Action OnContinueClick = default;
        public event Action OnCreditsClick = default;

        [SerializeField]
        PlayableDirector onTimeline = default;

        [SerializeField]
        PlayableDirector offTimeline = default;

        [SerializeField]
        Button newButton = default;

        [SerializeField]
        Button continueButton = default;

        [SerializeField]
        Button creditsButton = default;

        //----------

        protected override void HandleInitialize() {
            this.newButton.onClick.AddListener(HandleNewClick);
            this.continueButton.onClick.AddListener(HandleContinueClick);
            this.creditsButton.onClick.AddListener(HandleCreditsClick);
        }

        //----------

        protected override void HandleOpen() {
            this.gameObject.SetActive(true);
            // The off timeline is stopped before the on timeline plays, so only one of the two is
            // playing.
            this.offTimeline.Stop();
            this.onTimeline.Play();
        }

        protected override void HandleClose() {
            Action<PlayableDirector> handler = null;
            // Unsubscribes itself on its first call, so the deactivation waits until the off
            // timeline finishes.
            handler = (pb) => {
                this.offTimeline.stopped -= handler;
                this.gameObject.SetActive(false);
            };
            this.offTimeline.stopped += handler;

            this.onTimeline.Stop();
            this.offTimeline.Play();
        }

        //----------

        /// <summary>
        /// Toggle continue button in case there's nothin to continue to.
        /// </summary>
        public void ToggleContinue(bool enabled) {
            // Hides the button entirely rather than leaving it visible but non-interactive.
            this.continueButton.gameObject.SetActive(enabled);
        }

        //----------

        void HandleCreditsClick() {
            // An event with no subscribers is null, so invoking it without the check would throw.
            if (this.OnCreditsClick != null) {
                this.OnCreditsClick();
            }
        }

        void HandleContinueClick() {
            if (this.OnContinueClick != null) {
                this.OnContinueClick();
            }
        }

        void HandleNewClick() {
            if (this.OnNewClick != null) {
                this.OnNewClick();
            }
        }
    }
}
