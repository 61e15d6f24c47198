/*
 * Builds the map scene and its UI scene entirely in code. BuildMap places one state object per
 * database state at its spot from mapLayout, then links neighbours in a second pass. It then
 * creates the player, press, opponent and friend pawns, a camera rig, one PlayableDirector per
 * mapTimelines entry (parsed by BuildTimeline), the hand and the MapController that receives all
 * of them. BuildMapUI builds the canvas screens the game opens by name. Both read the state list
 * from GameManager.Instance.Database, so the game manager must exist before either runs. Piece,
 * Npc, Pawn, Popup and Pie are shared helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cinemachine;
using FenbeTra;
using Pelnono.TimelineLabel;
using Ratify.Data;
using Ratify.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Ratify.Player
{
	public static partial class Scenes
	{
		// Each state on the map plane (x east, y north, 4 units apart; a new game's player spot, the origin, is in Pennsylvania), then its neighbours
		private static readonly string[] mapLayout =
		{
			"NH 12 6 MA", "MA 8 6 NH RI CT NY", "RI 12 2 MA CT", "CT 8 2 MA RI NY", "NY 4 4 CT MA NJ PA", "NJ 4 0 NY PA DE",
			"PA 0 0 NY NJ DE MD VA", "DE 4 -4 PA NJ MD", "MD 0 -4 PA DE VA", "VA -4 -6 MD PA NC", "NC -4 -10 VA SC GA",
			"SC -4 -14 NC GA", "GA -8 -16 SC NC",
		};

		// MapDirector's timelines: name, length, then parts. a: activation track (clip from @start to the end), n: animation track,
		// c: camera, l: label clip @start+length, u: UIRemote clip opening a screen @start to the end; hold: stays at its end;
		// # is 1..N for a part ending in *N.
		private static readonly string[] mapTimelines =
		{
			"FriendIntro 2 a:Friend a:Player",
			"IntroTimeline 1 hold u:TimelineTutorialPopup@0.5",
			"IntroConventions 2 hold a:Convention1 n:Convention1Anim n:Popup1 n:PopupUnknown1 c:ConventionFocus1 u:MapPopup@1",
			"IntroInterviews 2 hold a:Interview#*2 n:Interview#Anim*2 c:NPCFocus#*2 u:MapPopup@1",
			"NewInterview 2 a:Interviewee n:IntervieweeAnim c:NewInterviewee",
			// the helper opens as the intro ends: closed sooner, it would cut off the intro's end (the opponent joins the legend)
			"OpponentIntro 2 hold a:Opponent u:MapHelper@2",
			"OpponentMove 5 l:Focus@0+1 l:Move@1+1 l:Distribute@2+0.5 l:Reveal@2.5+1 l:Change@3.5+1 l:Close@4.5+0.5",
			"Press 1 a:Press",
			"RoundSetup 3 a:Convention#*3 n:Convention#Anim*3 n:Popup#*3 n:PopupUnknown#*3 a:Interview#*3 n:Interview#Anim*3 c:ConventionFocus#*3 c:NPCFocus#*3 l:Conventions@0.5+0.1 l:Interviews@1.5+0.1",
			"Distribution 1 hold u:PublicResponse@0.2 u:Footer@0.9",
			"AttitudeChange 1",
			"Conventions1 2 hold n:Popup1 a:Fireworks1@1 c:ConventionFocus1 l:DateChange@0.2+0.1 l:Convention@0.5+0.1 l:ConventionComplete@1.5+0.1 u:Footer@1.8",
			"Conventions3 4 hold n:Popup#*3 a:Fireworks#@1*3 c:ConventionFocus#*3 l:DateChange@0.2+0.1 l:Convention@0.5+0.1 l:DateChange@1.2+0.1 l:Convention@1.5+0.1 l:DateChange@2.2+0.1 l:Convention@2.5+0.1 l:ConventionComplete@3.5+0.1 u:Footer@3.8",
			"AttitudeReveal 1.5",
			"EnterTransition 1 c:Zoom",
			"FinalVote 2",
		};

		private static void BuildMap()
		{
			var mapRoot = Kit.Obj("Map");
			var map = mapRoot.AddComponent<Ratify.Map>();
			var states = new Dictionary<string, State>();
			// Each state the database holds gets a layout line. The dictionary keys on
			// abbreviation, so a repeated abbreviation keeps the last state built.
			foreach (var data in GameManager.Instance.Database.Get<Data.State>())
			{
				// The trailing space in the prefix keeps "NC" from matching a line that starts
				// with another code beginning "NC". First throws if a database state has no line.
				// For "PA 0 0 NY …", spot[1] and spot[2] are "0" and "0", which puts Pennsylvania
				// at the origin.
				var spot = mapLayout.First(x => x.StartsWith(data.Abbreviation + " ")).Split(' ');
				states[data.Abbreviation] = BuildState(mapRoot.transform, data, new Vector3(F(spot[1]), F(spot[2]), 0));
			}
			// Neighbours are linked in a separate pass because a line may name a state that comes
			// later in the layout and is not built yet.
			foreach (var line in mapLayout.Select(x => x.Split(' ')))
			{
				// Words from the fourth onward are neighbour codes. For example, "DE 4 -4 PA NJ
				// MD" links Delaware to three states. A code with no database state throws
				// KeyNotFoundException.
				Kit.Set(states[line[0]], "connectedStates", line.Skip(3).Select(x => states[x]).ToArray());
			}

			// The friend stands on Pennsylvania's City spot (the intro's interview is saved there)
			var friend = Npc(states["PA"].transform, "Friend", states["PA"].GetNPC(LocationType.City).transform.localPosition);

			// The player's pawn: grabbed on its body, its "Triggerer" finds states and interview ranges
			var player = Piece("Player", mapRoot.transform, Vector3.zero);
			// it stands in front of the characters, so that a touch on it, resting on one, finds the pawn
			player.GetComponent<BoxCollider>().center = new Vector3(0, 0, -0.5f);
			// The small trigger sphere is what touches state boxes and interview ranges. The
			// pawn's own box collider stays solid.
			var triggerer = Kit.Obj("Triggerer", player);
			Sphere(triggerer, 0.3f);
			var playerTrigger = triggerer.AddComponent<TriggerListener>();
			var restrict = player.AddComponent<RestrictDrop>();
			Kit.Set(restrict, "triggerListener", playerTrigger);
			// This matches the tag Npc gives each character's InterviewRange, so the pawn may only
			// be dropped where it overlaps such a range.
			Kit.Set(restrict, "validTags", new[] { "InterviewRange" });
			var playerPawn = player.AddComponent<PlayerPawn>();
			Kit.Set(playerPawn, "trigger", playerTrigger);
			Kit.Set(playerPawn, "physicsCollider", player.GetComponent<Collider>());
			Kit.Set(playerPawn, "stateLocation", triggerer.AddComponent<StateLocation>());
			Kit.Set(playerPawn, "statePopup", Popup(player.transform));
			Kit.Fill(playerPawn);
			// The stance sprites go on the renderer that PlayerPawn already holds in its
			// mainRenderer field, so the player's pawn gets no separate Sprite child like the
			// press and opponent.
			Pawn(player, Kit.Get<SpriteRenderer>(playerPawn, "mainRenderer"));
			Kit.Fill(player.AddComponent<GrabbableSounds>());

			// The press: where it stands and the states in its range
			var press = Piece("Press", mapRoot.transform, Vector3.zero);
			var pressPawn = press.AddComponent<PressPawn>();
			// A radius of 0.05 makes a near point probe. The 4.5 influence sphere exceeds the
			// 4-unit state spacing, so it reaches beyond the press's own state.
			Kit.Set(pressPawn, "stateLocation", Locator(press, 0.05f));
			Kit.Set(pressPawn, "stateInfluence", Locator(press, 4.5f));
			Kit.Fill(pressPawn);
			press.AddComponent<Grabbable>();
			Pawn(press, Kit.Obj("Sprite", press).AddComponent<SpriteRenderer>());

			var opponent = Piece("Opponent", mapRoot.transform, Vector3.zero);
			// A kinematic Rigidbody lets the opponent's trigger children report contacts while
			// physics leaves its position to the code.
			opponent.AddComponent<Rigidbody>().isKinematic = true;
			var opponentPawn = opponent.AddComponent<OpponentPawn>();
			Kit.Set(opponentPawn, "stateLocation", Locator(opponent, 0.05f));
			Kit.Set(opponentPawn, "physicsCollider", opponent.GetComponent<Collider>());
			Kit.Set(opponentPawn, "statePopup", Popup(opponent.transform));
			Kit.Fill(opponentPawn);
			Pawn(opponent, Kit.Obj("Sprite", opponent).AddComponent<SpriteRenderer>());

			// The camera rides on the freelook target, so that panning moves the view
			var directorObject = Kit.Obj("MapDirector");
			var director = directorObject.AddComponent<MapDirector>();
			var labels = directorObject.AddComponent<TimelineLabelObserver>();
			// The freelook target is a Rigidbody with drag 5, so a push on it slows to a stop
			// instead of gliding forever.
			var target = Kit.Obj("FreelookTarget", directorObject).AddComponent<Rigidbody>();
			Kit.Set(target, "m_Drag", 5f);
			var camera = Kit.Obj("Camera", target).AddComponent<Camera>();
			// As a child of the target, the camera sits 40 units back along z and moves with the
			// target across the map plane.
			camera.transform.localPosition = new Vector3(0, 0, -40);
			camera.gameObject.AddComponent<CinemachineBrain>();
			var freelook = Kit.Obj("FreelookCamera", directorObject).AddComponent<CinemachineMixingCamera>();
			Kit.Set(freelook.gameObject.AddComponent<FreelookCamera>(), "moveTarget", target);
			var edge = freelook.gameObject.AddComponent<EdgePanner>();
			Kit.Set(edge, "moveTarget", target);
			// the map's plane as the panner counts it: the left edge moves it "up", so up is west and each edge pans toward itself
			Kit.Set(edge, "planeUp", Vector3.left);
			// The edge panner is built switched off, so edge panning does nothing until something
			// enables it.
			edge.enabled = false;
			Kit.Set(director, "freelookTarget", target.transform);
			Kit.Set(director, "touchZoomSensitivity", 0.001f);
			Kit.Set(director, "freelookCamera", freelook);
			Kit.Fill(director);
			// Only timeline tracks named exactly Friend, Player, Opponent or Press get bound to
			// scene objects. Other names, such as Convention1, are left unbound.
			var bindings = new Dictionary<string, UnityEngine.Object> { { "Friend", friend.gameObject }, { "Player", player }, { "Opponent", opponent }, { "Press", press } };
			foreach (var spec in mapTimelines)
			{
				BuildTimeline(directorObject.transform, spec, labels, bindings);
			}

			var hand = Kit.Obj("Hand").AddComponent<Hand>();
			// The hand is kinematic so physics never moves it, and planeDir forward matches the
			// map lying in the x/y plane.
			hand.GetComponent<Rigidbody>().isKinematic = true;
			Kit.Set(hand, "targetCamera", camera);
			Kit.Set(hand, "planeDir", Vector3.forward);

			var controller = Kit.Obj("MapController").AddComponent<MapController>();
			Kit.Set(controller, "map", map);
			Kit.Set(controller, "playerPawn", playerPawn);
			Kit.Set(controller, "pressPawn", pressPawn);
			Kit.Set(controller, "friendPawn", friend);
			Kit.Set(controller, "opponentPawn", opponentPawn);
			Kit.Set(controller, "hand", hand);
			Kit.Set(controller, "mainCamera", camera);
			Kit.Set(controller, "director", director);
			Kit.Set(controller, "timelineLabels", labels);
			Kit.Fill(controller);
			// Each of the controller's two snapshot switchers gets its own new AudioMixerSnapshot.
			foreach (var field in new[] { "normalSnapshot", "resultsSnapshot" })
			{
				Kit.Set(Kit.Get<AudioMixerSnapshotSwitcher>(controller, field), "snapshot", new AudioMixerSnapshot());
			}
		}

		private static State BuildState(Transform parent, Data.State data, Vector3 position)
		{
			var go = Kit.Obj(data.name, parent);
			go.transform.localPosition = position;
			go.tag = "StateCalloutTrigger";
			var area = go.AddComponent<BoxCollider>();
			// The trigger box is 3.6 wide on a 4-unit grid. In this layout, states that share an x
			// differ in y by at least 4, so no two boxes overlap and a point finds at most one
			// state.
			area.size = new Vector3(3.6f, 3.6f, 1);
			area.isTrigger = true;
			var state = go.AddComponent<State>();
			Kit.Set(state, "data", data);
			Kit.Obj("PressLocation", go).transform.localPosition = new Vector3(0.9f, -0.6f, 0);
			var anchor = Kit.Obj("OpponentLocation", go);
			anchor.transform.localPosition = new Vector3(-1.2f, -1.2f, 0);
			Kit.Set(state, "opponentLocation", anchor.transform);
			// The spots are two characters above the centre at x ±1 and one below. Index i is also
			// the LocationType value, so npcs[i] matches (LocationType)i.
			var spots = new[] { new Vector3(-1, 0.8f, 0), new Vector3(1, 0.8f, 0), new Vector3(0, -1.3f, 0) };
			// Names join the abbreviation and the location type's name, one NPC for each of the
			// three values.
			Kit.Set(state, "npcs", Enumerable.Range(0, 3).Select(i => Npc(go.transform, data.Abbreviation + "-" + (LocationType)i, spots[i])).ToArray());

			// The convention pawn sits 1.5 above the state's centre, between the two upper
			// characters.
			var convention = Piece(data.Abbreviation + "-Convention", go.transform, new Vector3(0, 1.5f, 0));
			convention.AddComponent<Clickable>();
			Kit.Obj("Sprite", convention).AddComponent<SpriteRenderer>();
			var pawn = convention.AddComponent<ConventionPawn>();
			var popup = Popup(convention.transform);
			Kit.Set(pawn, "popup", popup);
			Kit.Fill(pawn);
			// the popup's content shows from its "On" animation to its "Off" one, which it starts in whenever the pawn shows
			var content = popup.transform.Find("PopupCanvasGroup").gameObject;
			UnityEngine.StandIn.AnimatorStates.Add(popup.GetComponent<Animator>(), "On", Reveal.Of(content, true));
			UnityEngine.StandIn.AnimatorStates.Add(popup.GetComponent<Animator>(), "Off", Reveal.Of(content, false));
			UnityEngine.StandIn.AnimatorStates.SetDefault(popup.GetComponent<Animator>(), "Off");
			return Kit.Fill(state);
		}

		/// <summary>A pickable world object: a collider on the "Grabbable" layer.</summary>
		private static GameObject Piece(string name, Transform parent, Vector3 local)
		{
			var go = Kit.Obj(name, parent);
			go.transform.localPosition = local;
			go.layer = LayerMask.NameToLayer("Grabbable");
			// Every piece gets the same 0.6 cube as its solid, grabbable body. The player's pawn
			// later moves this box's centre.
			go.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
			return go;
		}

		private static void Sphere(GameObject go, float radius)
		{
			var sphere = go.AddComponent<SphereCollider>();
			sphere.radius = radius;
			// The sphere is a trigger, so it reports overlaps but never pushes anything.
			sphere.isTrigger = true;
		}

		private static StateLocation Locator(GameObject pawn, float radius)
		{
			// The name follows the radius: the 4.5 press influence becomes "Influence", and the
			// 0.05 probes become "Location".
			var go = Kit.Obj(radius > 1 ? "Influence" : "Location", pawn);
			Sphere(go, radius);
			return go.AddComponent<StateLocation>();
		}

		/// <summary>A map character: clicked on its body, its "InterviewRange" is where the player's pawn may interview it.</summary>
		private static NPCPawn Npc(Transform parent, string name, Vector3 local)
		{
			var go = Piece(name, parent, local);
			go.AddComponent<Clickable>();
			var range = Kit.Obj("InterviewRange", go);
			// This tag is the one the player's RestrictDrop accepts.
			range.tag = "InterviewRange";
			// With a radius of 0.8, the range reaches about as far as the 0.3 player probe can
			// touch from near the character.
			Sphere(range, 0.8f);
			var npc = go.AddComponent<NPCPawn>();
			Kit.Set(npc, "rangeTrigger", range.AddComponent<TriggerListener>());
			return Kit.Fill(npc);
		}

		/// <summary>The lift animation and the stance sprites of a player-side pawn.</summary>
		private static void Pawn(GameObject go, SpriteRenderer sprite)
		{
			var animator = go.AddComponent<Animator>();
			Kit.States(animator, "LiftHigh", "LiftLow", "Grounded", "On", "Off");
			// Pawns start grounded, with none of the lift states playing.
			UnityEngine.StandIn.AnimatorStates.SetDefault(animator, "Grounded");
			Kit.Set(go.AddComponent<PawnLift>(), "animator", animator);
			var stance = go.AddComponent<StanceSprite>();
			Kit.Set(stance, "renderers", new[] { sprite });
			// Resources.Load returns null when a sprite is missing, which leaves that stance
			// without a sprite.
			Kit.Set(stance, "neutralSprite", Resources.Load<Sprite>("Sprites/Pawns/Neutral"));
			Kit.Set(stance, "federalistSprite", Resources.Load<Sprite>("Sprites/Pawns/Federalist"));
			Kit.Set(stance, "antifederalistSprite", Resources.Load<Sprite>("Sprites/Pawns/AntiFederalist"));
		}

		/// <summary>A state popup: name and pie chart, with PopupCanvasGroup/StatePieChart/ResultsIconContainer.</summary>
		private static StatePopup Popup(Transform parent)
		{
			var popup = Kit.Obj("StatePopup", parent).AddComponent<StatePopup>();
			// The chart sits under PopupCanvasGroup, the child BuildState later looks up by name
			// to show and hide the popup's content.
			var chart = Pie(Kit.Obj("PopupCanvasGroup", popup).transform);
			Kit.States(Kit.Obj("ResultsIconContainer", chart).AddComponent<Animator>(), "On", "Off");
			// The popup's Animator gets only On and Off, the two states the convention popup's
			// reveal uses.
			Kit.States(popup.GetComponent<Animator>(), "On", "Off");
			Kit.Set(popup, "pieChart", chart);
			return Kit.Fill(popup);
		}

		// A state pie chart's slices in StatePieChart's order
		private static readonly string[] sliceNames = { "Federalist", "FederalistChange", "AntiFederalistChange", "AntiFederalist" };

		/// <summary>A state pie chart with its four slices, filled images without a sprite.</summary>
		private static StatePieChart Pie(Transform parent)
		{
			var chart = Kit.Obj("StatePieChart", parent).AddComponent<StatePieChart>();
			var pie = Kit.Obj("PieChart", chart).AddComponent<PieChart>();
			// PieSlice is a non-public nested type, so slices are built through reflection.
			// Array.CreateInstance makes a real PieSlice[] so the slices field receives an array
			// of its own type.
			var type = typeof(PieChart).GetNestedType("PieSlice", BindingFlags.NonPublic);
			var slices = Array.CreateInstance(type, 4);
			for (int i = 0; i < 4; i++)
			{
				// Passing true allows a non-public constructor. GetField(string) only finds a
				// public Image field, and if none exists it returns null and SetValue throws.
				var slice = Activator.CreateInstance(type, true);
				// Slice i gets the image named sliceNames[i], keeping StatePieChart's order.
				type.GetField("Image").SetValue(slice, Kit.Obj(sliceNames[i], pie).AddComponent<Image>());
				slices.SetValue(slice, i);
			}
			Kit.Set(pie, "slices", slices);
			Kit.Set(chart, "pieChart", pie);
			return Kit.Fill(chart);
		}

		private static void BuildTimeline(Transform parent, string spec, TimelineLabelObserver labels, Dictionary<string, UnityEngine.Object> bindings)
		{
			var words = spec.Split(' ');
			// The length must be a plain number. F parses it with the invariant culture, so "1.5"
			// reads as one and a half in any locale.
			float length = F(words[1]);
			var director = Kit.Obj(words[0], parent).AddComponent<PlayableDirector>();
			director.playOnAwake = false;
			var timeline = Kit.Timeline(length);
			director.playableAsset = timeline;
			TimelineLabelTrack labelTrack = null;
			// "*N" expands a part into N copies with # replaced by 1 to N. For example,
			// "a:Interview#*2" yields "a:Interview1" and "a:Interview2", and "a:Fireworks#@1*3"
			// yields "a:Fireworks1@1" through "a:Fireworks3@1". Parts without * pass through
			// unchanged.
			var parts = words.Skip(2).SelectMany(w => w.Contains('*') ? Enumerable.Range(1, int.Parse(w.Split('*')[1])).Select(i => w.Split('*')[0].Replace("#", i.ToString())) : new[] { w });
			foreach (var part in parts)
			{
				if (part == "hold")
				{
					// Without hold, the director keeps its default wrap mode.
					director.extrapolationMode = DirectorWrapMode.Hold;
					continue;
				}
				// Substring(2) drops the "x:" prefix. For example, "l:Move@1+1" gives name "Move"
				// and times ["1","1"], while a part with no @ starts at "0".
				var at = part.Substring(2).Split('@');
				string name = at[0];
				var times = at.Length > 1 ? at[1].Split('+') : new[] { "0" };
				TrackAsset track;
				TimelineClip clip;
				switch (part[0])
				{
					// A camera part makes only a virtual camera child. It skips the clip, timing
					// and binding code below.
					case 'c':
						Kit.Obj(name, director).AddComponent<CinemachineVirtualCamera>();
						continue;
					// An animation part gets an empty, unbound track with no clip, even if its
					// name is in bindings.
					case 'n':
						timeline.CreateTrack<AnimationTrack>(name);
						continue;
					case 'l':
						// All label parts of one timeline share a single "Labels" track, bound
						// once to the shared observer.
						if (labelTrack == null)
						{
							labelTrack = timeline.CreateTrack<TimelineLabelTrack>("Labels");
							director.SetGenericBinding(labelTrack, labels);
						}
						track = labelTrack;
						clip = track.CreateClip<TimelineLabel>();
						break;
					case 'u':
						track = timeline.CreateTrack<UIRemoteTrack>(name);
						var remote = Kit.Obj(name + "Remote", director).AddComponent<UIRemote>();
						Kit.Set(remote, "uiName", name);
						director.SetGenericBinding(track, remote);
						clip = track.CreateDefaultClip();
						break;
					// Every letter other than c, n, l and u, including a, becomes an activation
					// track.
					default:
						track = timeline.CreateTrack<ActivationTrack>(name);
						clip = track.CreateDefaultClip();
						break;
				}
				clip.displayName = name;
				clip.start = F(times[0]);
				// With no +length, the clip runs to the end. For example, "u:MapPopup@1" in a
				// length-2 timeline starts at 1 and lasts 1, and "a:Friend" spans 0 to 2.
				clip.duration = times.Length > 1 ? F(times[1]) : length - clip.start;
				UnityEngine.Object bound;
				// Label parts can match too, which would rebind the shared label track. None of
				// the current label names is a binding key.
				if (bindings.TryGetValue(name, out bound))
				{
					director.SetGenericBinding(track, bound);
				}
			}
		}

		private static float F(string text)
		{
			// This throws FormatException on text that is not a number.
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		private static void BuildMapUI()
		{
			var canvas = Kit.Obj("Canvas").AddComponent<RectTransform>();
			canvas.gameObject.AddComponent<Canvas>();

			// The press overlay's "on" animation shows its choose button
			var mapUI = Kit.Obj("Map", canvas, false).AddComponent<Ratify.UI.Map>();
			var overlay = Kit.Obj("PressOverlay", mapUI, false);
			var choose = Kit.Obj("chooseStateButton", overlay).AddComponent<Button>();
			// The overlay starts in Off, and its On state reveals the choose button.
			Kit.States(overlay.AddComponent<Animator>(), "Off");
			UnityEngine.StandIn.AnimatorStates.Add(overlay.GetComponent<Animator>(), "On", Reveal.Of(choose.gameObject, true));
			Kit.Set(mapUI, "chooseStateButton", choose);
			// There are three interview icons, Interviewed1 to Interviewed3.
			Kit.Set(mapUI, "interviewIcons", Enumerable.Range(1, 3).Select(i => Kit.Obj("Interviewed" + i, mapUI).AddComponent<Image>()).ToArray());
			Kit.Fill(mapUI);

			Kit.Screen<HUD>("HUD", canvas);
			// The overlay stays active (it finds its state overlays when the scene loads); closed, they hide
			var overlayUI = Kit.Make<MapOverlay>("MapOverlay", canvas);
			// StateOverlay children follow database order and are named by abbreviation, each with
			// its own label and pie chart.
			foreach (var data in GameManager.Instance.Database.Get<Data.State>())
			{
				var stateOverlay = Kit.Obj(data.Abbreviation, overlayUI).AddComponent<StateOverlay>();
				Kit.Set(stateOverlay, "state", data);
				Kit.Set(stateOverlay, "label", Kit.Obj("label", stateOverlay).AddComponent<TMPro.TextMeshProUGUI>());
				Kit.Set(stateOverlay, "statePieChart", Pie(stateOverlay.transform));
				Kit.Fill(stateOverlay);
			}

			// Active though closed, as the overlay: the game fills it before it first opens
			var timelineUI = Kit.Make<Ratify.UI.Timeline>("Timeline", canvas);
			// The pool template gets an Abbreviation text and three frames named for the stances.
			var item = Kit.Template(Kit.Get<Pool>(timelineUI, "statePool"));
			Kit.Obj("Abbreviation", item).AddComponent<TMPro.TextMeshProUGUI>();
			foreach (var frame in new[] { "AntiFrame", "FedFrame", "NeutralFrame" })
			{
				Kit.Obj(frame, item);
			}
			// Passing false keeps the group's local position when it moves under the pool.
			Kit.Get<Transform>(timelineUI, "conventionGroup").SetParent(Kit.Get<Pool>(timelineUI, "statePool").transform, false);

			Kit.Screen<TimelinePopup>("TimelineTutorialPopup", canvas);
			Kit.Screen<MapPopup>("MapPopup", canvas);
			Kit.Screen<MapPopup>("EarlyOutcome", canvas);
			Kit.Screen<MapBanner>("Header", canvas);
			Kit.Screen<MapBanner>("Footer", canvas);
			Kit.Screen<MapHelper>("MapHelper", canvas);
			var pointers = Kit.Screen<InterviewPointers>("InterviewPointers", canvas);
			Kit.Fill(Kit.Template(Kit.Get<Pool>(pointers, "pool")).AddComponent<Ratify.UI.Pointer>());
			Kit.Screen<InterviewPopup>("InterviewPopup", canvas);

			var results = Kit.Screen<RoundResults>("RoundResults", canvas);
			// One StateResults is made per database state, in database order.
			Kit.Set(results, "stateResults", GameManager.Instance.Database.Get<Data.State>().Select(x => Kit.Make<StateResults>("StateResults", results)).ToArray());
			foreach (var state in Kit.Get<StateResults[]>(results, "stateResults"))
			{
				// the bonus message shows only while StateResults shows its container (hidden until it appears with a bonus)
				var bonus = Kit.Get<GameObject>(state, "bonusContainer");
				bonus.SetActive(false);
				// Moved under the hidden container, the bonus message hides and shows with it.
				Kit.Get<TMPro.TextMeshProUGUI>(state, "bonusMessage").transform.SetParent(bonus.transform, false);
			}
			Kit.Set(results, "starSlots", Enumerable.Range(1, 3).Select(i => Kit.Obj("Star" + i, results).AddComponent<Image>()).ToArray());
			foreach (var slot in Kit.Get<Image[]>(results, "starSlots"))
			{
				slot.sprite = Resources.Load<Sprite>("Sprites/UI/EmptyStar");
				// Each slot shows the empty star, with the full star as a child image drawn over
				// it.
				Kit.Obj("Star", slot, false).AddComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/UI/FullStar");
			}
			// Both curves map 0 to 0 and 1 to 1 linearly, so animated values change at a steady
			// rate.
			Kit.Set(results, "starCurve", AnimationCurve.Linear(0, 0, 1, 1));
			Kit.Set(results, "numberCurve", AnimationCurve.Linear(0, 0, 1, 1));

			// The public response plays its own timeline as it opens; it may close once at "PublicReactionToOff"
			var response = Kit.Screen<PublicResponse>("PublicResponse", canvas);
			Kit.Set(response, "panels", Enumerable.Range(1, 3).Select(i => Kit.Obj("Response" + i, Kit.Get<GameObject>(response, "panelContainer")).AddComponent<TMPro.TextMeshProUGUI>()).ToArray());
			var responseDirector = response.GetComponent<PlayableDirector>();
			// The response timeline is 2.5 long. Its only clip is the label from 1.5 to 2.0, bound
			// to the response's own observer.
			responseDirector.playableAsset = Kit.Timeline(2.5f);
			var reaction = ((TimelineAsset)responseDirector.playableAsset).CreateTrack<TimelineLabelTrack>("Labels");
			responseDirector.SetGenericBinding(reaction, response.GetComponent<TimelineLabelObserver>());
			var toOff = reaction.CreateClip<TimelineLabel>();
			toOff.displayName = "PublicReactionToOff";
			toOff.start = 1.5;
			toOff.duration = 0.5;

			Kit.Screen<FinalOutcomePopup>("FinalOutcomePopup", canvas);
			BuildReferenceScreens(canvas);
		}

		/// <summary>The chat log, the help reference and the glossary its links open.</summary>
		private static void BuildReferenceScreens(Transform canvas)
		{
			var chatLog = Kit.Obj("ChatLog", canvas, false).AddComponent<ChatLog>();
			ChatTranscript(chatLog);
			Kit.Fill(chatLog);
			// The character pool's template carries a ChatLogEntry.
			var entry = Kit.ToggleTemplate(Kit.Get<Pool>(chatLog, "characterPool"));
			Kit.Fill(entry.AddComponent<ChatLogEntry>());

			var help = Kit.Screen<HelpReference>("HelpReference", canvas);
			IvLinked(Kit.Get<TMPro.TextMeshProUGUI>(help, "content"));
			// Each help entry template gets a title text and a thumbnail image.
			var helpEntry = Kit.ToggleTemplate(Kit.Get<Pool>(help, "entryPool"));
			Kit.Obj("Title", helpEntry).AddComponent<TMPro.TextMeshProUGUI>();
			Kit.Obj("Thumbnail", helpEntry).AddComponent<Image>();
			Kit.Screen<Glossary>("Glossary", canvas);
		}
	}
}
