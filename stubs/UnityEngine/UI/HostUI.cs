// Stand-in of the Unity engine (UnityEngine.StandIn): what the host's pointer does to the UI, as Unity's event system
// would pass it on: enter/exit, down, up, click, drag and drop to the handlers on the object and up its parents.
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
	public static class HostUI
	{
		private static GameObject hovered;

		// what EventSystem.IsPointerOverGameObject answers
		internal static bool PointerOverUI
		{
			get { return hovered != null && hovered.activeInHierarchy; }
		}

		/// <summary>Puts the UI pointer over `target` (null: off the UI): exit to the objects it leaves, enter to the
		/// objects it reaches (the target and its parents).</summary>
		public static void Hover(GameObject target)
		{
			List<GameObject> before = Chain(hovered);
			List<GameObject> after = Chain(target);
			PointerEventData data = NewData(target != null ? target : hovered);
			hovered = target;
			foreach (GameObject go in before)
			{
				if (!after.Contains(go))
				{
					UIEvents.Execute<IPointerExitHandler>(go, data, (h, d) => h.OnPointerExit(d));
				}
			}
			foreach (GameObject go in after)
			{
				if (!before.Contains(go))
				{
					UIEvents.Execute<IPointerEnterHandler>(go, data, (h, d) => h.OnPointerEnter(d));
				}
			}
		}

		/// <summary>A pointer click on `target`, now, without running a frame: enter, down, up, click. A Button invokes
		/// onClick (if interactable), a Toggle toggles. False if the object is inactive, a CanvasGroup above it does not
		/// block raycasts, or no down/click handler is on it or its parents.</summary>
		public static bool Click(GameObject target)
		{
			if (!Reachable(target))
			{
				return false;
			}
			Hover(target);
			PointerEventData data = NewData(target);
			GameObject press = UIEvents.ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d));
			GameObject clickHandler = UIEvents.GetEventHandler<IPointerClickHandler>(target);
			if (press == null)
			{
				press = clickHandler;
			}
			if (press == null)
			{
				return false;
			}
			UIEvents.Execute<IPointerUpHandler>(press, data, (h, d) => h.OnPointerUp(d));
			if (press == clickHandler)
			{
				UIEvents.Execute<IPointerClickHandler>(press, data, (h, d) => h.OnPointerClick(d));
			}
			return true;
		}

		/// <summary>A click on the link with this ID (a &lt;link=ID&gt; tag) in the TMP text on `target` (or its first child text): the mouse is put on the
		/// link for the click (see TMP_TextUtilities), then back. False if there is no such link or the click is not taken.</summary>
		public static bool ClickLink(GameObject target, string linkId)
		{
			TMP_Text text = target == null ? null : target.GetComponentInChildren<TMP_Text>();
			if (text == null)
			{
				return false;
			}
			TMP_LinkInfo[] links = text.textInfo.linkInfo;
			for (int i = 0; i < links.Length; i++)
			{
				if (text.text.Substring(links[i].linkIdFirstCharacterIndex, links[i].linkIdLength) == linkId)
				{
					Vector3 saved = Input.mouse;
					Input.mouse = TMP_TextUtilities.LinkScreenPoint(text, i, Canvas.CameraFor(target));
					bool taken = Click(target);
					Input.mouse = saved;
					return taken;
				}
			}
			return false;
		}

		/// <summary>A UI drag from `from` onto `to` over four frames: down on `from`; begin-drag and drag; the pointer moves
		/// over `to`, drag; up, drop on `to` (and its parents), end-drag. False if nothing on `from` handles a drag.</summary>
		public static bool Drag(GameObject from, GameObject to)
		{
			if (!Reachable(from))
			{
				return false;
			}
			Hover(from);
			PointerEventData data = NewData(from);
			GameObject press = UIEvents.ExecuteHierarchy<IPointerDownHandler>(from, data, (h, d) => h.OnPointerDown(d));
			if (press == null)
			{
				press = UIEvents.GetEventHandler<IPointerClickHandler>(from);
			}
			GameObject dragged = UIEvents.GetEventHandler<IDragHandler>(from);
			Engine.Frame();
			UIEvents.Execute<IBeginDragHandler>(dragged, data, (h, d) => h.OnBeginDrag(d));
			UIEvents.Execute<IDragHandler>(dragged, data, (h, d) => h.OnDrag(d));
			Engine.Frame();
			bool over = Reachable(to);
			Hover(over ? to : null);
			UIEvents.Execute<IDragHandler>(dragged, data, (h, d) => h.OnDrag(d));
			Engine.Frame();
			UIEvents.Execute<IPointerUpHandler>(press, data, (h, d) => h.OnPointerUp(d));
			if (dragged != null && over)
			{
				UIEvents.ExecuteHierarchy<IDropHandler>(to, NewData(to), (h, d) => h.OnDrop(d));
			}
			UIEvents.Execute<IEndDragHandler>(dragged, data, (h, d) => h.OnEndDrag(d));
			Engine.Frame();
			return dragged != null;
		}

		/// <summary>Typing into the InputField on `target`: its text is set, then Return is pressed for one frame
		/// (Engine.Frame runs), in which the field ends the edit: onEndEdit(text). False if there is no usable field.</summary>
		public static bool Type(GameObject target, string text)
		{
			InputField field = target == null ? null : target.GetComponent<InputField>();
			if (field == null || !field.isActiveAndEnabled || !field.IsInteractable() || !Reachable(target))
			{
				return false;
			}
			field.text = text;
			field.Focus();
			HostInput.PressKey(KeyCode.Return);
			Engine.Frame();
			return true;
		}

		private static bool Reachable(GameObject target)
		{
			return target != null && target.activeInHierarchy && CanvasGroup.AllowsRaycasts(target);
		}

		private static PointerEventData NewData(GameObject target)
		{
			PointerEventData data = new PointerEventData();
			data.enterEventCamera = target == null ? null : Canvas.CameraFor(target);
			return data;
		}

		// the object and its parents
		private static List<GameObject> Chain(GameObject go)
		{
			List<GameObject> chain = new List<GameObject>();
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
			{
				chain.Add(t.gameObject);
			}
			return chain;
		}

		internal static void Reset()
		{
			hovered = null;
		}
	}
}
