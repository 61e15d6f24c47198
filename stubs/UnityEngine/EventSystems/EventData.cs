// Stand-in of the Unity engine (UnityEngine.EventSystems): the event data passed to UI handlers.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Built without an EventSystem argument here, unlike Unity, whose constructor takes one.
	/// </summary>
	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		// the camera of the canvas the pointer is over (null for a screen-space overlay canvas)
		public Camera enterEventCamera { get; internal set; }
	}
}
