// Stand-in of the Unity engine (UnityEngine): Input (mouse, touches, keys), fed by the host through HostInput.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Input
	{
		internal static Vector3 mouse;
		internal static readonly bool[] mouseHeld = new bool[3];
		internal static readonly bool[] mouseDown = new bool[3];
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly List<Touch> touchList = new List<Touch>();

		// until the host moves it, the mouse rests at the screen centre
		static Input()
		{
			mouse = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			StandInHooks.Ensure();
		}

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		public static bool GetMouseButton(int button)
		{
			return mouseHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouseDown[button];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static int touchCount
		{
			get { return touchList.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}
	}

	public struct Touch
	{
		internal int m_FingerId;
		internal Vector2 m_Position;
		internal TouchPhase m_Phase;

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>
	/// Only some of Unity's key codes, each with Unity's number.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		BackQuote = 96,
		F6 = 287,
		F10 = 291,
		F11 = 292
	}
}
