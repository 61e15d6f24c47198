using System.Linq;
using FenbeTra;
using Ratify.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Ratify.Player
{
	/// <summary>Shows or hides an object as its animator state begins (what the state's clip did).</summary>
	public class Reveal : StateMachineBehaviour
	{
		public GameObject target;
		public bool active;

		public static Reveal Of(GameObject target, bool active)
		{
			var reveal = CreateInstance<Reveal>();
			reveal.target = target;
			reveal.active = active;
			return reveal;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			target.SetActive(active);
		}
	}

	public static partial class Scenes
	{
		// The desk: a plane 10 units in front of the camera, where the hand moves tokens
		private const float EdDesk = 10f;

		/// <summary>The editorial: the tokens (tray, hand) in the world, and on a camera canvas the pamphlet (its drop zone where a
		/// dragged token meets it), the stance and pen-name chooser, the token inspector and the publish popups.</summary>
		private static void BuildEditorial()
		{
			var desk = EdTokens(Kit.Obj("EditorialController").AddComponent<EditorialController>());
			var canvas = IvCanvas();

			// Stance buttons with their descriptions, then one toggle per pen name
			var creator = Kit.Screen<PamphletCreator>("PamphletCreator", canvas.transform);
			Kit.Obj("Text", Kit.ToggleTemplate(Kit.Get<Pool>(creator, "namePool"), "Name")).AddComponent<TextMeshProUGUI>();

			// The inspector's tutorial text: a string reference with glossary links
			var inspector = Kit.Screen<TokenInspector>("TokenInspector", canvas.transform);
			var linker = Kit.Obj("GlossaryLinker", Kit.Get<GameObject>(inspector, "tutorialContainer").transform);
			Kit.Set(linker.AddComponent<GlossaryLinker>(), "content", linker.AddComponent<StringReference>().GetComponent<TextMeshProUGUI>());
			Kit.Screen<Glossary>("Glossary", canvas.transform);

			// Publish, and the popups the animator's states show: "BadOn", "ConfirmOn", "Off" (both hidden)
			var editorial = Kit.Obj("Editorial", canvas, false).AddComponent<Editorial>();
			Kit.Set(editorial, "tokenInspector", inspector);
			var popup = Kit.Obj("Popup", editorial, false).AddComponent<Animator>();
			Kit.Set(editorial, "popupAnimator", popup);
			var bad = EdPopup(popup, "BadPamphletPopup", "dismissBadPampletButton", "Your pamphlet has no article for your side. Add one.", editorial);
			var confirm = EdPopup(popup, "ConfirmPopup", "confirmPublishButton", "Publish this pamphlet?", editorial);
			Kit.Set(editorial, "cancelPublishButton", Kit.Obj("cancelPublishButton", confirm.transform).AddComponent<Button>());
			AnimatorStates.Add(popup, "BadOn", Reveal.Of(bad, true));
			AnimatorStates.Add(popup, "ConfirmOn", Reveal.Of(confirm, true));
			Kit.States(popup, "Off");
			AnimatorStates.Add(popup, "Off", Reveal.Of(bad, false), Reveal.Of(confirm, false));
			Kit.Fill(editorial);

			// The pamphlet: sections go in the scroll content before the drop zone (its section, with the article count; hidden when
			// full) and the footer
			var pamphlet = Kit.Obj("Pamplet", canvas, false).AddComponent<Pamplet>();
			var scroll = Kit.Obj("scrollRect", pamphlet).AddComponent<ScrollRect>();
			scroll.content = Kit.Obj("Content", scroll).AddComponent<RectTransform>();
			var section = Kit.Obj("DropZone", scroll.content).AddComponent<RectTransform>();
			section.gameObject.AddComponent<CanvasGroup>();
			section.sizeDelta = new Vector2(400f, 150f);
			section.position = desk.TransformPoint(new Vector3(0f, 1.5f, EdDesk));
			var box = section.gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
			// in the canvas's units (0.01)
			box.size = new Vector3(800f, 400f, 600f);
			var dropzone = section.gameObject.AddComponent<PampletDropzone>();
			Kit.Set(dropzone, "dropzone", section.gameObject.AddComponent<Dropzone>());
			Kit.Set(dropzone, "inkFx", new ParticleSystem[0]);
			Kit.Fill(dropzone);
			Kit.Set(pamphlet, "scrollRect", scroll);
			Kit.Set(pamphlet, "pampletDropzone", dropzone);
			Kit.Set(pamphlet, "dropzoneSection", section);
			Kit.Set(pamphlet, "articleCountText", Kit.Obj("articleCountText", section).AddComponent<TextMeshProUGUI>());
			Kit.Set(pamphlet, "footer", Kit.Obj("footer", scroll.content));
			Kit.Set(pamphlet, "tokenSectionPrefabs", Enumerable.Range(0, 3).Select(EdArticle).ToArray());
			Kit.Fill(pamphlet);
			Kit.Get<TextMeshProUGUI>(pamphlet, "pampletAuthor").text = "by {0}, {1}";
		}

		// A popup of the editorial: its message and its button
		private static GameObject EdPopup(Component parent, string name, string button, string message, Editorial editorial)
		{
			var go = Kit.Obj(name, parent, false);
			Kit.Obj("message", go.transform).AddComponent<TextMeshProUGUI>().text = message;
			Kit.Set(editorial, button, Kit.Obj(button, go.transform).AddComponent<Button>());
			return go;
		}

		// A pamphlet section for a token tier: its title, copy, tier image, remove button, ink effect, and the layout it animates
		private static PampletSection EdArticle(int tier)
		{
			var go = Engine.CreatePrefab("Article");
			go.AddComponent<RectTransform>();
			go.AddComponent<CanvasGroup>();
			go.AddComponent<VerticalLayoutGroup>();
			go.AddComponent<ContentSizeFitter>();
			go.AddComponent<LayoutElement>();
			var article = go.AddComponent<PampletSection>();
			Kit.Set(article, "title", Engine.CreatePrefab("title", go.transform).AddComponent<TextMeshProUGUI>());
			Kit.Set(article, "content", Engine.CreatePrefab("content", go.transform).AddComponent<TextMeshProUGUI>());
			Kit.Set(article, "tierImage", Engine.CreatePrefab("tierImage", go.transform).AddComponent<Image>());
			Kit.Set(article, "removeButton", Engine.CreatePrefab("removeButton", go.transform).AddComponent<EventTrigger>());
			Kit.Set(article, "inkEffect", Engine.CreatePrefab("inkEffect", go.transform));
			return article;
		}

		/// <summary>The token factory on its object, with its pool copying the token template (Token.Refresh finds the factory through
		/// its pool); the template as the token prefab was: pickable, its mesh's colour by tier, its sheen at rest.</summary>
		private static TokenFactory Factory(GameObject go, Token template)
		{
			var factory = go.AddComponent<TokenFactory>();
			var pool = go.AddComponent<Pool>();
			Kit.Set(factory, "pool", pool);
			Kit.Set(factory, "tierMaterials", Enumerable.Range(1, 3).Select(i => Resources.Load<Material>("Materials/TokenTier" + i)).ToArray());
			template.gameObject.layer = LayerMask.NameToLayer("Grabbable");
			Kit.Get<MeshRenderer>(template, "mesh").gameObject.AddComponent<MaterialColor>();
			AnimatorStates.SetDefault(Kit.States(Kit.Get<Animator>(template, "sheenEffect"), "Complete"), "Complete");
			Kit.Set(pool, "template", template.gameObject);
			return factory;
		}

		/// <summary>The token factory (a pool of token objects), the tray with its slots, and the hand, on a desk in front of the
		/// camera, in the controller's fields tokenFactory, tray and hand. Returns the desk.</summary>
		private static Transform EdTokens(MonoBehaviour controller)
		{
			var camera = Camera.main;
			var desk = Kit.Obj("Desk").transform;
			desk.position = camera.transform.position;
			desk.rotation = camera.transform.rotation;

			var factory = Kit.Obj("TokenFactory", desk);
			var token = Kit.Prefab<Token>("Token", factory.transform);
			token.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.3f);
			Factory(factory, token);

			// The tray along the bottom: tokens 1.5 apart in its container (which holds the divider), a slot under each
			var tray = Kit.Obj("TokenTray", desk).AddComponent<TokenTray>();
			tray.transform.localPosition = new Vector3(0f, -4f, EdDesk);
			var container = Kit.Obj("container", tray);
			var tokens = Kit.Obj("tokenContainer", container.transform);
			Kit.Set(tray, "container", container);
			Kit.Set(tray, "tokenContainer", tokens);
			Kit.Set(tray, "divider", Kit.Obj("divider", tokens.transform));
			Kit.Set(tray, "activeSlots", Kit.Obj("activeSlots", tray));
			var slots = Kit.Obj("slotPool", tray).AddComponent<Pool>();
			var slot = Kit.Obj("Slot", slots, false);
			var hit = Kit.Obj("SlotCollider", slot.transform);
			hit.layer = LayerMask.NameToLayer("TokenSlot");
			hit.AddComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 0.3f);
			Kit.Set(slots, "template", slot);
			Kit.Set(tray, "slotPool", slots);
			var zone = Kit.Obj("trayZone", tray);
			var box = zone.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(20f, 2.5f, 6f);
			Kit.Set(tray, "tokenDropzone", zone.AddComponent<Dropzone>());
			Kit.Set(tray, "handTrigger", zone.AddComponent<HandTrigger>());
			Kit.Set(tray, "targetCamera", camera);
			Kit.Set(tray, "tokenSpacing", 1.5f);
			Kit.Fill(tray);

			// The hand follows the touch on the desk's plane
			var hand = Kit.Obj("Hand", desk).AddComponent<Hand>();
			hand.GetComponent<Rigidbody>().isKinematic = true;
			hand.gameObject.AddComponent<SphereCollider>().radius = 0.2f;
			Kit.Set(hand, "targetCamera", camera);
			Kit.Set(hand, "planeDir", desk.rotation * Vector3.back);
			Kit.Set(hand, "planePos", desk.TransformPoint(new Vector3(0f, 0f, EdDesk)));

			Kit.Set(controller, "tokenFactory", factory.GetComponent<TokenFactory>());
			Kit.Set(controller, "tray", tray);
			Kit.Set(controller, "hand", hand);
			return desk;
		}
	}
}
