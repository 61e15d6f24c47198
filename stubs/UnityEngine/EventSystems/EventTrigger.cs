// Stand-in of the Unity engine (UnityEngine.EventSystems): EventTrigger, which forwards pointer-down events to its entries' callbacks.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Pointer-down calls every entry's callback whatever its eventID, whereas Unity calls only the
	/// entries whose eventID matches the event.
	/// </summary>
	public enum EventTriggerType
	{
		PointerDown = 2
	}

	public class EventTrigger : MonoBehaviour, IPointerDownHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerDown;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField]
		private List<Entry> m_Delegates = new List<Entry>();

		public List<Entry> triggers
		{
			get { return m_Delegates; }
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			foreach (Entry entry in m_Delegates.ToArray())
			{
				entry.callback.Invoke(eventData);
			}
		}
	}
}
