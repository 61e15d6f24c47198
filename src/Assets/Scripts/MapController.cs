/*
 * Runs the map scene of the game: it binds pawns, input, camera and UI panels to a Session, then
 * drives a phase state machine through GotoPhase. Each phase sets up the map, plays a named
 * director timeline, and in the timeline's completion callback either hands control back to the
 * player or moves to another phase. Initialize must run before any phase, because it stores the
 * session and fetches every cached UI reference; Deinitialize writes pawn positions, state
 * mementos and NPC placements back into the session and saves. Many steps are one-shot handlers
 * that unsubscribe themselves, chained through popup closes and timeline label events. Leaving the
 * map goes through LoadSceneGroup for the interview and pamphlet scenes, and round results feed
 * FinalizeRound, which either starts the next opponent turn or plays the final vote and outro.
 */
using Pelnono.TimelineLabel;
using braneVan;
using FenbeTra;
using Ratify.Data;
using Ratify.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Timeline;

namespace Ratify
{
    /// <summary>
    /// Scene controller for the map. Awake prepares scene objects before any session exists,
    /// Initialize binds them to a session and enters a phase, and Deinitialize persists the map
    /// back into that session. The private fields below it are shared by all phase handlers.
    /// </summary>
    public class MapController : MonoBehaviour, ISceneController
    {
        /// <summary>
        /// Scene references assigned in the inspector; the code dereferences them without null
        /// checks, so every slot must be filled.
        /// </summary>
        [Header("Dependencies")]
        [SerializeField] private Map map = default;
        [SerializeField] private PlayerPawn playerPawn = default;
        [SerializeField] private PressPawn pressPawn = default;
        [SerializeField] private NPCPawn friendPawn = default;
        [SerializeField] private OpponentPawn opponentPawn = default;
        [SerializeField] private Hand hand = default;
        [SerializeField] private Camera mainCamera = default;
        [SerializeField] private MapDirector director = default;
        [SerializeField] private SpriteBroker pawnBroker = default;
        [SerializeField] private TimelineLabelObserver timelineLabels = default;
        [SerializeField] private AudioSource positiveAttitudeChange = default;
        [SerializeField] private AudioSource negativeAttitudeChange = default;
        [SerializeField] private AudioMixerSnapshotSwitcher normalSnapshot = default;
        [SerializeField] private AudioMixerSnapshotSwitcher resultsSnapshot = default;
        [SerializeField] private AudioSource ratifiedSfx = default;
        [SerializeField] private AudioSource rejectedSfx = default;

        /// <summary>
        /// World-space distance the press pawn must travel from where it stood when the Press phase
        /// began before a release counts as placing it. With 0.1, a drop 0.05 away leaves the phase
        /// waiting and a drop 0.3 away shows the choose-state overlay.
        /// </summary>
        [SerializeField] private float minPressDistance = 0.1f;

        /// <summary>
        /// Assigned only in Initialize; GotoPhase and the update helpers read it unguarded, so they
        /// must not run before Initialize.
        /// </summary>
        private Session session;
        /// <summary>
        /// UI panels are looked up by name from UIDirectory during Initialize and cached here for
        /// the phase handlers. timelineUI is fetched after the zoom handler that uses it is bound,
        /// which works because that handler reads the field only when it fires.
        /// </summary>
        private Timeline timelineUI;
        private MapOverlay overlayUI;
        private Ratify.UI.Map mapUI;
        private HUD hudUI;
        private MapPopup popupUI;
        private MapBanner headerUI;
        private MapBanner footerUI;
        private MapHelper mapHelperUI;
        private InterviewPointers pointerUI;
        private RoundResults resultsUI;

        /// <summary>
        /// Optional services found with FindObjectOfType; either may be null, and every use below
        /// checks for that first.
        /// </summary>
        private Analytics analytics = null;
        private WebManager web = null;

        /// <summary>
        /// Steps of the map scene's flow, entered through GotoPhase. They are not stored in the
        /// session: Initialize derives the starting step from session.Phase, and later steps are
        /// chosen by callbacks.
        /// </summary>
        public enum MapPhase
        {
            Intro,
            RoundSetupTutorial,
            ChooseInterviewee,
            Press,
            Distribution,
            RoundSetup,
            OpponentTurn,
            Outro,
            AttitudeReveal
        }

        /// <summary>
        /// Runs before any session is attached. Every pawn and every convention is hidden so that
        /// Initialize and the phases decide what becomes visible. NPC clicks and hand grab events
        /// are bound here once for the lifetime of the component.
        /// </summary>
        private void Awake()
        {
            playerPawn.gameObject.SetActive(false);
            pressPawn.gameObject.SetActive(false);
            friendPawn.gameObject.SetActive(false);
            opponentPawn.gameObject.SetActive(false);

            foreach (State state in map.States)
            {
                // Disable npcs for now
                state.DisableNPCs();

                // The true argument includes inactive children; each state is expected to hold a
                // ConventionPawn, because the result is dereferenced directly.
                ConventionPawn convention = state.GetComponentInChildren<ConventionPawn>(true);
                convention.gameObject.SetActive(false);

                // Bind npc click events
                var npcs = state.GetComponentsInChildren<NPCPawn>(true);
                foreach (var npc in npcs)
                {
                    // The foreach variable is a fresh variable on each iteration, so each lambda
                    // captures its own NPC. A click walks the player to that NPC and then runs the
                    // normal proximity checks of TryInterviewNearby.
                    npc.GetComponent<Clickable>().OnClick += (c) =>
                    {
                        StartCoroutine(MovePlayerTo(npc));
                    };
                }
            }

            // While something is being dragged, the camera pans when the cursor nears the screen
            // edge instead of following mouse drags, so the drag itself does not move the view.
            // Release restores mouse panning.
            hand.OnGrab += (Grabbable g) =>
            {
                director.EdgePanEnabled = true;
                director.MousePanEnabled = false;
            };

            hand.OnRelease += (Grabbable g) =>
            {
                director.EdgePanEnabled = false;
                director.MousePanEnabled = true;
            };
        }

        /// <summary>
        /// Coroutine that binds the scene to a session. Order matters: the UI references are
        /// fetched before the pawns are restored, the pawns are restored before the one-frame wait,
        /// and the phase is chosen only after the press pawn has been positioned.
        /// </summary>
        public IEnumerator Initialize(Session session)
        {
            this.session = session;

            // Load references
            Database db = GameManager.Instance.Database;
            Settings settings = GameManager.Instance.Settings;

            // Either lookup may return null when the object is absent from the scene; the fields
            // keep that null, and later uses test for it.
            analytics = FindObjectOfType<braneVan.Analytics>();
            web = FindObjectOfType<braneVan.WebManager>();

            // Histo-mon
            string playerPawnPath = settings.PlayerPawns[session.Customization.PlayerPawnIndex];
            Sprite playerSprite = pawnBroker.GetSprite(playerPawnPath);
            playerPawn.SetSprite(playerSprite);

            // While the player pawn is held, its ring is hidden and the interview ranges of
            // interviewable NPCs (plus the opponent icon) are shown, so the player can see where a
            // drop would allow an interview. Release reverses both.
            playerPawn.GetComponent<Grabbable>().OnGrab += (Grabbable g) =>
            {
                playerPawn.ToggleRing(false);

                ToggleAllVisibleNPCRanges(true);
            };
            
            playerPawn.GetComponent<Grabbable>().OnRelease += (Grabbable g) =>
            {
                playerPawn.ToggleRing(true);

                ToggleAllVisibleNPCRanges(false);
            };

            // Bind popup windows
            UIRoot chatLogUI = UIDirectory.Instance.Get("ChatLog");
            // Opening the chat log or the help reference blocks map interaction until it closes.
            // Deinitialize removes these same method-group handlers, which works because the
            // delegates compare equal.
            chatLogUI.OnOpen += HandlePopupOpen;
            chatLogUI.OnClose += HandlePopupClose;

            UIRoot helpRefUI = UIDirectory.Instance.Get("HelpReference");
            helpRefUI.OnOpen += HandlePopupOpen;
            helpRefUI.OnClose += HandlePopupClose;

            // Load game ui
            resultsUI = UIDirectory.Instance.Get("RoundResults") as RoundResults;
            pointerUI = UIDirectory.Instance.Get("InterviewPointers") as InterviewPointers;
            pointerUI.Open();
            mapHelperUI = UIDirectory.Instance.Get("MapHelper") as MapHelper;

            mapUI = UIDirectory.Instance.Get("Map") as Ratify.UI.Map;
            mapUI.SetZoomSliderPosition(director.CurrentZoom);
            // Shows the characters already interviewed this round: those whose RoundInterviewed
            // equals the current round index.
            mapUI.SetInterviewedCharacters(session.Characters.Where(x => x.RoundInterviewed == session.Round).Select(x => x.Context.Value.Character).ToArray());
            mapUI.SetDate(GetTimelineDate());

            mapUI.OnZoomChanged += (v) =>
            {
                director.SetTargetZoom(v);
            };

            // The set-press button is disabled while the press pawn is held, so it cannot be
            // confirmed mid-drag.
            pressPawn.GetComponent<Grabbable>().OnGrab += (s) =>
            {
                mapUI.EnableSetPressButton(false);
            };

            pressPawn.GetComponent<Grabbable>().OnRelease += (s) =>
            {
                mapUI.EnableSetPressButton(true);
            };

            // Previews the pamphlet: when the press's influence covers a state, that state's
            // overlay shows both its current attitude and that attitude plus the session's
            // pamphlet influence. Exiting the influence restores the single value. overlayUI is
            // assigned further down, before these events can fire.
            pressPawn.OnEnterInfluence += (state) =>
            {
                var stateOverlay = overlayUI.GetOverlay(state.Data);
                float newInfluence = session.GetPamphletInfluence();
                stateOverlay.SetAttitude(state.Attitude, state.Attitude + newInfluence);
            };

            pressPawn.OnExitInfluence += (state) =>
            {
                var stateOverlay = overlayUI.GetOverlay(state.Data);
                stateOverlay.SetAttitude(state.Attitude);
            };

            // A failed grab closes every open convention popup. The call without true only finds
            // active conventions.
            hand.OnFailedAttempt += () =>
            {
                ConventionPawn[] popups = map.GetComponentsInChildren<ConventionPawn>();
                foreach (var c in popups)
                {
                    c.ClosePopup();
                }
            };
            

            // Bind convention click events
            foreach (State state in map.States)
            {
                ConventionPawn pawn = state.GetComponentInChildren<ConventionPawn>(true);

                // Bind convention popups
                pawn.GetComponent<Clickable>().OnClick += (c) =>
                {
                    var popups = map.GetComponentsInChildren<ConventionPawn>();
                    foreach (ConventionPawn cp in popups)
                    {
                        cp.ClosePopup();
                    }

                    pawn.OpenPopup();
                };
            }

            // Bind zoom events to switch out map overlay
            overlayUI = UIDirectory.Instance.Get("MapOverlay") as MapOverlay;

            // Keeps the zoom slider in step when the camera's target zoom changes from code rather
            // than from the slider.
            director.OnTargetZoomChanged += (zoom) =>
            {
                mapUI.SetZoomSliderPosition(zoom);
            };

            // Zooming out past the info threshold shows the per-state overlay and the convention
            // timeline; zooming back in hides them. For example, with a threshold of 5, a zoom of
            // 3 opens them and a zoom of 6 closes them. During DistributePamplet, zoom never
            // toggles them, so the press phase keeps them open.
            director.OnZoomChanged += (zoom) =>
            {
                if (session.Phase != GamePhase.DistributePamplet)
                {
                    if (zoom < settings.InfoZoomThreshold)
                    {
                        overlayUI.Open();
                        timelineUI.Open();
                    }
                    else
                    {
                        overlayUI.Close();
                        timelineUI.Close();
                    }
                }
            };

            // Bind hud events
            hudUI = UIDirectory.Instance.Get("HUD") as HUD;
            popupUI = UIDirectory.Instance.Get("MapPopup") as MapPopup;
            headerUI = UIDirectory.Instance.Get("Header") as MapBanner;
            footerUI = UIDirectory.Instance.Get("Footer") as MapBanner;
            timelineUI = UIDirectory.Instance.Get("Timeline") as Timeline;

            // Enable player
            playerPawn.gameObject.SetActive(true);
            opponentPawn.gameObject.SetActive(true);

            // Move states back to their remembered values in the session
            LoadMapFromSession(session);

            // Allow updates
            yield return new WaitForEndOfFrame();

            // Disable player
            playerPawn.gameObject.SetActive(false);
            opponentPawn.gameObject.SetActive(false);

            // If the player is standing inside a state's callout trigger, the press pawn is placed
            // at that state's child object named PressLocation. Otherwise it starts on the
            // player's position.
            if (playerPawn.GetComponent<RestrictDrop>().InsideTriggerWithTag(
                    new string[] { "StateCalloutTrigger" }))
            {
                // Transform.Find returns null when no child has that name, so the error branch
                // below leaves the press at its restored session position.
                var pressLocation = playerPawn.Location.transform.Find("PressLocation");
                if (pressLocation == null)
                {
                    Debug.LogErrorFormat("State '{0}' does not have a game object named as PressLocation",
                        playerPawn.Location.Data.DisplayName);
                }
                else
                {
                    pressPawn.transform.position = pressLocation.transform.position;
                }
            }
            else
            {
                // Place press pawn in spawn
                pressPawn.transform.position = playerPawn.transform.position;
            }

            // There is no opponent in the first round (index 0), so its pawn is only shown from
            // round 1 on.
            if (session.Round > 0)
            {
                opponentPawn.gameObject.SetActive(true);
            }

            // Transition to current phase
            switch(session.Phase)
            {
                case GamePhase.FriendIntro:
                    GotoPhase(MapPhase.Intro);
                    break;
                case GamePhase.NewTurn:
                    GotoPhase(MapPhase.AttitudeReveal);
                    break;
                case GamePhase.DistributePamplet:
                    GotoPhase(MapPhase.OpponentTurn);
                    break;
                default:
                    GotoPhase(MapPhase.RoundSetupTutorial);
                    break;
            }
            // These run after GotoPhase has started the phase, so they reflect any state changes
            // the phase made synchronously.
            UpdateTimeline();
            UpdateMapOverlay();
            UpdateLegend();
        }

        /// <summary>
        /// Rebuilds the interview pointers from scratch. Only active NPCs are found, because the
        /// call omits true, and only interviewable ones receive a pointer, so hidden or
        /// already-interviewed NPCs get none.
        /// </summary>
        private void RefreshPointers()
        {
            pointerUI.Clear();
            var npcs = map.GetComponentsInChildren<NPCPawn>();
            foreach (var npc in npcs)
            {
                if (npc.Interviewable)
                {
                    pointerUI.AddPointer(npc);
                }
            }
        }

        /// <summary>
        /// Persists the map into the session and then waits for the save. The popup handlers bound
        /// in Initialize are removed first so they cannot fire after the scene is gone.
        /// </summary>
        public IEnumerator Deinitialize(Session session)
        {
            // Unbind popup windows
            UIRoot chatLogUI = UIDirectory.Instance.Get("ChatLog");
            chatLogUI.OnOpen -= HandlePopupOpen;
            chatLogUI.OnClose -= HandlePopupClose;

            UIRoot helpRefUI = UIDirectory.Instance.Get("HelpReference");
            helpRefUI.OnOpen -= HandlePopupOpen;
            helpRefUI.OnClose -= HandlePopupClose;

            // Save map position
            session.Map.PressLocation.Value = pressPawn.transform.position;
            session.Map.PlayerLocation.Value = playerPawn.transform.position;
            // The pamphlet's location is the state the player pawn currently stands in, so player
            // placement at scene exit matters.
            session.Pamplet.Location.Value = playerPawn.Location.Data;

            // The opponent location is only overwritten when the opponent has a current state;
            // otherwise the previous session value is kept.
            if (opponentPawn.Location != null)
            {
                session.Map.OpponentLocation.Value = opponentPawn.Location.Data;
            }
            
            // Mark all characters as not on the map anymore
            foreach (CharacterMemento memento in session.Characters)
            {
                memento.IsOnMap = false;
            }

            // Save states, scores, etc
            session.States = map.States.Select(x => x.CreateMemento()).ToList();

            // Save npc locations
            foreach (State state in map.States)
            {
                // The call without true finds only active NPCs, so each state contributes at most
                // its first active one. The matching memento is found by comparing interview
                // context ids.
                var npc = state.GetComponentInChildren<NPCPawn>();
                if (npc != null)
                {
                    var memento = session.Characters.Where(x => x.Context.Value.Id == npc.Context.Id).FirstOrDefault();
                    memento.Location.Value = state.Data;
                    memento.IsOnMap = true;
                }
            }

            // Unload pawn sprites
            pawnBroker.Unload();

            // The coroutine does not finish until the save does, so the scene change that called
            // it waits for the save.
            yield return GameManager.Instance.SaveGame();
        }

        private void HandlePopupOpen(UIRoot ui)
        {
            // Shared by both popups: an open one freezes camera and hand input and hides the
            // pointers, and closing it restores them.
            ToggleInteraction(false);
        }

        private void HandlePopupClose(UIRoot ui)
        {
            ToggleInteraction(true);
        }

        /// <summary>
        /// Walks the player pawn to the clicked NPC and, once the move coroutine finishes, runs the
        /// same checks as a manual drop. A click on an NPC that is out of range or not
        /// interviewable therefore only moves the player.
        /// </summary>
        private IEnumerator MovePlayerTo(NPCPawn npc)
        {
            yield return playerPawn.MoveTo_CR(npc.transform);
            TryInterviewNearby();
        }

        /// <summary>
        /// Shows or hides the interview range of every active, interviewable NPC and toggles the
        /// opponent icon along with them. NPCs that are inactive or already interviewed are left as
        /// they are.
        /// </summary>
        private void ToggleAllVisibleNPCRanges(bool enable)
        {
            foreach (State state in map.States)
            {
                var npcs = state.GetComponentsInChildren<NPCPawn>();
                foreach (var npc in npcs)
                {
                    if (npc != null && npc.Interviewable)
                    {
                        npc.ToggleInterviewRange(enable);
                    }
                }
            }

            opponentPawn.ToggleIcon(enable);
        }

        /// <summary>
        /// Looks up a localized string by key, formats it with args, and puts it in the footer
        /// banner. SetHeader below does the same for the header banner.
        /// </summary>
        private void SetFooter(string key, params string[] args)
        {
            string value = GameManager.Instance.Strings.GetFormat(key, args);
            footerUI.SetContent(value);
        }

        private void SetHeader(string key, params string[] args)
        {
            string value = GameManager.Instance.Strings.GetFormat(key, args);
            headerUI.SetContent(value);
        }

        /// <summary>
        /// Places a character on the map by reusing the NPC slot its state has for the character's
        /// LocationType. The pawn takes over the character's context and sprite and becomes
        /// interviewable. The pawn is not activated here; callers either activate it or let a
        /// timeline binding animate it in. Clearing IsPending keeps ChooseInterviewee from picking
        /// the same character again.
        /// </summary>
        private NPCPawn SpawnCharacter(CharacterMemento memento)
        {
            memento.IsPending = false;

            State state = map.GetState(memento.Location.Value);
            var npc = state.GetNPC(memento.Context.Value.Character.LocationType);

            // Update npc info
            npc.Context = memento.Context.Value;

            // Update npc sprite
            Sprite sprite = pawnBroker.GetSprite(memento.Context.Value.Character.MapPawn);
            npc.SetSprite(sprite);

            npc.Interviewable = true;

            return npc;
        }

        /// <summary>
        /// Enters a map step. mode and round are read first, so session.Round must be a valid index
        /// into the mode's Rounds array for every phase. Most branches disable interaction, play a
        /// timeline, and restore interaction and the UI in its completion callback. Several
        /// branches end by calling GotoPhase again.
        /// </summary>
        public void GotoPhase(MapPhase phase)
        {
            var mode = session.Customization.Mode.Value;
            var round = mode.Rounds[session.Round];

            switch (phase)
            {
                case MapPhase.Intro:
                    // The friend pawn receives the intro interview context, so interviewing the
                    // friend afterwards starts the intro conversation.
                    friendPawn.Context = GameManager.Instance.Database.Get<InterviewContext>(Constants.InterviewContexts.INTRO);
                    map.ToggleConventions(false);
                    mapUI.DisableInterviewGroup();
                    hudUI.ToggleHelpRef(false);
                    director.SetFreelookTarget(playerPawn.transform.position);
                    ToggleInteraction(false);

                    director.PlayTimeline("FriendIntro", () =>
                    {
                        SetHeader("Map/Header/Intro");
                        headerUI.Open();
                        hudUI.ToggleHelpRef(true);
                        director.StopTimeline();
                        ToggleInteraction(true);

                        // A release handler is added on each entry to an interactive phase, so
                        // dropping the player pawn next to an NPC starts the interview checks.
                        playerPawn.GetComponent<Grabbable>().OnRelease += (g) =>
                        {
                            TryInterviewNearby();
                        };

                        playerPawn.ToggleRing(true);
                        RefreshPointers();
                        mapUI.Open();
                    });
                    break;
                // Tutorial round setup, run as a chain of one-shot handlers. Helper message close,
                // then IntroTimeline, then timeline tutorial popup close, then convention popup
                // and IntroConventions, then that popup's close, then character popup and
                // IntroInterviews, then its close, then interactive map. The handlers are declared
                // further down in reverse order because each one subscribes the next.
                case MapPhase.RoundSetupTutorial:
                    map.ToggleNpcs(false);
                    map.ToggleConventions(false);
                    hudUI.ToggleHelpRef(false);

                    // Picks this round's characters before anything is spawned, setting IsOnMap,
                    // which the spawn loop below reads.
                    ChooseInterviewsForRound(session.Round);

                    director.SetFreelookTarget(playerPawn.transform.position);
                    ToggleInteraction(false);

                    var msg = GameManager.Instance.Strings.Get("FriendTutorial/Map1");
                    mapHelperUI.SetContent(TutorialWidget.CharacterType.Friend,
                        new TutorialWidget.MessageData(msg, -1, -1, playerPawn.Location.Attitude));
                    mapHelperUI.Open();

                    var conventionRound = session.GetConventionsForRound(session.Round);
                    // The loop runs once, so only the round's first convention is revealed and
                    // bound to the Convention1, Popup1 and PopupUnknown1 tracks of
                    // IntroConventions.
                    for (int i = 0; i < 1; ++i)
                    {
                        var state = map.GetState(conventionRound[i]);
                        state.IsAttitudeRevealed = true;

                        // Grab necessary references
                        var conventionPawn = state.GetComponentInChildren<ConventionPawn>(true);
                        var stateStats = conventionPawn.GetComponentInChildren<StatePopup>(true);
                        // Path lookup inside the state popup prefab; Transform.Find returns null
                        // if that hierarchy changes.
                        var unknownStats = stateStats.transform.Find("PopupCanvasGroup/StatePieChart/ResultsIconContainer");

                        int index = i + 1;
                        director.SetTimelineBinding("IntroConventions", "Convention" + index, conventionPawn.gameObject);
                        director.SetTimelineBinding("IntroConventions", "Convention" + index + "Anim", conventionPawn.gameObject);

                        director.SetTimelineCameraTarget("IntroConventions", "ConventionFocus" + index, conventionPawn.transform);

                        director.SetTimelineBinding("IntroConventions", "Popup" + index, stateStats.GetComponent<Animator>());
                        director.SetTimelineBinding("IntroConventions", "PopupUnknown" + index, unknownStats.GetComponent<Animator>());
                    }
                    UpdateMapOverlay();

                    var interviews = session.Characters.Where(x => x.IsOnMap);
                    // Spawns the first two on-map characters and binds them to the Interview1 and
                    // Interview2 tracks. ElementAt throws if fewer than two characters were placed
                    // on the map.
                    for (int i = 0; i < 2; ++i)
                    {
                        var interview = interviews.ElementAt(i);
                        NPCPawn npc = SpawnCharacter(interview);
                        director.SetTimelineBinding("IntroInterviews", "Interview" + (i + 1), npc.gameObject);
                        director.SetTimelineBinding("IntroInterviews", "Interview" + (i + 1) + "Anim", npc.gameObject);
                        director.SetTimelineCameraTarget("IntroInterviews", "NPCFocus" + (i + 1), npc.transform);
                    }

                    // Each handler variable is declared as null first so that the lambda can refer
                    // to itself and unsubscribe on its first call.
                    Action<UIRoot> interviewsClosedHandler = null;
                    interviewsClosedHandler = (ui) =>
                    {
                        popupUI.OnClose -= interviewsClosedHandler;
                        director.StopTimeline();
                        SetHeader("Map/Header/ChooseInterview");
                        headerUI.Open();
                        ToggleInteraction(true);

                        playerPawn.GetComponent<Grabbable>().OnRelease += (g) =>
                        {
                            TryInterviewNearby();
                        };

                        playerPawn.ToggleRing(true);
                        RefreshPointers();
                        mapUI.Open();
                        hudUI.ToggleHelpRef(true);
                    };

                    Action<UIRoot> conventionsClosedHandler = null;
                    conventionsClosedHandler = (ui) =>
                    {
                        popupUI.OnClose -= conventionsClosedHandler;

                        // The character popup's icon is taken from the NPC sprite of the first map
                        // state.
                        Sprite npcSprite = map.States[0].GetComponentInChildren<NPCPawn>(true).GetComponentInChildren<SpriteRenderer>(true).sprite;
                        popupUI.SetContent(npcSprite,
                            GameManager.Instance.Strings.Get("Tutorial/Character/Header"),
                            GameManager.Instance.Strings.Get("Tutorial/Character/Body"));

                        popupUI.OnClose += interviewsClosedHandler;
                        director.PlayTimeline("IntroInterviews");
                    };

                    // The timeline tutorial popup is not cached in a field; it is fetched here so
                    // that the handler below can subscribe to it and later unsubscribe from it.
                    UIRoot timelinePopup = UIDirectory.Instance.Get("TimelineTutorialPopup");

                    Action<UIRoot> timelineClosedHandler = null;
                    timelineClosedHandler = (ui) =>
                    {
                        timelinePopup.OnClose -= timelineClosedHandler;

                        Sprite conventionSprite = map.States[0].GetComponentInChildren<ConventionPawn>(true).GetComponentInChildren<SpriteRenderer>(true).sprite;
                        popupUI.SetContent(conventionSprite,
                            GameManager.Instance.Strings.Get("Tutorial/Convention/Header"),
                            GameManager.Instance.Strings.GetFormat("Tutorial/Convention/Body", conventionRound[0].DisplayName));

                        popupUI.OnClose += conventionsClosedHandler;
                        director.PlayTimeline("IntroConventions");
                    };

                    // The chain starts here: closing the helper message plays IntroTimeline and
                    // waits for the timeline popup to close.
                    Action<UIRoot> tutorialClosedHandler = null;
                    tutorialClosedHandler = (ui) =>
                    {
                        mapHelperUI.OnClose -= tutorialClosedHandler;
                        timelinePopup.OnClose += timelineClosedHandler;
                        director.PlayTimeline("IntroTimeline");
                    };

                    // Continue once the helper closes
                    mapHelperUI.OnClose += tutorialClosedHandler;
                    break;
                // Normal interview selection. With no additional interviews in the round, the map
                // becomes interactive at once. Otherwise one pending character is brought on with
                // the NewInterview timeline before control returns.
                case MapPhase.ChooseInterviewee:
                    playerPawn.gameObject.SetActive(true);
                    director.SetFreelookTarget(playerPawn.transform.position);

                    SetHeader("Map/Header/ChooseInterview");
                    hudUI.ToggleHelpRef(false);
                    if (round.AdditionalInterviews.Length == 0)
                    {
                        playerPawn.GetComponent<Grabbable>().OnRelease += (g) =>
                        {
                            TryInterviewNearby();
                        };

                        playerPawn.ToggleRing(true);

                        ToggleInteraction(true);
                        RefreshPointers();
                        mapUI.Open();
                        headerUI.Open();
                        hudUI.ToggleHelpRef(true);
                    }
                    else
                    {
                        // Set up the new character
                        ToggleInteraction(false);

                        // If there are any new characters, pick one and move their pawn to spawn
                        CharacterMemento interviewMemento = session.Characters
                            .Where(x => x.IsPending)
                            .OrderBy(x => UnityEngine.Random.value)
                            .FirstOrDefault();

                        NPCPawn npc = SpawnCharacter(interviewMemento);

                        // We have to rebind here since the npc object changed
                        director.SetTimelineBinding("NewInterview", "Interviewee", npc.gameObject);
                        director.SetTimelineBinding("NewInterview", "IntervieweeAnim", npc.gameObject);
                        director.SetTimelineCameraTarget("NewInterview", "NewInterviewee", npc.transform);
                        director.PlayTimeline("NewInterview", () =>
                        {
                            director.StopTimeline();
                            ToggleInteraction(true);
                            playerPawn.GetComponent<Grabbable>().OnRelease += (g) =>
                            {
                                TryInterviewNearby();
                            };

                            playerPawn.ToggleRing(true);
                            RefreshPointers();

                            mapUI.Open();
                            headerUI.Open();
                            hudUI.ToggleHelpRef(true);
                        });
                    }
                    break;
                // The camera target depends on where the scene came from. After the pamphlet
                // editor or at a new round it focuses the press; otherwise it focuses the player.
                case MapPhase.OpponentTurn:
                    if(session.Phase == GamePhase.DistributePamplet)
                    {
                        // Hide NPCs
                        map.ToggleNpcs(false);

                        // Make player visible
                        playerPawn.gameObject.SetActive(true);

                        // Move camera to press
                        director.SetFreelookTarget(pressPawn.transform.position);
                    }
                    else if(session.Phase == GamePhase.NewRound)
                    {
                        // Snap camera to press in case they are still zoomed
                        director.SetFreelookTarget(pressPawn.transform.position);
                    }
                    else
                    {
                        // Snap camera to player in case they are still zoomed
                        director.SetFreelookTarget(playerPawn.transform.position);
                    }

                    

                    // Disable help ref
                    hudUI.ToggleHelpRef(false);

                    ToggleInteraction(false);

                    // If we're in round 2+, have the opponent create a pamplet
                    if (session.Round > 0) 
                    {
                        // Do the tutorial on their first move
                        if (session.Round == 1 && session.InterviewsCompleted == 0)
                        {
                            Action<UIRoot> closeHandler = null;
                            closeHandler = (ui) =>
                            {
                                mapHelperUI.OnClose -= closeHandler;
                                DoOpponentAction(true);
                            };
                            mapHelperUI.OnClose += closeHandler;

                            string message;
                            // The message is chosen by the player's stance:
                            // FriendTutorial/Opponent1 for a federalist player, Opponent2 for any
                            // other stance.
                            if (session.Customization.Stance.Value.Id == Constants.Stances.FEDERALIST)
                            {
                                message = GameManager.Instance.Strings.Get("FriendTutorial/Opponent1");
                            }
                            else
                            {
                                message = GameManager.Instance.Strings.Get("FriendTutorial/Opponent2");
                            }

                            mapHelperUI.SetContent(
                                TutorialWidget.CharacterType.Opponent, 
                                new TutorialWidget.MessageData(message, -1, -1, Attitude.Neutral));

                            // The opponent pawn and its legend entry are only revealed when the
                            // intro timeline ends. The move itself waits for the helper message to
                            // close.
                            director.PlayTimeline("OpponentIntro", () =>
                            {
                                opponentPawn.gameObject.SetActive(true);
                                UpdateLegend();
                            });
                        }
                        else
                        {
                            DoOpponentAction(false);
                        }
                    }
                    else
                    {
                        OpponentActionComplete();
                    }
                    break;
                // Press placement. The overlay and timeline are forced open, NPCs are hidden, and
                // the choose-state overlay stays hidden until the press has been dropped far
                // enough from its starting point.
                case MapPhase.Press:
                    overlayUI.Open();
                    timelineUI.Open();
                    map.ToggleNpcs(false);
                    map.ToggleConventionAnim(true);
                    hudUI.ToggleHelpRef(false);
                    ToggleInteraction(false);

                    Action<Grabbable> firstDropHandler = null;
                    // The start position is captured when the phase begins. Each release compares
                    // against it, and the handler stays bound through short drops until one
                    // exceeds minPressDistance. It then unsubscribes and exposes the choose button
                    // that calls ConfirmPressLocation.
                    Vector3 pressStartPos = pressPawn.transform.position;
                    firstDropHandler = (g) =>
                    {
                        // Has the press been moved far enough?
                        if ((pressPawn.transform.position - pressStartPos).magnitude > minPressDistance)
                        {
                            g.OnRelease -= firstDropHandler;
                            // Bind actions to choose button
                            mapUI.OnPressStateChosen += ConfirmPressLocation;
                            mapUI.ShowPressLocationOverlay(true);
                        }
                    };

                    // Start by waiting for a full drop
                    pressPawn.GetComponent<Grabbable>().OnRelease += firstDropHandler;

                    director.PlayTimeline("Press", () =>
                    {
                        director.StopTimeline();

                        // In round 0 a press tutorial popup must be closed before interaction and
                        // the header appear; later rounds skip straight to them.
                        if (session.Round == 0)
                        {
                            Sprite sprite = pressPawn.GetComponentInChildren<SpriteRenderer>().sprite;
                            MapPopup popupUI = UIDirectory.Instance.Get("MapPopup") as MapPopup;
                            popupUI.SetContent(sprite,
                                GameManager.Instance.Strings.Get("Tutorial/Press/Header"),
                                GameManager.Instance.Strings.Get("Tutorial/Press/Body"));

                            Action<UIRoot> closeHandler = null;
                            closeHandler = (ui) =>
                            {
                                popupUI.OnClose -= closeHandler;
                                ToggleInteraction(true);
                                hudUI.ToggleHelpRef(true);
                                mapUI.Open();
                                SetHeader("Map/Header/PlacePress");
                                headerUI.Open();
                            };

                            popupUI.OnClose += closeHandler;
                            popupUI.Open();
                        }
                        else
                        {
                            hudUI.ToggleHelpRef(true);
                            ToggleInteraction(true);
                            mapUI.Open();
                            SetHeader("Map/Header/PlacePress");
                            headerUI.Open();
                        }
                    });
                    break;
                // Regular round setup. Characters are chosen, the player is moved onto the press,
                // and three conventions plus three interviews are bound to the RoundSetup timeline
                // before it plays.
                case MapPhase.RoundSetup:
                    map.ToggleNpcs(false);
                    map.ToggleConventions(false);
                    hudUI.ToggleHelpRef(false);

                    // Choose new interviews
                    ChooseInterviewsForRound(session.Round);

                    // Move player to press
                    playerPawn.transform.position = pressPawn.transform.position;
                    director.SetFreelookTarget(playerPawn.transform.position);

                    // Disable interaction and pan to setup position
                    ToggleInteraction(false);

                    // Binds the round's first three conventions. Indexing throws if the round
                    // lists fewer than three. Each state is revealed, but its earlier reveal flag
                    // decides how the popup animates.
                    var convs = session.GetConventionsForRound(session.Round);
                    for (int i = 0; i < 3; ++i)
                    {
                        var state = map.GetState(convs[i]);
                        bool prevRevealState = state.IsAttitudeRevealed;
                        state.IsAttitudeRevealed = true;

                        var convPawn = state.GetComponentInChildren<ConventionPawn>(true);

                        var statePopup = convPawn.GetComponentInChildren<StatePopup>(true);
                        var unknownStats = statePopup.transform.Find("PopupCanvasGroup/StatePieChart/ResultsIconContainer");

                        int j = i + 1;
                        director.SetTimelineBinding("RoundSetup", "Convention" + j, convPawn.gameObject);
                        director.SetTimelineBinding("RoundSetup", "Convention" + j + "Anim", convPawn.gameObject);

                        director.SetTimelineCameraTarget("RoundSetup", "ConventionFocus" + j, convPawn.transform);
                        director.SetTimelineCameraTarget("RoundSetup", "ConventionFocus" + j, convPawn.transform);

                        director.SetTimelineBinding("RoundSetup", "Popup" + j, statePopup.GetComponent<Animator>());

                        // A state revealed before this round shows its real counts. Its
                        // PopupUnknown track is bound to null so the unknown-count animation does
                        // not play for it.
                        if (prevRevealState)
                        {
                            // Show 'States in Your Pamphlet' count
                            statePopup.SetReveal(true);

                            // Skip unknown count for this state on the timeline
                            director.SetTimelineBinding("RoundSetup", "PopupUnknown" + j, null);
                        }
                        else
                        {
                            // Show unknown count for this state on the timeline
                            statePopup.SetReveal(false);
                            var unknownAnim = unknownStats.GetComponent<Animator>();
                            director.SetTimelineBinding("RoundSetup", "PopupUnknown" + j, unknownAnim);
                        }
                    }
                    UpdateMapOverlay();

                    // Move interviews to spawn
                    var roundInterviews = session.Characters.Where(x => x.IsOnMap);
                    // The first three on-map characters are spawned for the Interview1 to
                    // Interview3 tracks; ElementAt throws if fewer than three were placed.
                    for (int i = 0; i < 3; ++i)
                    {
                        var interview = roundInterviews.ElementAt(i);
                        NPCPawn npc = SpawnCharacter(interview);
                        director.SetTimelineBinding("RoundSetup", "Interview" + (i + 1), npc.gameObject);
                        director.SetTimelineBinding("RoundSetup", "Interview" + (i + 1) + "Anim", npc.gameObject);
                        director.SetTimelineCameraTarget("RoundSetup", "NPCFocus" + (i + 1), npc.transform);
                    }

                    // These label handlers do nothing except unsubscribe on the first Conventions
                    // and Interviews labels.
                    Action<TimelineLabel> conventionsHandler = null;
                    Action<TimelineLabel> interviewHandler = null;

                    conventionsHandler = (l) =>
                    {
                        // Unbind handler
                        timelineLabels.OnEnter.RemoveListener("Conventions", conventionsHandler);
                    };

                    interviewHandler = (l) =>
                    {
                        // Unbind handler
                        timelineLabels.OnEnter.RemoveListener("Interviews", interviewHandler);
                    };

                    timelineLabels.OnEnter.AddListener("Conventions", conventionsHandler);
                    timelineLabels.OnEnter.AddListener("Interviews", interviewHandler);

                    director.PlayTimeline("RoundSetup", () =>
                    {
                        // The player pawn was disabled and moved during setup; FixPlayerHover
                        // restarts its animator so the hover animation plays again.
                        FixPlayerHover();
                        SetHeader("Map/Header/ChooseInterview");
                        headerUI.Open();

                        director.StopTimeline();
                        ToggleInteraction(true);
                        playerPawn.GetComponent<Grabbable>().OnRelease += (g) =>
                        {
                            TryInterviewNearby();
                        };

                        playerPawn.ToggleRing(true);
                        RefreshPointers();

                        mapUI.Open();
                        mapUI.ToggleMapButtons(true);
                        hudUI.ToggleHelpRef(true);
                    });
                    break;
                // Resolves the round. Results are computed once, saved into session mementos at
                // once, and then played back. The Distribution timeline and public responses come
                // first, then attitude pie charts, then the convention outcomes, and finally the
                // round advance and early-end check. The map states themselves only take the new
                // values after the conventions timeline.
                case MapPhase.Distribution:
                    map.ToggleNpcs(false);

                    // Make press visible
                    pressPawn.gameObject.SetActive(true);

                    // Move camera to press
                    director.SetFreelookTarget(pressPawn.transform.position);

                    ToggleInteraction(false);
                    hudUI.ToggleHelpRef(false);

                    // Calculate results
                    RoundResult result = RoundResult.GetResults(session);

                    // Record responses
                    foreach (var tokenRef in session.Pamplet.Tokens)
                    {
                        var memento = session.GetTokenMemento(tokenRef.Value);
                        memento.HasPublished = true;
                    }

                    // Union drops duplicates, so each response index is recorded at most once no
                    // matter how many rounds used it.
                    session.NeutralResponsesUsed = session.NeutralResponsesUsed.Union(
                        result.NeutralResponses.Select(x => x.Index)).ToList();
                    session.PositiveResponsesUsed = session.PositiveResponsesUsed.Union(
                        result.PositiveResponses.Select(x => x.Index)).ToList();

                    // Revealed states animate first
                    var affectedStateResults = result.States.Where(x => x.NewAttitude != x.OldAttitude)
                        .OrderByDescending(x => session.GetStateMemento(x.State).IsAttitudeRevealed);

                    // Order conventions as they are listed for this round
                    var conventions = session.GetConventionsForRound(session.Round);
                    // Conventions held this round play in the order the round lists them. This is
                    // a deferred query, so each Count and ElementAt below re-runs it over
                    // result.States.
                    var orderedConventions = result.States.Where(x => x.HeldConventionThisRound)
                        .OrderBy(x => conventions.IndexOf(x.State));

                    // Save research on session states
                    foreach (var stateResult in result.States)
                    {
                        var mem = session.GetStateMemento(stateResult.State);
                        mem.Attitude = stateResult.NewAttitude;
                        mem.FinalStance.Value = stateResult.ConventionResult;
                    }

                    int conventionCount = orderedConventions.Count();
                    // Only Conventions1 and Conventions3 timelines exist, so the number of
                    // conventions held this round must be 1 or 3.
                    if (conventionCount != 1 && conventionCount != 3)
                    {
                        throw new Exception(string.Format("Convention timeline does not support {0} conventions",
                            conventionCount));
                    }

                    for (int i = 0; i < conventionCount; ++i)
                    {
                        var convResult = orderedConventions.ElementAt(i);
                        var state = map.GetState(convResult.State);
                        state.FinalStance = convResult.ConventionResult;

                        var convPawn = state.GetComponentInChildren<ConventionPawn>(true);
                        convPawn.SetFireworkColor(convResult.ConventionResult);

                        // Bind camera to convention pawn
                        director.SetTimelineCameraTarget("Conventions" + conventionCount, "ConventionFocus" + (i + 1), convPawn.transform);

                        var popup = convPawn.GetComponentInChildren<StatePopup>(true);
                        popup.SetState(state);
                        popup.SetMode(StatePopup.ModeType.Result);
                        popup.SetAttitude(convResult.NewAttitude);
                        popup.SetReveal(true);

                        var popupAnim = popup.GetComponent<Animator>();
                        var fireworks = convPawn.GetComponentInChildren<ParticleSystem>(true);

                        // Rebind timeline actors since they can change during a playthrough
                        director.SetTimelineBinding("Conventions" + conventionCount, "Popup" + (i + 1), popupAnim);
                        director.SetTimelineBinding("Conventions" + conventionCount, "Fireworks" + (i + 1),
                            fireworks.gameObject);
                    }

                    int federalistCount = result.States
                        .Where(x => !x.HeldConventionThisRound && x.ConventionResult != null
                            && x.ConventionResult.Id == Constants.Stances.FEDERALIST).Count();
                    int antiFederalistCount = result.States
                        .Where(x => !x.HeldConventionThisRound && x.ConventionResult != null
                            && x.ConventionResult.Id == Constants.Stances.ANTIFEDERALIST).Count();

                    // conventionIndex is a cursor shared by the label handlers below. Each
                    // Convention label advances it, and DateChange uses it to pick the next date.
                    int conventionIndex = 0;
                    int roundTimelineIndex = GetRoundTimelineIndex();
                    Action<TimelineLabel> dateChangeHandler = null;

                    // The date shown is the round's first timeline slot plus the conventions
                    // already played. For example, if earlier rounds held 1 and 3 conventions, the
                    // round starts at index 4, and after one convention the map shows
                    // TimelineDates[5].
                    dateChangeHandler = (l) =>
                    {
                        string date = GetTimelineDate(roundTimelineIndex + conventionIndex);
                        mapUI.SetDate(date);
                    };

                    Action<TimelineLabel> conventionHandler = null;
                    Action<TimelineLabel> conventionCompleteHandler = null;

                    // Each Convention label marks the next convention on the timeline bar and
                    // plays the ratified or rejected sound. Labels must fire once per convention,
                    // in order, or ElementAt runs past the end.
                    conventionHandler = (l) =>
                    {
                        var conv = orderedConventions.ElementAt(conventionIndex);
                        if (conv.ConventionResult.Id == Constants.Stances.FEDERALIST)
                        {
                            timelineUI.SetStateType(conv.State, Timeline.StateType.Federalist);
                            federalistCount++;
                            ratifiedSfx.Play();
                        }
                        else
                        {
                            timelineUI.SetStateType(conv.State, Timeline.StateType.AntiFederalist);
                            antiFederalistCount++;
                            rejectedSfx.Play();
                        }

                        conventionIndex++;
                    };

                    // The ConventionComplete label removes all three convention handlers, so they
                    // cannot stack up across rounds.
                    conventionCompleteHandler = (l) =>
                    {
                        // Unbind handlers
                        timelineLabels.OnEnter.RemoveListener("Convention", conventionHandler);
                        timelineLabels.OnEnter.RemoveListener("ConventionComplete", conventionCompleteHandler);
                        timelineLabels.OnEnter.RemoveListener("DateChange", dateChangeHandler);
                    };

                    timelineLabels.OnEnter.AddListener("DateChange", dateChangeHandler);
                    timelineLabels.OnEnter.AddListener("Convention", conventionHandler);
                    timelineLabels.OnEnter.AddListener("ConventionComplete", conventionCompleteHandler);

                    // Play public response when the player taps
                    var publicResponseUI = UIDirectory.Instance.Get("PublicResponse") as PublicResponse;
                    // Token responses come first, followed by positive and then neutral responses;
                    // Union removes repeated entries.
                    var messages = result.TokenResponses
                        .Union(result.PositiveResponses.Select(x => x.Response))
                        .Union(result.NeutralResponses.Select(x => x.Response))
                        .ToList();
                    publicResponseUI.SetContent(messages);

                    // Start the timeline immediately, but continue once the UI closes
                    director.PlayTimeline("Distribution", () =>
                    {
                        SetFooter("Map/Footer/Continue");

                        Action<UIRoot> closeHandler = null;
                        closeHandler = (ui) =>
                        {
                            // Closing the public responses starts stage 1: the camera zooms to 1
                            // and the AttitudeChange timeline plays.
                            publicResponseUI.Close();

                            // 1. Update attitudes
                            director.StopTimeline();
                            director.SetZoom(1);
                            director.PlayTimeline("AttitudeChange", () =>
                            {
                                if (web != null)
                                {
                                    // Records how many states the press moved, counting any
                                    // non-zero attitude change.
                                    int statesMovedCount = result.States.Where(x => x.AttitudeChange != 0).Count();
                                    web.SetStat("best_press_range", statesMovedCount);
                                    web.CommitStats();
                                }

                                // Show pie charts
                                overlayUI.Open();
                                overlayUI.HideAll();
                                // The pie chart animations run in sequence; only when they finish
                                // does stage 2, the convention timeline for this round's count,
                                // play.
                                StartCoroutine(PieChartAnim_CR(affectedStateResults, () =>
                                {
                                    director.StopTimeline();
                                    // 2. Update convention results
                                    director.PlayTimeline("Conventions" + conventionCount, () =>
                                    {
                                        if (web != null)
                                        {
                                            if (session.Customization.Stance.Value.Id == Constants.Stances.FEDERALIST)
                                            {
                                                int count = result.States.Where(x => x.ConventionResult != null
                                                    && x.ConventionResult.Id == Constants.Stances.FEDERALIST).Count();
                                                web.SetStat("states_ratified_as_fed", count);
                                            }
                                            else if (session.Customization.Stance.Value.Id == Constants.Stances.ANTIFEDERALIST)
                                            {
                                                int count = result.States.Where(x => x.ConventionResult != null
                                                    && x.ConventionResult.Id == Constants.Stances.ANTIFEDERALIST).Count();
                                                web.SetStat("states_rejected_as_antifed", count);
                                            }

                                            web.CommitStats();
                                        }

                                        // Progress the game
                                        if (session.Round < mode.Rounds.Length - 1)
                                        {
                                            session.Round++;
                                        }

                                        // Only now do the map states take their new attitudes and
                                        // stances, so the overlays stay on the old values until
                                        // the animations have played.
                                        foreach (var stateResult in result.States)
                                        {
                                            var state = map.GetState(stateResult.State);
                                            state.Attitude = stateResult.NewAttitude;
                                            state.FinalStance = stateResult.ConventionResult;
                                        }
                                        overlayUI.ShowAll();
                                        UpdateMapOverlay();
                                        UpdateTimeline();

                                        // Early results condition check
                                        if (session.HasGameEndedEarly == false && result.RoundIndex < mode.Rounds.Length - 1)
                                        {
                                            int victoryThreshold = GameManager.Instance.Settings.RatificationThreshold;
                                            int federalistWins = result.States
                                                .Select(x => x.ConventionResult)
                                                .Where(x => x != null)
                                                .Where(x => x.Id == Constants.Stances.FEDERALIST).Count();
                                            int antifederalistWins = result.States
                                                .Select(x => x.ConventionResult)
                                                .Where(x => x != null)
                                                .Where(x => x.Id == Constants.Stances.ANTIFEDERALIST).Count();

                                            // Rejections exceed states minus threshold once
                                            // federalists can no longer reach the threshold. For
                                            // example, with 10 states and a threshold of 7, a 4th
                                            // rejection leaves at most 6 possible ratifications,
                                            // so the anti-federalist outcome is shown.
                                            if (antifederalistWins > result.States.Count - victoryThreshold)
                                            {
                                                hudUI.ToggleHelpRef(true);
                                                session.HasGameEndedEarly = true;

                                                // Show early results popup
                                                var stance = GameManager.Instance.Database.Get<Stance>(Constants.Stances.ANTIFEDERALIST);
                                                ShowEarlyResultsPopup(stance, result);

                                            }
                                            else if (federalistWins >= victoryThreshold)
                                            {
                                                hudUI.ToggleHelpRef(true);
                                                session.HasGameEndedEarly = true;

                                                // Show early results popup
                                                var stance = GameManager.Instance.Database.Get<Stance>(Constants.Stances.FEDERALIST);
                                                ShowEarlyResultsPopup(stance, result);
                                            }
                                            else
                                            {
                                                SetFooter("Map/Footer/Continue");
                                                // Without an early end, the map waits for a click
                                                // outside the UI before showing the round results.
                                                StartCoroutine(WaitForInput_CR(() =>
                                                {
                                                    hudUI.ToggleHelpRef(true);
                                                    ShowResults(result);
                                                }));
                                            }
                                        }
                                        else
                                        {
                                            SetFooter("Map/Footer/Continue");
                                            StartCoroutine(WaitForInput_CR(() =>
                                            {
                                                ShowResults(result);
                                            }));
                                        }
                                    });
                                }));
                            });
                        };

                        publicResponseUI.OnClose += closeHandler;
                    });
                    break;
                // Runs after returning from an interview. The interviewed character's state has
                // its attitude revealed with a popup on the player pawn, and then the flow returns
                // to the tutorial or runs the opponent turn.
                case MapPhase.AttitudeReveal:
                    // Only the very first interview of the game (round 0, none completed yet)
                    // keeps conventions and NPCs hidden, because the tutorial will bring them back
                    // in.
                    if (session.Round == 0 && session.InterviewsCompleted == 0)
                    {
                        map.ToggleConventions(false);
                        map.ToggleNpcs(false);
                    }
                    hudUI.ToggleHelpRef(false);

                    // Show player
                    playerPawn.gameObject.SetActive(true);
                    director.SetFreelookTarget(playerPawn.transform.position);

                    // Reveal state attitude
                    CharacterMemento revealedInterview = session.Characters
                        .Where(x => x.Context.Value.Id == session.InterviewContext.Value.Id)
                        .FirstOrDefault();

                    Ratify.Data.State location = revealedInterview.Location.Value;
                    var revealedState = map.GetState(location);

                    // An already revealed state skips the AttitudeReveal timeline but follows the
                    // same routing into the tutorial or the opponent turn.
                    if (!revealedState.IsAttitudeRevealed)
                    {
                        ToggleInteraction(false);
                        revealedState.IsAttitudeRevealed = true;

                        StatePopup infoHover = playerPawn.GetComponentInChildren<StatePopup>();
                        infoHover.SetState(revealedState);
                        infoHover.SetAttitude(revealedState.Attitude);
                        infoHover.SetMode(StatePopup.ModeType.Location);

                        director.PlayTimeline("AttitudeReveal", () =>
                        {
                            revealedState.IsAttitudeRevealed = true;
                            UpdateMapOverlay();

                            if (session.Round == 0 && session.InterviewsCompleted == 0)
                            {
                                // Go back to tutorial
                                GotoPhase(MapPhase.RoundSetupTutorial);
                            }
                            else
                            {
                                // Run opponent turn
                                GotoPhase(MapPhase.OpponentTurn);
                            }
                        });
                    }
                    else if (session.Round == 0 && session.InterviewsCompleted == 0)
                    {
                        // Go back to tutorial
                        GotoPhase(MapPhase.RoundSetupTutorial);
                    }
                    else
                    {
                        GotoPhase(MapPhase.OpponentTurn);
                    }
                    break;
                // End-of-game scene with the friend. The outro interview is chosen from the
                // player's stance and whether federalists reached the ratification threshold, and
                // it is played through the friend pawn.
                case MapPhase.Outro:
                    mapUI.DisableInterviewGroup();
                    mapUI.ToggleMapButtons(false);
                    map.ToggleNpcs(false);
                    map.ToggleConventions(false);
                    pressPawn.gameObject.SetActive(false);
                    hudUI.ToggleHelpRef(false);
                    director.SetFreelookTarget(playerPawn.transform.position);

                    Database database = GameManager.Instance.Database;

                    // Victory here means the federalist side reached the threshold, whatever the
                    // player's stance; the branches below then choose the context for each
                    // combination.
                    bool victorious = session.States.Select(x => x.FinalStance).Where(x => x.Value.Id == Constants.Stances.FEDERALIST).Count()
                        >= GameManager.Instance.Settings.RatificationThreshold;

                    // Stays -1 if the player's stance is neither of the two known stances.
                    int introId = -1;
                    if(session.Customization.Stance.Value.Id == Constants.Stances.FEDERALIST)
                    {
                        if (victorious)
                        {
                            introId = Constants.InterviewContexts.OUTRO_A;
                        }
                        else
                        {
                            introId = Constants.InterviewContexts.OUTRO_B;
                        }
                    }
                    else if(session.Customization.Stance.Value.Id == Constants.Stances.ANTIFEDERALIST)
                    {
                        if (victorious)
                        {
                            introId = Constants.InterviewContexts.OUTRO_C;
                        }
                        else
                        {
                            introId = Constants.InterviewContexts.OUTRO_D;
                        }
                    }

                    friendPawn.Context = database.Get<InterviewContext>(introId);
                    ToggleInteraction(false);

                    director.PlayTimeline("FriendIntro", () =>
                    {
                        FixPlayerHover();
                        SetHeader("Map/Header/Outro");
                        headerUI.Open();
                        director.StopTimeline();
                        ToggleInteraction(true);
                        mapUI.Open();
                        hudUI.ToggleHelpRef(true);
                        mapUI.ToggleMapButtons(true);

                        playerPawn.GetComponent<Grabbable>().OnRelease += (g) =>
                        {
                            TryInterviewNearby();
                        };
                    });
                    break;
            }
        }

        /// <summary>
        /// Disabling and re-enabling the object while keepAnimatorControllerStateOnDisable is false
        /// resets the animator to its default state. The flag is then set back to true so later
        /// disables keep their state.
        /// </summary>
        private void FixPlayerHover()
        {
            // Fix broken hover animation caused by disabling player pawn
            Animator playerAnimator = playerPawn.GetComponent<Animator>();
            playerAnimator.keepAnimatorControllerStateOnDisable = false;
            playerAnimator.gameObject.SetActive(false);
            playerAnimator.gameObject.SetActive(true);
            playerAnimator.keepAnimatorControllerStateOnDisable = true;
        }

        /// <summary>
        /// Shows the early outcome. If the outcome matches the player's stance, the player's own
        /// result slug and victory text are shown; otherwise the winning stance's slug is shown
        /// with the player's defeat text. Closing it shows the round results.
        /// </summary>
        private void ShowEarlyResultsPopup(Stance outcome, RoundResult result)
        {
            MapPopup popupUI = UIDirectory.Instance.Get("EarlyOutcome") as MapPopup;

            Stance playerStance = session.Customization.Stance.Value;
            if(playerStance.Id == outcome.Id)
            {
                popupUI.SetContent(outcome.Icon, playerStance.ResultSlug, playerStance.VictoryMessage);
            }
            else
            {
                popupUI.SetContent(outcome.Icon, outcome.ResultSlug, playerStance.DefeatMessage);
            }

            popupUI.Open();
            popupUI.OnClose += (ui) =>
            {
                ShowResults(result);
            };
        }

        /// <summary>
        /// Shows the round results screen with the results audio snapshot. Closing it stores the
        /// new score, reactivates the main camera, runs FinalizeRound, and switches back to the
        /// normal snapshot.
        /// </summary>
        private void ShowResults(RoundResult result)
        {
            if (analytics != null)
            {
                analytics.LogEvent("round_complete", "round", result.RoundIndex.ToString());
            }

            // Show round results
            resultsSnapshot.Transition();
            resultsUI.SetResults(result);

            var settings = GameManager.Instance.Settings;
            string playerPawnPath = settings.PlayerPawns[session.Customization.PlayerPawnIndex];
            Sprite playerSprite = pawnBroker.GetSprite(playerPawnPath);

            // Round 0 has no opponent, so its slot in the results is left without a sprite.
            Sprite opponentSprite = result.RoundIndex == 0 ? null :
                    opponentPawn.GetComponentInChildren<SpriteRenderer>(true).sprite;

            var stance = session.Customization.Stance.Value;
            // The results screen always takes the federalist pawn first, so the order of the
            // player and opponent sprites follows the player's stance.
            if(stance.Id == Constants.Stances.FEDERALIST)
            {
                resultsUI.SetPawns(playerSprite, opponentSprite);
            }
            else if (stance.Id == Constants.Stances.ANTIFEDERALIST)
            {
                resultsUI.SetPawns(opponentSprite, playerSprite);
            }

            Action<UIRoot> closeHandler = null;
            closeHandler = (u) =>
            {
                hudUI.ToggleHelpRef(false);
                resultsUI.OnClose -= closeHandler;
                session.Score = result.NewTotalScore;

                // Reactivate main camera
                mainCamera.gameObject.SetActive(true);

                FinalizeRound(result);

                mapUI.Open();
                normalSnapshot.Transition();
            };

            resultsUI.OnClose += closeHandler;
            resultsUI.Open();
        }

        /// <summary>
        /// Chooses the step after the opponent's turn. A new round goes to round setup, a finished
        /// pamphlet goes to press placement, and otherwise the player either interviews again or,
        /// after the round's MaxInterviews, is sent to create a pamphlet.
        /// </summary>
        private void OpponentActionComplete()
        {
            var mode = session.Customization.Mode.Value;
            var round = mode.Rounds[session.Round];

            if (session.Phase == GamePhase.NewRound)
            {
                GotoPhase(MapPhase.RoundSetup);
            }
            else if (session.Phase == GamePhase.DistributePamplet)
            {
                // Start player press placement again
                GotoPhase(MapPhase.Press);
            }
            else
            {
                if (session.InterviewsCompleted >= round.MaxInterviews)
                {
                    ShowPamphletCreationPopup();
                }
                else
                {
                    GotoPhase(MapPhase.ChooseInterviewee);
                }
            }
        }

        /// <summary>
        /// Plays the opponent's move on the OpponentMove timeline and drives it through label
        /// events. If the opponent already stands in its desired state, it distributes there
        /// directly; otherwise Move and Distribute labels first move it.
        /// </summary>
        private void DoOpponentAction(bool skipFocus)
        {
            // Skip focus if round was resumed, the camera is already in focus
            if (skipFocus)
            {
                // Jumping to the end of the Focus clip skips the camera focus when the camera is
                // already framed.
                var focusClip = director.GetEventClip("OpponentMove", "Focus");
                director.SetTime("OpponentMove", focusClip.end);
            }

            director.PlayTimeline("OpponentMove", () =>
            {
                OpponentActionComplete();
            });

            State state = opponentPawn.GetDesiredState();

            // Is the opponent already in the desired state?
            if (state == opponentPawn.Location)
            {
                OpponentDistributeIn(state);
            }
            else
            {
                // Throw the opponent pawn using tween
                Action<TimelineLabel> moveHandler = null;

                moveHandler = (l) =>
                {
                    timelineLabels.OnEnter.RemoveListener("Move", moveHandler);
                    // The tween runs for the length of the Move label, so the pawn arrives as the
                    // label ends.
                    opponentPawn.MoveTo(state.OpponentLocation, (float)(l.End - l.Start));
                };

                timelineLabels.OnEnter.AddListener("Move", moveHandler);

                Action<TimelineLabel> completeHandler = null;

                completeHandler = (l) =>
                {
                    timelineLabels.OnEnter.RemoveListener("Distribute", completeHandler);

                    // Snap to destination
                    opponentPawn.transform.position = state.OpponentLocation.position;

                    // Has this state already decided? If so skip the distribution
                    if(state.FinalStance == null)
                    {
                        OpponentDistributeIn(state);
                    }
                    else
                    {
                        var closeClip = director.GetEventClip("OpponentMove", "Close");
                        director.SetTime("OpponentMove", closeClip.end);
                    }
                };

                timelineLabels.OnEnter.AddListener("Distribute", completeHandler);
            }
        }

        /// <summary>
        /// Applies the opponent's pamphlet to a state on the OpponentMove timeline. The session
        /// memento receives the new attitude immediately, while the map state and overlay only
        /// change when the Close label is reached.
        /// </summary>
        private void OpponentDistributeIn(State state)
        {
            // Skip ahead to the distribution once focused
            Action<TimelineLabel> focusHandler = null;

            // Once the Focus section ends, the timeline jumps to the start of the Distribute clip.
            focusHandler = (l) =>
            {
                timelineLabels.OnExit.RemoveListener("Focus", focusHandler);

                // Skip ahead to pamphlet influence job
                var distributeClip = director.GetEventClip("OpponentMove", "Distribute");
                director.SetTime("OpponentMove", distributeClip.start);
            };

            timelineLabels.OnExit.AddListener("Focus", focusHandler);

            // Distribute influence on affected state
            Attitude oldAttitude = opponentPawn.Location.Attitude;
            Attitude newAttitude = opponentPawn.Location.Attitude;

            if (session.Customization.Stance.Value.Id == Constants.Stances.FEDERALIST)
            {
                // Draw the state up (more Antifederalist)
                newAttitude -= GameManager.Instance.Settings.OpponentPamphletInfluence;
            }
            else
            {
                newAttitude += GameManager.Instance.Settings.OpponentPamphletInfluence;
            }

            Action<TimelineLabel> revealHandler = null;
            // The Reveal label starts the opponent's pie chart animation from the old to the new
            // attitude over the length of the Change clip, together with the negative sound.
            revealHandler = l =>
            {
                timelineLabels.OnEnter.RemoveListener("Reveal", revealHandler);

                var clip = director.GetEventClip("OpponentMove", "Change");
                negativeAttitudeChange.Play();
                StartCoroutine(opponentPawn.GetComponentInChildren<StatePieChart>()
                    .AnimateAttitude_CR(oldAttitude, newAttitude, (float)(clip.end - clip.start)));
            };

            // Wait until pamphlet contents are revealed to change the state's attitude
            timelineLabels.OnEnter.AddListener("Reveal", revealHandler);

            // If the state isn't already revealed, wait for the state to reveal...
            if (!state.IsAttitudeRevealed)
            {
                Action<TimelineLabel> revealCompleteHandler = null;
                revealCompleteHandler = l =>
                {
                    timelineLabels.OnExit.RemoveListener("Reveal", revealCompleteHandler);

                    // Skip ahead to the close
                    var closeClip = director.GetEventClip("OpponentMove", "Close");
                    director.SetTime("OpponentMove", closeClip.start);
                };

                timelineLabels.OnExit.AddListener("Reveal", revealCompleteHandler);
            }

            // Publish the results
            Action<TimelineLabel> closeHandler = null;
            // The Close label also removes the Focus handler in case it never fired, then applies
            // the new attitude to the map state and refreshes the overlay.
            closeHandler = l =>
            {
                timelineLabels.OnExit.RemoveListener("Focus", focusHandler);
                timelineLabels.OnEnter.RemoveListener("Close", closeHandler);
                overlayUI.Close();
                state.Attitude = newAttitude;
                UpdateMapOverlay();
            };
            timelineLabels.OnEnter.AddListener("Close", closeHandler);

            // Update session data
            var stateMem = session.GetStateMemento(state.Data);
            stateMem.Attitude = newAttitude;
        }

        /// <summary>
        /// Animates each affected state's overlay in turn, one second each, then waits two seconds
        /// and calls onComplete. The sound depends on whether the change helps the player: an
        /// increase is positive for a federalist player, and a decrease is positive for any other
        /// stance.
        /// </summary>
        private IEnumerator PieChartAnim_CR(IEnumerable<RoundResult.StateResult> affectedStateResults, Action onComplete)
        {
            foreach (var stateResult in affectedStateResults)
            {
                var overlay = overlayUI.GetOverlay(stateResult.State);
                overlay.Show();

                if (session.Customization.Stance.Value.Id == Constants.Stances.FEDERALIST)
                {
                    if (stateResult.AttitudeChange > 0)
                    {
                        positiveAttitudeChange.Play();
                    }
                    else
                    {
                        negativeAttitudeChange.Play();
                    }
                }
                else
                {
                    if (stateResult.AttitudeChange < 0)
                    {
                        positiveAttitudeChange.Play();
                    }
                    else
                    {
                        negativeAttitudeChange.Play();
                    }
                }

                yield return overlay.AnimateAttitude_CR(stateResult.OldAttitude, stateResult.NewAttitude, 1);
            }

            yield return new WaitForSeconds(2.0f);
            onComplete?.Invoke();
        }

        /// <summary>
        /// Waits for a left click that is not over UI. The first end-of-frame wait keeps a click
        /// from the current frame from counting. The final wait lets that frame finish before
        /// onInput runs.
        /// </summary>
        private IEnumerator WaitForInput_CR(Action onInput)
        {
            yield return new WaitForEndOfFrame();
            while (!Input.GetMouseButtonDown(0) || EventSystem.current.IsPointerOverGameObject())
            {
                yield return null;
            }

            yield return new WaitForEndOfFrame();
            onInput?.Invoke();
        }

        /// <summary>
        /// Shown once the round's interviews are used up. Round 0 gets its own body text. Closing
        /// the popup zooms onto the player and loads the Editorial scene group with the phase set
        /// to CreatePamphlet.
        /// </summary>
        private void ShowPamphletCreationPopup()
        {
            // Show popup with message about making a pamphlet
            Sprite sprite = pressPawn.GetComponentInChildren<SpriteRenderer>(true).sprite;
            string body = session.Round == 0 ?
                GameManager.Instance.Strings.Get("Tutorial/Pamphlet/Body1") :
                GameManager.Instance.Strings.Get("Tutorial/Pamphlet/Body2");

            MapPopup popupUI = UIDirectory.Instance.Get("MapPopup") as MapPopup;
            popupUI.SetContent(sprite,
                GameManager.Instance.Strings.Get("Tutorial/Pamphlet/Header"),
                body);

            Action<UIRoot> popupCloseHandler = null;
            popupCloseHandler = (ui) =>
            {
                popupUI.OnClose -= popupCloseHandler;
                hudUI.ToggleHelpRef(false);
                
                // Bind zoom target
                director.SetTimelineCameraTarget("EnterTransition", "Zoom", playerPawn.transform);

                director.PlayTimeline("EnterTransition", () =>
                {
                    // Restore temporarily hidden help buttons
                    hudUI.ToggleHelpRef(true);

                    session.Phase = GamePhase.CreatePamphlet;
                    GameManager.Instance.LoadSceneGroup("Editorial", false);
                });
            };

            popupUI.OnClose += popupCloseHandler;
            popupUI.Open();
        }

        /// <summary>
        /// Index of the current round's first slot in the mode's timeline dates: the sum of the
        /// conventions of all earlier rounds. For example, with rounds of 1 and 3 conventions,
        /// round 2 starts at 4; round 0 starts at 0.
        /// </summary>
        private int GetRoundTimelineIndex()
        {
            int roundTimelineIndex = 0;
            for (int i = 0; i < session.Round; i++)
            {
                roundTimelineIndex += session.GetConventionsForRound(i).Count;
            }

            return roundTimelineIndex;
        }

        private string GetTimelineDate()
        {
            int roundTimelineIndex = GetRoundTimelineIndex();
            return GetTimelineDate(roundTimelineIndex);
        }

        /// <summary>
        /// index must be below the length of the mode's TimelineDates array.
        /// </summary>
        private string GetTimelineDate(int index)
        {
            var mode = session.Customization.Mode.Value;
            return mode.TimelineDates[index];
        }

        /// <summary>
        /// Restores the map from the session. It sets the stance visuals and gives the opponent the
        /// opposite stance. It places the opponent, press and player, and restores each state's
        /// memento. It then spawns the characters placed in that state and shows conventions only
        /// for states in this round's list.
        /// </summary>
        private void LoadMapFromSession(Session session)
        {
            Database database = GameManager.Instance.Database;

            // Update pawns
            var stance = session.Customization.Stance.Value;
            pressPawn.GetComponent<StanceSprite>().SetStance(stance);
            playerPawn.GetComponent<StanceSprite>().SetStance(stance);

            if (stance != null)
            {
                // Configure faction pawns
                if (stance.Id == Constants.Stances.FEDERALIST)
                {
                    // The opponent stance is only set when the player's stance is one of the two
                    // known ones.
                    opponentPawn.SetStance(database.Get<Stance>(Constants.Stances.ANTIFEDERALIST));
                }
                else if (stance.Id == Constants.Stances.ANTIFEDERALIST)
                {
                    opponentPawn.SetStance(database.Get<Stance>(Constants.Stances.FEDERALIST));
                }
            }

            // Going to opponents map location so we don't have errors transitioning
            State opponentState = map.GetState(session.Map.OpponentLocation.Value);
            opponentPawn.transform.position = opponentState.OpponentLocation.transform.position;
            pressPawn.transform.position = session.Map.PressLocation.Value;

            // After an interview (NewTurn) the player's saved position is not restored, and the
            // pawn keeps its scene position.
            if(session.Phase != GamePhase.NewTurn)
            {
                playerPawn.transform.position = session.Map.PlayerLocation.Value;
            }

            var mems = session.Characters.Where(x => x.IsOnMap).ToList();
            var convs = session.GetConventionsForRound(session.Round);

            // For each state on the map, update local states from session state
            foreach (var state in map.States)
            {
                // Each state takes the memento whose data id matches its own.
                var mem = session.States.Where(x => x.Data.Value.Id == state.Data.Id).FirstOrDefault();
                state.RestoreMemento(mem);

                var interview = mems.Where(x => x.IsOnMap)
                    .Where(x => x.Location.Value.Id == state.Data.Id)
                    .FirstOrDefault();

                // Disable interview
                state.DisableNPCs();

                if (interview != null)
                {
                    // Create interview
                    var pawn = SpawnCharacter(interview);
                    pawn.gameObject.SetActive(true);
                    // An NPC spawned this way can only be interviewed if its character has not
                    // been interviewed yet (RoundInterviewed is -1).
                    pawn.Interviewable = interview.RoundInterviewed == -1;
                }

                // Enable convention or not
                var convention = state.GetComponentInChildren<ConventionPawn>(true);
                convention.gameObject.SetActive(convs.Contains(state.Data));
            }
        }

        /// <summary>
        /// Redraws the timeline bar with every convention and this round's list, updates the
        /// decided-state counts on the map UI, and colours each state by its final stance. An
        /// undecided state is marked Neutral whether or not it holds a convention this round.
        /// </summary>
        private void UpdateTimeline()
        {
            Database database = GameManager.Instance.Database;

            var conventionRound = session.GetConventionsForRound(session.Round);
            timelineUI.SetupTimeline(session.Conventions.Select(x => x.Value).ToList(), conventionRound);

            mapUI.SetStanceCounts(
                map.States.Where(x => x.FinalStance != null)
                .Where(x => x.FinalStance.Id == Constants.Stances.FEDERALIST).Count(),
                map.States.Where(x => x.FinalStance != null)
                .Where(x => x.FinalStance.Id == Constants.Stances.ANTIFEDERALIST).Count());

            foreach (State state in map.States)
            {
                Timeline.StateType type = Timeline.StateType.Neutral;

                if (state.FinalStance == null)
                {
                    if (conventionRound.Contains(state.Data))
                    {
                        type = Timeline.StateType.Neutral;
                    }
                    else
                    {
                        type = Timeline.StateType.Neutral;
                    }
                }
                else if (state.FinalStance.Id == Constants.Stances.FEDERALIST)
                {
                    type = Timeline.StateType.Federalist;
                }
                else if (state.FinalStance.Id == Constants.Stances.ANTIFEDERALIST)
                {
                    type = Timeline.StateType.AntiFederalist;
                }

                timelineUI.SetStateType(state.Data, type);
            }
        }

        /// <summary>
        /// Fills the map legend. The player's sprite takes their stance's slot, and the opponent's
        /// sprite fills the other slot from round 1 on. With no stance, both slots are cleared.
        /// </summary>
        private void UpdateLegend()
        {
            // Update pawns
            var stance = session.Customization.Stance.Value;
            if (stance == null)
            {
                mapUI.SetFederalistPawn(null);
                mapUI.SetAntifederalistPawn(null);

                return;
            }

            // Histo-mon
            var settings = GameManager.Instance.Settings;
            string playerPawnPath = settings.PlayerPawns[session.Customization.PlayerPawnIndex];
            Sprite playerSprite = pawnBroker.GetSprite(playerPawnPath);

            if (stance.Id == Constants.Stances.FEDERALIST)
            {
                mapUI.SetFederalistPawn(playerSprite);

                if (session.Round > 0)
                {
                    mapUI.SetAntifederalistPawn(
                        opponentPawn.GetComponentInChildren<SpriteRenderer>(true).sprite);
                }
                else
                {
                    mapUI.SetAntifederalistPawn(null);
                }
            }
            else
            {
                mapUI.SetAntifederalistPawn(playerSprite);

                if (session.Round > 0)
                {
                    mapUI.SetFederalistPawn(
                        opponentPawn.GetComponentInChildren<SpriteRenderer>(true).sprite);
                }
                else
                {
                    mapUI.SetFederalistPawn(null);
                }
            }
        }

        /// <summary>
        /// Pushes each state's attitude and reveal flag to its overlay and adds the final stance
        /// for states whose convention has decided.
        /// </summary>
        private void UpdateMapOverlay()
        {
            foreach (State state in map.States)
            {
                var stateOverlay = overlayUI.GetOverlay(state.Data);
                stateOverlay.SetAttitude(state.Attitude);

                if (state.FinalStance == null)
                {
                    stateOverlay.SetReveal(state.IsAttitudeRevealed);
                }
                else
                {
                    stateOverlay.SetReveal(state.IsAttitudeRevealed);
                    stateOverlay.ShowFinalStance(state.FinalStance);
                }
            }
        }

        /// <summary>
        /// Closes a round. Stars accumulate, the phase becomes NewRound, and interviews reset to
        /// zero. After the last round the whole map plays the FinalVote timeline, whose outcome
        /// popup leads to the outro; otherwise the next opponent turn starts, which routes on into
        /// round setup.
        /// </summary>
        private void FinalizeRound(RoundResult result)
        {
            session.StarsEarned += result.Persuasiveness;
            session.StarsMax += result.MaxPersuasiveness;

            session.Phase = GamePhase.NewRound;
            session.InterviewsCompleted = 0;
            mapUI.SetInterviewedCharacters(new Character[] { });

            if (result.RoundIndex == session.Customization.Mode.Value.Rounds.Length - 1)
            {
                map.ToggleNpcs(false);

                // Disable map buttons
                mapUI.ToggleMapButtons(false);

                // Disable help buttons
                hudUI.ToggleHelpRef(false);

                // Disable pawns
                pressPawn.gameObject.SetActive(false);
                playerPawn.gameObject.SetActive(false);

                // Show final results on map
                opponentPawn.gameObject.SetActive(false);
                foreach (var state in map.States)
                {
                    var conv = state.GetComponentInChildren<ConventionPawn>(true);
                    conv.gameObject.SetActive(true);

                    var popup = conv.GetComponentInChildren<StatePopup>(true);
                    popup.SetMode(StatePopup.ModeType.Result);
                }

                overlayUI.HideAll();
                timelineUI.Close();

                director.PlayTimeline("FinalVote", () =>
                {
                    // The final outcome is federalist when ratifications in this result reach the
                    // threshold, and anti-federalist otherwise.
                    int finalFederalist = result.States.Select(x => x.ConventionResult)
                        .Where(x => x != null).Where(x => x.Id == Constants.Stances.FEDERALIST).Count();
                    int threshold = GameManager.Instance.Settings.RatificationThreshold;

                    Stance outcomeStance = finalFederalist >= threshold ?
                        GameManager.Instance.Database.Get<Stance>(Constants.Stances.FEDERALIST) :
                        GameManager.Instance.Database.Get<Stance>(Constants.Stances.ANTIFEDERALIST);

                    FinalOutcomePopup tallyPopup = UIDirectory.Instance.Get("FinalOutcomePopup") as FinalOutcomePopup;
                    tallyPopup.SetContent(session.Customization.Stance.Value, outcomeStance);
                    tallyPopup.OnClose += (UIRoot ui) =>
                    {
                        director.StopTimeline();
                        director.SetZoom(1);
                        GotoPhase(MapPhase.Outro);
                    };
                    tallyPopup.Open();
                });
            }
            else
            {
                GotoPhase(MapPhase.OpponentTurn);
            }
        }

        /// <summary>
        /// Picks the characters for a round and gives each a state. One character is drawn per
        /// interview pool, initial pools first. Characters with the fewest possible states are
        /// placed first so they get a free state. The first InitialInterviews.Length characters of
        /// that sorted list go on the map, and the rest become pending for ChooseInterviewee.
        /// </summary>
        public void ChooseInterviewsForRound(int roundIndex)
        {
            var mode = session.Customization.Mode.Value;
            var round = mode.Rounds[roundIndex];

            // Reset interview statuses
            foreach (CharacterMemento memento in session.Characters)
            {
                memento.IsOnMap = false;
                memento.IsPending = false;
            }

            // Gather interview pools
            var interviewPools = new List<InterviewPool>(round.InitialInterviews);
            if (round.AdditionalInterviews != null)
            {
                interviewPools.AddRange(round.AdditionalInterviews);
            }

            // Grab pending characters
            var pending = session.Characters.Where(x => x.RoundInterviewed == -1)
                .Select(x => x.Context.Value).ToList();

            // Gather list of characters
            var characters = new List<InterviewContext>();
            foreach (var pool in interviewPools)
            {
                // Gather pending + not potentially selected interviews
                var choices = pool.Interviews.Intersect(pending).Except(characters).ToList();

                if (choices.Count() == 0)
                {
                    // No pending characters for that group, so add in a random character from the pool
                    choices = pending.Except(characters).ToList();
                }

                InterviewContext context = choices.OrderBy(x => UnityEngine.Random.value).FirstOrDefault();
                characters.Add(context);
            }

            // Sorting by the number of allowed states places constrained characters first. For
            // example, a character allowed in one state claims it before a character allowed in
            // five could take it.
            characters = characters.OrderBy(x => x.Character.States.Count()).ToList();

            var occupied = new List<Ratify.Data.State>();
            foreach (var context in characters)
            {
                // Grab the first available state
                var free = context.Character.States.Except(occupied).OrderBy(x => UnityEngine.Random.value);
                if (free.Count() == 0)
                {
                    string characterNames = string.Join(",", characters.Select(x => x.Character.DisplayName).ToArray());
                    throw new Exception(string.Format("Unable to find free location for {0} when paired with {1}",
                        context.Character.DisplayName, characterNames));
                }

                // Pair character with state
                var characterMem = session.Characters.Where(x => x.Context.Value == context).FirstOrDefault();
                characterMem.Location.Value = free.FirstOrDefault();
                occupied.Add(characterMem.Location.Value);
            }

            // For each initial interview
            foreach (var character in characters.Take(round.InitialInterviews.Length))
            {
                var memento = session.Characters.Where(x => x.Context.Value == character).FirstOrDefault();
                memento.IsOnMap = true;
            }

            // For each additional interview
            foreach (var character in characters.Skip(round.InitialInterviews.Length))
            {
                var memento = session.Characters.Where(x => x.Context.Value == character).FirstOrDefault();
                memento.IsPending = true;
            }
        }

        /// <summary>
        /// Turns player input on or off together: mouse panning, zoom, the grabbing hand, and the
        /// interview pointers.
        /// </summary>
        private void ToggleInteraction(bool enabled)
        {
            director.MousePanEnabled = enabled;
            director.ZoomEnabled = enabled;
            hand.enabled = enabled;

            if (enabled)
            {
                pointerUI.Open();
            }
            else
            {
                pointerUI.Close();
            }
        }

        /// <summary>
        /// Called after the player pawn is dropped or walks to an NPC. It proceeds only when a
        /// nearby NPC exists, can be interviewed, and the player is inside a valid drop trigger.
        /// The friend starts the interview at once; any other character first asks for
        /// confirmation.
        /// </summary>
        public void TryInterviewNearby()
        {
            if (playerPawn.NearbyNPC == null)
            {
                return;
            }

            NPCPawn pawn = playerPawn.NearbyNPC;

            // Is this NPC open for an interview?
            if (!pawn.Interviewable)
            {
                return;
            }

            // Is the player close enough to the NPC for an interview?
            if (!playerPawn.GetComponent<RestrictDrop>().InsideTriggerWithValidTag())
            {
                return;
            }

            // Temporarily suspend interaction hover
            ToggleAllVisibleNPCRanges(false);
            playerPawn.ToggleRing(false);

            // Is the friend character?
            if (pawn.Context.Character.Id == Constants.Characters.FRIEND)
            {
                hudUI.ToggleHelpRef(false);
                ToggleInteraction(false);
                // The interview context is stored before the scene load, because the interview
                // scene and AttitudeReveal read it from the session.
                session.InterviewContext.Value = pawn.Context;

                headerUI.Close();
                mapUI.Close();

                director.SetTimelineCameraTarget("EnterTransition", "Zoom", pawn.transform);
                director.PlayTimeline("EnterTransition", () =>
                {
                    // Restore temporarily hidden help buttons
                    hudUI.ToggleHelpRef(true);

                    // Load scene
                    session.Phase = GamePhase.Interview;
                    GameManager.Instance.LoadSceneGroup("Interview", false);
                });
            }
            else
            {
                // Show popup
                InterviewPopup popup = UIDirectory.Instance.Get("InterviewPopup") as InterviewPopup;

                Action cancelHandler = null;
                Action confirmHandler = null;

                // Both popup handlers unsubscribe each other on the first answer, so a popup
                // reused later does not fire old handlers.
                cancelHandler = () =>
                {
                    popup.OnCancel -= cancelHandler;
                    popup.OnConfirm -= confirmHandler;

                    Action onClosedHandler = null;
                    // If the pointers don't have enough time to go back towards the player the animation looks really weird.
                    // Make sure that only happens when the popup is finished
                    onClosedHandler = () =>
                    {
                        ToggleInteraction(true);
                        playerPawn.ToggleRing(true);
                        popup.OnClosedCompletely -= onClosedHandler;
                    };
                    popup.OnClosedCompletely += onClosedHandler;
                };

                confirmHandler = () =>
                {
                    popup.OnCancel -= cancelHandler;
                    popup.OnConfirm -= confirmHandler;
                    session.InterviewContext.Value = pawn.Context;

                    headerUI.Close();
                    mapUI.Close();
                    hudUI.ToggleHelpRef(false);

                    director.SetTimelineCameraTarget("EnterTransition", "Zoom", pawn.transform);
                    director.PlayTimeline("EnterTransition", () =>
                    {
                        // Restore temporarily hidden help buttons
                        hudUI.ToggleHelpRef(true);

                        // Load scene
                        session.Phase = GamePhase.Interview;
                        GameManager.Instance.LoadSceneGroup("Interview", false);
                    });
                };

                popup.OnCancel += cancelHandler;
                popup.OnConfirm += confirmHandler;

                var context = pawn.Context;

                var mode = session.Customization.Mode.Value;
                var round = mode.Rounds[session.Round];

                Database db = GameManager.Instance.Database;
                Settings settings = GameManager.Instance.Settings;

                // The last argument is the number of interviews left this round; for example, a
                // MaxInterviews of 3 with 1 completed shows 2.
                popup.SetContent(
                    context.Character.DisplayName,
                    context.Character.Occupation,
                    pawn.GetComponentInParent<State>().Data.GetLocationName(context.Character.LocationType, true),
                    pawnBroker.GetSprite(context.Character.MapPawn),
                    round.MaxInterviews - session.InterviewsCompleted);
                popup.Open();
                
                ToggleInteraction(false);
            }
        }

        /// <summary>
        /// Bound to the choose-state button during the Press phase. It unsubscribes itself, closes
        /// the press UI, and records the states under the press's influence as the pamphlet's
        /// affected states. It then resets the press visuals and starts Distribution, which reads
        /// those states through RoundResult.
        /// </summary>
        public void ConfirmPressLocation()
        {
            mapUI.OnPressStateChosen -= ConfirmPressLocation;
            overlayUI.Close();
            timelineUI.Close();
            headerUI.Close();
            mapUI.ToggleMapButtons(false);
            mapUI.ShowPressLocationOverlay(false);
            ToggleInteraction(false);

            // Save affected states
            session.Pamplet.AffectedStates = pressPawn.Influence.Select(x => new DatabaseRef<Ratify.Data.State>(x.Data)).ToList();

            playerPawn.GetComponentInChildren<SpriteRenderer>().color = Color.white;

            pressPawn.ToggleRadius(false);
            pressPawn.ToggleStateFill(false);
            map.ToggleConventionAnim(false);
            UpdateMapOverlay();
            GotoPhase(MapPhase.Distribution);
        }
    }
}
