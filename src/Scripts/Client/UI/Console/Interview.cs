/*
 * Runs the interview screen by feeding queued text and option data into Unity Timelines and
 * reacting to label events those timelines emit. Callers first stage a response with SetResponse
 * and queue options with AddAction, AddDeposit or AddAward, then call PlayTimeline. When the
 * playing timeline reaches its labels, HandleTimelineEvent swaps in the staged response, builds
 * the option buttons from the queue, and mutes or skips the sections for option slots that are
 * empty. The shared state is newResponse, the newOptions queue, currentOptionCount and
 * activeTimeline. Choosing an option rebinds the transition timeline's tracks so the chosen
 * container animates apart from the other two.
 */
using Ratify.Data;
using FenbeTra;
using Pelnono;
using TimelineLabel = Pelnono.TimelineLabel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using TMPro;

namespace Ratify.UI
{
    public class Interview : UIRoot
    {
        /// <summary>
        /// One queued choice. Type decides which fields are read: Action uses Content, IsAvailable
        /// and OnClick; Deposit also uses Token and OnDeposit; Award uses ContentHeader, Token and
        /// OnClick.
        /// </summary>
        private class Option
        {
            public OptionType Type;
            public string Content;
            public bool IsAvailable;
            public Action OnClick;
            public string ContentHeader;
            public Ratify.Data.Token Token;
            public Action<Token> OnDeposit;
        }

        private enum OptionType
        {
            Deposit,
            Action,
            Award
        }

        public enum TimelineType
        {
            Intro,
            Transition,
            ChangeOptions
        }

        /// <summary>
        /// Indexed by option slot: index 1 is muted when only one option exists, and index 2 is
        /// muted when there are two or fewer.
        /// </summary>
        [SerializeField]
        private AudioSource[] timelineAudioSources = new AudioSource[0];
        [SerializeField]
        private GameObject[] optionContainers = new GameObject[0];
        [SerializeField]
        private TimelineLabel.TimelineLabelObserver labelObserver = default;
        [SerializeField]
        private TextMeshProUGUI response = default;
        [SerializeField]
        private Nameplate openingBanner = default;
        [SerializeField]
        private PlayableDirector introTimeline = default;
        [SerializeField]
        private PlayableDirector introTransitionTimeline = default;
        [SerializeField]
        private PlayableDirector transitionTimeline = default;
        [SerializeField]
        private PlayableDirector optionChangeTimeline = default;

        /// <summary>
        /// Staged by SetResponse and shown only when a "SwapResponse" label fires.
        /// </summary>
        private string newResponse = string.Empty;
        /// <summary>
        /// Filled by the Add methods and emptied at each "SwapOptions" label, so options queued
        /// after that label wait for the next one.
        /// </summary>
        private List<Option> newOptions = new List<Option>();
        /// <summary>
        /// Set by an Intro play so that the next Transition uses introTransitionTimeline once and
        /// then clears the flag.
        /// </summary>
        private bool isIntro = false;
        /// <summary>
        /// The director most recently started by PlayTimeline; SkipOptionOff seeks within it.
        /// </summary>
        private PlayableDirector activeTimeline;
        /// <summary>
        /// Option count from the last "SwapOptions" label; the mute and skip labels compare against
        /// it.
        /// </summary>
        private int currentOptionCount;

        public Action OnCharTalk;

        /// <summary>
        /// Every label name is routed to the single HandleTimelineEvent switch. A label whose name
        /// is not registered here is ignored even if the switch has a case for it.
        /// </summary>
        protected override void HandleInitialize()
        {
            labelObserver.OnEnter.AddListener("Option2Mute", HandleTimelineEvent);
            labelObserver.OnEnter.AddListener("Option3Mute", HandleTimelineEvent);
            labelObserver.OnEnter.AddListener("Option2", HandleTimelineEvent);
            labelObserver.OnEnter.AddListener("Option3", HandleTimelineEvent);
            labelObserver.OnEnter.AddListener("CharTalk", HandleTimelineEvent);
            labelObserver.OnEnter.AddListener("SwapResponse", HandleTimelineEvent);
            labelObserver.OnEnter.AddListener("SwapOptions", HandleTimelineEvent);
            labelObserver.OnEnter.AddListener("ResetBindings", HandleTimelineEvent);
            labelObserver.OnEnter.AddListener("ResetPositions", HandleTimelineEvent);
        }

        private void SkipOptionOff()
        {
            // Uses the first root track of the label track type in the active timeline, then the
            // first clip on it named "OptionsOff". The timeline must contain both, or the
            // following lines fail.
            var track = ((TimelineAsset)activeTimeline.playableAsset).GetRootTracks().Where(x => x is TimelineLabel.TimelineLabelTrack).FirstOrDefault();
            var clip = track.GetClips().Where(x => x.displayName == "OptionsOff").FirstOrDefault();

            // Seeking past the remaining option sections makes playback jump to where the options
            // turn off.
            activeTimeline.time = clip.start;
        }

        /// <summary>
        /// Example for the count checks below: with 2 options, "Option3Mute" mutes source 2 and
        /// "Option3" jumps to OptionsOff, while the Option2 labels do nothing. With 1 option, all
        /// four labels act. With 3 options, none act.
        /// </summary>
        private void HandleTimelineEvent(TimelineLabel.TimelineLabel label)
        {
            switch (label.Name)
            {
                case "Option2Mute":
                    if (currentOptionCount == 1)
                    {
                        timelineAudioSources[1].mute = true;
                    }
                    break;
                case "Option3Mute":
                    if (currentOptionCount <= 2)
                    {
                        timelineAudioSources[2].mute = true;
                    }
                    break;
                case "Option2":
                    if (currentOptionCount == 1)
                    {
                        SkipOptionOff();
                    }
                    break;
                case "Option3":
                    if (currentOptionCount <= 2)
                    {
                        SkipOptionOff();
                    }
                    break;
                case "CharTalk":
                    OnCharTalk?.Invoke();
                    break;
                case "SwapResponse":
                    response.text = newResponse;
                    // The glossary links are rebuilt after the text changes, because they depend
                    // on the new text.
                    response.GetComponent<GlossaryLinker>().RefreshLinks();
                    break;
                case "SwapOptions":
                    // Makes the option containers clickable again, since choosing an option turns
                    // raycasts off.
                    ToggleOptionRaycast(true);

                    for (int i = 0; i < optionContainers.Length; i++)
                    {
                        var container = optionContainers[i];
                        var action = container.GetComponentInChildren<InterviewActionButton>(true);
                        var deposit = container.GetComponentInChildren<InterviewTokenDeposit>(true);
                        var award = container.GetComponentInChildren<InterviewAcquisitionButton>(true);

                        // All three button kinds are hidden first so that a slot never shows a
                        // stale option; slots past the queued count stay empty.
                        action.gameObject.SetActive(false);
                        deposit.gameObject.SetActive(false);
                        award.gameObject.SetActive(false);

                        if (i >= newOptions.Count) continue;
                        // A new local is declared in each iteration, so every lambda below
                        // captures its own option, and the captured options survive the
                        // newOptions.Clear() after the loop.
                        var option = newOptions[i];

                        switch (option.Type)
                        {
                            case OptionType.Action:
                                action.gameObject.SetActive(true);

                                action.SetContent(
                                    option.Content,
                                    option.IsAvailable,
                                    () => {
                                        // After the caller's callback, input is blocked and the
                                        // transition timeline is bound to this container as the
                                        // selected choice.
                                        option.OnClick();
                                        ToggleOptionRaycast(false);
                                        RebindChoices(transitionTimeline, container);
                                    });

                                break;
                            case OptionType.Deposit:
                                deposit.gameObject.SetActive(true);

                                // Runs when a token is dropped into this slot. It locks the token
                                // against grabbing, arms the slot's action callback as available,
                                // and plays the container's own director.
                                Action<Token> onDeposit = (Token token) => {
                                    option.OnDeposit(token);
                                    token.GetComponent<Grabbable>().enabled = false;

                                    action.SetContent(
                                        option.Content,
                                        true,
                                        () => {
                                            option.OnClick();
                                            ToggleOptionRaycast(false);
                                            RebindChoices(transitionTimeline, container);
                                        });

                                    // Add listener to label observer
                                    var labelObserver = container.GetComponent<TimelineLabel.TimelineLabelObserver>();
                                    // The handler is declared as null before it is assigned so the
                                    // lambda can refer to itself and unsubscribe. It therefore
                                    // runs on the first "ReturnToken" label only and is added
                                    // again on each deposit.
                                    Action<TimelineLabel.TimelineLabel> handler = null;
                                    handler = new Action<TimelineLabel.TimelineLabel>((t) => {
                                        labelObserver.OnEnter.RemoveListener("ReturnToken", handler);
                                        // Returning the token clears the slot, makes the token
                                        // grabbable again and puts it back in the first TokenTray
                                        // found in the scene.
                                        deposit.GetComponentInChildren<TokenSlot>(true).ClearToken();
                                        token.GetComponent<Grabbable>().enabled = true;

                                        GameObject.FindObjectOfType<TokenTray>().Add(token);
                                    });

                                    labelObserver.OnEnter.AddListener("ReturnToken", handler);

                                    var director = container.GetComponent<PlayableDirector>();
                                    director.Play();
                                };

                                // Clicking the deposit slot takes the token out of the tray and
                                // adds it back again.
                                Action<Token> onClick = (Token token) => {
                                    TokenTray tray = GameObject.FindObjectOfType<TokenTray>();
                                    tray.Remove(token);
                                    tray.Add(token);
                                };

                                deposit.SetContent(
                                    option.Token, 
                                    onDeposit,
                                    onClick);

                                break;
                            case OptionType.Award:
                                award.gameObject.SetActive(true);

                                award.SetContent(
                                    option.ContentHeader,
                                    option.Token.DisplayName, 
                                    option.OnClick);
                                break;
                        }

                    }

                    // Stored before the queue is cleared; the mute and skip labels read it later
                    // in the same timeline.
                    currentOptionCount = newOptions.Count;
                    newOptions.Clear();

                    break;
                case "ResetBindings":
                    // Binds the transition timeline with the first container as the selected
                    // choice, which also sets the other two as the remaining choices.
                    RebindChoices(transitionTimeline, optionContainers[0]);
                    break;
                case "ResetPositions":
                    foreach (GameObject container in optionContainers)
                    {
                        // Each container must have a child named "MoveContainer"; returning it to
                        // the local origin undoes the movement that the choice animations apply.
                        Transform moveContainer = container.transform.transform.Find("MoveContainer");
                        moveContainer.localPosition = Vector3.zero;
                    }
                    break;
            }
        }

        private void ToggleOptionRaycast(bool enable)
        {
            for (int i = 0; i < optionContainers.Length; i++)
            {
                // This collects every CanvasGroup under the interview, including inactive ones,
                // and sets raycast blocking on each of them.
                var groups = GetComponentsInChildren<CanvasGroup>(true);
                foreach (var cg in groups)
                {
                    cg.blocksRaycasts = enable;
                }
            }
        }

        /// <summary>
        /// Binds four named tracks: the selected container and its FadeContainer, plus the
        /// FadeContainers of the first two other containers in array order. This needs at least
        /// three containers, and selected must be one of them. Example: if the array is [A, B, C]
        /// and B is selected, A is bound to Choice2Anim and C to Choice3Anim.
        /// </summary>
        private void RebindChoices(PlayableDirector timeline, GameObject selected)
        {
            SetTrackBinding(timeline, "SelectedChoiceActivation", selected);
            SetTrackBinding(timeline, "SelectedChoiceAnim", selected.transform.Find("MoveContainer/FadeContainer").gameObject);

            List<GameObject> enabledChildren = new List<GameObject>(optionContainers);
            enabledChildren.Remove(selected);

            SetTrackBinding(timeline, "Choice2Anim", enabledChildren[0].transform.Find("MoveContainer/FadeContainer").gameObject);
            SetTrackBinding(timeline, "Choice3Anim", enabledChildren[1].transform.Find("MoveContainer/FadeContainer").gameObject);
        }

        /// <summary>
        /// Must be called before PlayTimeline(TimelineType)
        /// </summary>
        public void SetResponse(string content)
        {
            newResponse = content;
        }

        /// <summary>
        /// Queues an option and shows nothing; it appears at the next "SwapOptions" label.
        /// </summary>
        public void AddAction(string content, bool isAvailable, Action onClick)
        {
            var option = new Option();

            option.Type = OptionType.Action;
            option.Content = content;
            option.IsAvailable = isAvailable;
            option.OnClick = onClick;

            newOptions.Add(option);
        }

        /// <summary>
        /// Here onClick fires only after a token has been deposited, because the slot's action
        /// callback is set in the deposit handler.
        /// </summary>
        public void AddDeposit(string content, Action onClick, Ratify.Data.Token token, Action<Token> onDeposit)
        {
            var option = new Option();

            option.Type = OptionType.Deposit;
            option.Content = content;
            option.OnClick = onClick;
            option.Token = token;
            option.OnDeposit = onDeposit;

            newOptions.Add(option);
        }

        /// <summary>
        /// The award text comes from contentHeader together with the token's DisplayName.
        /// </summary>
        public void AddAward(string contentHeader, Ratify.Data.Token token, Action onClick)
        {
            var option = new Option();

            option.Type = OptionType.Award;
            option.ContentHeader = contentHeader;
            option.OnClick = onClick;
            option.Token = token;

            newOptions.Add(option);
        }

        public void SetBanner(string characterName, string occupation, string location)
        {
            openingBanner.Refresh(characterName, occupation, location);
        }

        /// <summary>
        /// Must call SetResponse(string) before this function
        /// </summary>
        public void PlayTimeline(TimelineType type)
        {
            // All four directors are stopped first so that only one timeline drives the labels at
            // a time.
            introTimeline.Stop();
            introTransitionTimeline.Stop();
            transitionTimeline.Stop();
            optionChangeTimeline.Stop();

            switch (type)
            {
                case TimelineType.ChangeOptions:
                    activeTimeline = optionChangeTimeline;
                    break;
                case TimelineType.Intro:
                    activeTimeline = introTimeline;
                    isIntro = true;
                    break;
                case TimelineType.Transition:
                    // Example: Intro then Transition plays introTransitionTimeline; a second
                    // Transition plays transitionTimeline, until Intro is played again.
                    if (isIntro)
                    {
                        activeTimeline = introTransitionTimeline;
                        isIntro = false;
                    }
                    else
                    {
                        activeTimeline = transitionTimeline;
                    }
                    break;
            }

            // Unmutes every source because mutes set by the previous run's labels would otherwise
            // carry over; the new run's labels mute them again as needed.
            foreach (AudioSource source in timelineAudioSources)
            {
                source.mute = false;
            }

            activeTimeline.Play();
        }

        private void SetTrackBinding(PlayableDirector timeline, string trackName, UnityEngine.Object value)
        {
            // Matches the timeline output whose streamName equals trackName and binds value to
            // that output's track on this director only; the name must exist in the timeline
            // asset.
            var track = (TrackAsset)timeline.playableAsset.outputs.Where(x => x.streamName == trackName).FirstOrDefault().sourceObject;
            timeline.SetGenericBinding(track, value);
        }
    }
}
