/*
 * Runs a results overlay whose timing comes from the PlayableDirector's timeline. Opening rewinds
 * the timeline to zero, shows the panels and listens for the "PublicReactionToOff" label. When the
 * label is reached, the timeline is held on that frame and the close button starts to work.
 * Closing seeks to the clip with that label's name, resumes playback and hides everything once the
 * director stops. SetContent fills the text panels, in order, from a list of strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnono.TimelineLabel;
using FenbeTra;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Ratify {
    [RequireComponent(typeof(TimelineLabelObserver))]
    [RequireComponent(typeof(PlayableDirector))]
    public class PublicResponse : UIRoot {

        [SerializeField]
        private GameObject panelContainer = default;

        [SerializeField]
        private TextMeshProUGUI[] panels = new TextMeshProUGUI[0];

        [SerializeField]
        private Button closeButton = default;

        /// <summary>
        /// Stays false until HandleToOn runs, so close-button clicks during the intro are ignored.
        /// </summary>
        private bool canClose = false;

        //----------

        protected override void HandleInitialize() {
            this.panelContainer.SetActive(false);
            this.canClose = false;

            // Registered once at initialization; canClose is read at click time, so this one
            // listener serves every later open.
            this.closeButton.onClick.AddListener(() => {
                if (this.canClose) {
                    this.Close();
                }
            });
        }

        protected override void HandleOpen() {
            this.canClose = false;

            // Wait for public reaction to move on off
            var observer = this.GetComponent<TimelineLabelObserver>();
            // Subscribed on every open and removed either when the label is entered or in
            // HandleClose.
            observer.OnEnter.AddListener("PublicReactionToOff", this.HandleToOn);

            // Get director
            var timeline = this.GetComponent<PlayableDirector>();
            // Rewinding makes each open replay the timeline from its start rather than from
            // wherever the last close left it.
            timeline.time = 0;
            // Ensure panels are open
            this.panelContainer.SetActive(true);

            // Open overlay
            this.gameObject.SetActive(true);
        }

        protected override void HandleClose() {
            // Stop listening
            var observer = this.GetComponent<TimelineLabelObserver>();
            observer.OnEnter.RemoveListener("PublicReactionToOff", this.HandleToOn);

            // Get reaction to off
            var timeline = this.GetComponent<PlayableDirector>();
            // Takes the first root track that is a TimelineLabelTrack, then the first clip on it
            // named after the label; that clip's start is where closing resumes.
            var labelTrack = ((TimelineAsset)timeline.playableAsset).GetRootTracks().Where(x => x is TimelineLabelTrack).FirstOrDefault();
            var to = labelTrack.GetClips().Where(x => x.displayName == "PublicReactionToOff").FirstOrDefault();

            // Skip to it
            timeline.time = to.start;
            // HandleToOn set the root playable's speed to 0, so it is put back to 1 here or Play
            // would stay frozen; the validity check skips this when no graph has been built.
            if (timeline.playableGraph.IsValid()) {
                timeline.playableGraph.GetRootPlayable(0).SetSpeed(1f);
            }
            timeline.Play();

            // Declared as null first so the lambda can unsubscribe itself, which keeps it to one
            // run per close.
            Action<PlayableDirector> closeHandler = null;
            closeHandler = (d) => {
                timeline.stopped -= closeHandler;
                this.gameObject.SetActive(false);
                this.panelContainer.SetActive(false);
            };
            timeline.stopped += closeHandler;
        }

        //----------

        private void HandleToOn(TimelineLabel label) {
            // It's time for panel to be able to close
            var observer = this.GetComponent<TimelineLabelObserver>();
            observer.OnEnter.RemoveListener("PublicReactionToOff", this.HandleToOn);

            var timeline = this.GetComponent<PlayableDirector>();
            // Speed 0 holds the timeline on the label frame without stopping the director, so the
            // graph stays alive for HandleClose to resume.
            timeline.playableGraph.GetRootPlayable(0).SetSpeed(0f);

            this.canClose = true;
        }

        //----------

        public void SetContent(List<string> content) {
            // Iterates over panels, not content: with 3 panels and 2 strings, panels 0 and 1 get
            // text and panel 2 is blanked; strings beyond the panel count are dropped.
            for (int i=0; i<this.panels.Length; i++) {
                if (i < content.Count) {
                    this.panels[i].text = content[i];
                }
                else {
                    this.panels[i].text = string.Empty;
                }
            }
        }

    }

}
