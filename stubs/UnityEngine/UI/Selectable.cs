// Stand-in of the Unity engine (UnityEngine.UI): Selectable and Button; a click reaches them through HostUI.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		[SerializeField]
		private bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		// interactable, and no enabled CanvasGroup above forbids it
		internal bool IsInteractable()
		{
			return m_Interactable && CanvasGroup.AllowsInteraction(gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!isActiveAndEnabled || !IsInteractable())
			{
				return;
			}
			m_OnClick.Invoke();
		}
	}
}
