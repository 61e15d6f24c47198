using System.Globalization;
using FenbeTra;
using Pelnono.TimelineLabel;
using Ratify.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Ratify.Player
{
	public static partial class Scenes
	{
		// The interview's plane lies in front of the camera where a screen pixel is 0.01 units: the UI canvas (a camera canvas,
		// scaled 0.01) lies on it, and so do the tray, the tokens and the hand, so a token dragged over a UI slot meets it.
		private static Vector3 IvPlane(float x, float y)
		{
			var camera = Camera.main;
			float depth = 0.01f * Screen.height / 2f / (float)System.Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
			return camera.transform.TransformPoint(new Vector3((x - Screen.width / 2f) * 0.01f, (y - Screen.height / 2f) * 0.01f, depth));
		}

		/// <summary>A camera canvas on the interview's plane (0.01 units a pixel), where the camera sees its texts.</summary>
		private static Canvas IvCanvas()
		{
			var canvas = Kit.Obj("Canvas").AddComponent<Canvas>();
			canvas.worldCamera = Camera.main;
			canvas.transform.position = IvPlane(Screen.width / 2f, Screen.height / 2f);
			canvas.transform.rotation = Camera.main.transform.rotation;
			canvas.transform.localScale = Vector3.one * 0.01f;
			return canvas;
		}

		private static void BuildInterview()
		{
			var camera = Camera.main;
			var controller = Kit.Obj("InterviewController").AddComponent<InterviewController>();
			Kit.Set(controller, "location", Resources.Load<Data.State>("Data/States/Pennsylvania"));

			// The token factory's pool copies a token built like the token prefab
			var factory = Kit.Obj("TokenFactory");
			var template = Kit.Obj("Token", factory, false);
			template.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
			var token = template.AddComponent<Token>();
			Kit.Set(token, "iconRenderers", new[] { Kit.Obj("Icon", template.transform).AddComponent<SpriteRenderer>() });
			Kit.Set(controller, "tokenFactory", Factory(factory, Kit.Fill(token)));

			// The tray along the bottom of the screen: tokens sit left to right from the sprite's left edge
			var tray = Kit.Obj("TokenTray").AddComponent<TokenTray>();
			tray.transform.position = IvPlane(Screen.width / 2f, 80f);
			tray.transform.rotation = camera.transform.rotation;
			var container = Kit.Obj("container", tray);
			var sprite = Kit.Obj("sprite", container.transform).AddComponent<SpriteRenderer>();
			sprite.transform.localScale = new Vector3(8f, 1f, 1f);
			var tokens = Kit.Obj("tokenContainer", container.transform);
			tokens.transform.localPosition = new Vector3(-4f, 0f, 0f);
			var slots = Kit.Obj("activeSlots", container.transform);
			slots.transform.localPosition = tokens.transform.localPosition;
			var slot = Kit.Obj("Slot", container.transform, false);
			var slotHit = Kit.Obj("SlotHit", slot.transform);
			slotHit.layer = LayerMask.NameToLayer("TokenSlot");
			slotHit.AddComponent<BoxCollider>().size = Vector3.one * 0.7f;
			var zone = Kit.Obj("Tray", container.transform);
			var box = zone.AddComponent<BoxCollider>();
			box.size = new Vector3(8f, 1.2f, 3f);
			box.isTrigger = true;
			Kit.Set(tray, "targetCamera", camera);
			Kit.Set(tray, "container", container);
			Kit.Set(tray, "sprite", sprite);
			Kit.Set(tray, "tokenContainer", tokens);
			Kit.Set(tray, "divider", Kit.Obj("divider", tokens.transform));
			Kit.Set(tray, "activeSlots", slots);
			Kit.Set(tray, "slotPool", IvPool("slotPool", container, slot));
			Kit.Set(tray, "tokenDropzone", zone.AddComponent<Dropzone>());
			Kit.Set(tray, "handTrigger", zone.AddComponent<HandTrigger>());
			Kit.Set(tray, "tokenSpacing", 0.8f);
			Kit.Set(controller, "tray", Kit.Fill(tray));

			// The hand follows the touch on the interview plane
			var hand = Kit.Obj("Hand").AddComponent<Hand>();
			hand.GetComponent<Rigidbody>().isKinematic = true;
			hand.gameObject.AddComponent<SphereCollider>().radius = 0.05f;
			Kit.Set(hand, "targetCamera", camera);
			Kit.Set(hand, "planeDir", camera.transform.forward);
			Kit.Set(hand, "planePos", IvPlane(Screen.width / 2f, Screen.height / 2f));
			Kit.Set(controller, "hand", hand);

			var mount = Kit.Obj("characterMount");
			Kit.Set(controller, "characterMount", mount.AddComponent<RectTransform>());
			Kit.Fill(controller);
		}

		private static void BuildInterviewUI()
		{
			var canvas = IvCanvas();

			// Three option containers, each with an action, a deposit and an award, and its own deposit timeline
			var ui = Kit.Screen<Interview>("Interview", canvas.transform);
			var containers = new GameObject[3];
			var sources = new AudioSource[3];
			for (int i = 0; i < containers.Length; i++)
			{
				string n = (i + 1).ToString();
				var option = containers[i] = Kit.Obj("Option" + n, ui);
				option.transform.localPosition = new Vector3(0f, -60f - 80f * i, 0f);
				option.AddComponent<CanvasGroup>();
				sources[i] = Kit.Obj("Audio" + n, ui).AddComponent<AudioSource>();
				var fade = Kit.Obj("FadeContainer", Kit.Obj("MoveContainer", option.transform).transform);

				var action = Kit.Obj("Choice" + n, fade.transform, false);
				Kit.Set(action.AddComponent<InterviewActionButton>(), "button", action.AddComponent<Button>());
				Kit.Fill(action.GetComponent<InterviewActionButton>());

				var deposit = Kit.Obj("Deposit" + n, fade.transform, false).AddComponent<InterviewTokenDeposit>();
				Kit.Set(deposit, "tokenSlot", IvSlot("Slot" + n, deposit.transform, 60f));
				Kit.Set(deposit, "tokenName", Kit.Obj("Deposit" + n, deposit).AddComponent<TextMeshProUGUI>());
				Kit.Fill(deposit);

				var award = Kit.Obj("Award" + n, fade.transform, false);
				Kit.Set(award.AddComponent<InterviewAcquisitionButton>(), "button", award.AddComponent<Button>());
				Kit.Fill(award.GetComponent<InterviewAcquisitionButton>());

				// The deposit turns into the unlocked action, then the token goes back to the tray
				var director = IvLabels(option.AddComponent<PlayableDirector>(), option.AddComponent<TimelineLabelObserver>(), 0.8f, "ReturnToken@0.2");
				var timeline = (TimelineAsset)director.playableAsset;
				IvActivation(director, timeline.CreateTrack<ActivationTrack>("Deposit"), deposit.gameObject, 0f, 0.3f);
				IvActivation(director, timeline.CreateTrack<ActivationTrack>("Action"), action, 0.3f, 1f);
			}
			Kit.Set(ui, "optionContainers", containers);
			Kit.Set(ui, "timelineAudioSources", sources);
			IvLinked(Kit.Get<TextMeshProUGUI>(ui, "response"));
			var observer = Kit.Get<TimelineLabelObserver>(ui, "labelObserver");
			const string options = "SwapOptions@0.3 Option2Mute@0.35 Option2@0.4 Option3Mute@0.45 Option3@0.5 OptionsOff@0.6+0.3";
			const string transition = "CharTalk@0.05 SwapResponse@0.1 " + options + " ResetPositions@0.92 ResetBindings@0.95";
			IvLabels(Kit.Get<PlayableDirector>(ui, "introTimeline"), observer, 1f, options);
			IvLabels(Kit.Get<PlayableDirector>(ui, "introTransitionTimeline"), observer, 1f, transition);
			var choices = (TimelineAsset)IvLabels(Kit.Get<PlayableDirector>(ui, "transitionTimeline"), observer, 1f, transition).playableAsset;
			foreach (var track in new[] { "SelectedChoiceActivation", "SelectedChoiceAnim", "Choice2Anim", "Choice3Anim" })
			{
				choices.CreateTrack<AnimationTrack>(track);
			}
			IvLabels(Kit.Get<PlayableDirector>(ui, "optionChangeTimeline"), observer, 0.8f, "SwapOptions@0.1 Option2Mute@0.15 Option2@0.2 Option3Mute@0.25 Option3@0.3 OptionsOff@0.4+0.3");

			// The award: the token shows in the slot, and is taken from there to the tray
			var awardUI = Kit.Obj("TokenAward", canvas, false).AddComponent<TokenAward>();
			var awardSlot = IvSlot("tokenSlot", awardUI.transform, 1f);
			awardSlot.transform.localPosition = new Vector3(0f, 120f, 0f);
			Kit.Set(awardUI, "tokenSlot", awardSlot);
			Kit.Fill(awardUI);
			var awardObserver = Kit.Get<TimelineLabelObserver>(awardUI, "labelObserver");
			IvLabels(Kit.Get<PlayableDirector>(awardUI, "onNewTimeline"), awardObserver, 1f, "TokenSparkle@0.3 TutorialWait@0.5");
			IvLabels(Kit.Get<PlayableDirector>(awardUI, "onUpgradeTimeline"), awardObserver, 1f, "Upgrade@0.2");
			IvLabels(Kit.Get<PlayableDirector>(awardUI, "onMaxUpgradeTimeline"), awardObserver, 1f, "Upgrade@0.2");
			Kit.Get<TutorialWidget>(awardUI, "tutorial").gameObject.SetActive(false);

			var inspector = Kit.Screen<TokenInspector>("TokenInspector", canvas.transform);
			var thumbs = new Image[3];
			for (int i = 0; i < thumbs.Length; i++)
			{
				thumbs[i] = Kit.Obj("Obtained" + (i + 1), inspector).AddComponent<Image>();
			}
			Kit.Set(inspector, "characterThumbs", thumbs);

			// The chat log, the help reference and the glossary, as on the map
			BuildReferenceScreens(canvas.transform);

			var hud = Kit.Screen<HUD>("HUD", canvas.transform);
			var chatButton = Kit.Obj("chatLogButton", hud).AddComponent<Button>();
			chatButton.onClick.AddListener(() => UIDirectory.Instance.Get("ChatLog").Open());
		}

		/// <summary>A pool whose template is `template`, made its first, inactive child.</summary>
		private static Pool IvPool(string name, GameObject parent, GameObject template)
		{
			var pool = Kit.Obj(name, parent.transform).AddComponent<Pool>();
			template.transform.SetParent(pool.transform, false);
			template.SetActive(false);
			Kit.Set(pool, "template", template);
			return pool;
		}

		/// <summary>A token slot whose trigger box (`size` across, in its own units) takes dropped tokens.</summary>
		private static TokenSlot IvSlot(string name, Transform parent, float size)
		{
			var slot = Kit.Obj(name, parent);
			var box = slot.AddComponent<BoxCollider>();
			// deep, so that it meets a token that the tray lifts toward the camera while it is held
			box.size = new Vector3(size, size, size * 5f);
			box.isTrigger = true;
			return slot.AddComponent<TokenSlot>();
		}

		/// <summary>A text whose glossary links open their term.</summary>
		private static TextMeshProUGUI IvLinked(TextMeshProUGUI text)
		{
			Kit.Set(text.gameObject.AddComponent<GlossaryLinker>(), "content", text);
			return text;
		}

		/// <summary>A chat log's transcript: both text pools on its layout, each line a linked text, so that the lines that
		/// ChatLog puts last one by one make one list in the order said.</summary>
		private static void ChatTranscript(ChatLog chat)
		{
			var layout = Kit.Obj("transcriptLayout", chat).AddComponent<VerticalLayoutGroup>();
			Kit.Set(chat, "transcriptLayout", layout);
			Kit.Set(chat, "npcTextPool", ChatPool(layout, "Them"));
			Kit.Set(chat, "playerTextPool", ChatPool(layout, "You"));
		}

		/// <summary>A pool on the transcript's layout whose lines are linked texts named after their speaker.</summary>
		private static Pool ChatPool(VerticalLayoutGroup layout, string speaker)
		{
			var pool = layout.gameObject.AddComponent<Pool>();
			Kit.Set(pool, "template", IvLinked(Kit.Obj(speaker, layout, false).AddComponent<TextMeshProUGUI>()).gameObject);
			return pool;
		}

		/// <summary>A director playing label clips "Name@start" (or "Name@start+length") to the observer.</summary>
		private static PlayableDirector IvLabels(PlayableDirector director, TimelineLabelObserver observer, float duration, string labels)
		{
			var timeline = Kit.Timeline(duration);
			var track = timeline.CreateTrack<TimelineLabelTrack>("Labels");
			foreach (var label in labels.Split(' '))
			{
				var parts = label.Split('@', '+');
				var clip = track.CreateClip<TimelineLabel>();
				clip.displayName = parts[0];
				clip.start = double.Parse(parts[1], CultureInfo.InvariantCulture);
				clip.duration = parts.Length > 2 ? double.Parse(parts[2], CultureInfo.InvariantCulture) : 0.05;
			}
			director.playOnAwake = false;
			director.playableAsset = timeline;
			director.SetGenericBinding(track, observer);
			return director;
		}

		private static void IvActivation(PlayableDirector director, ActivationTrack track, GameObject target, float start, float end)
		{
			var clip = track.CreateDefaultClip();
			clip.start = start;
			clip.duration = end - start;
			director.SetGenericBinding(track, target);
		}
	}
}
