// Stand-in of the Unity engine (UnityEngine.EventSystems): EventSystem, whose pointer is over UI only while the host's UI pointer is (HostUI).
using UnityEngine.StandIn;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }

		private void OnEnable()
		{
			if (current == null)
			{
				current = this;
			}
		}

		private void OnDisable()
		{
			if (current == this)
			{
				current = null;
			}
		}

		public bool IsPointerOverGameObject()
		{
			return HostUI.PointerOverUI;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return HostUI.PointerOverUI;
		}
	}
}
