// Stand-in of the Unity engine (UnityEngine.StandIn): how the host feeds Input; the per-frame Down flags and touch phases follow at the start of each frame.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class HostInput
	{
		private class HostTouch
		{
			public int fingerId;
			public Vector2 position;
			public Vector2 lastPosition;
			public bool began;
			public bool ending;
		}

		private static readonly bool[] mouseHeld = new bool[3];
		private static readonly bool[] mousePress = new bool[3];
		private static readonly HashSet<KeyCode> keysPress = new HashSet<KeyCode>();
		private static readonly List<HostTouch> touches = new List<HostTouch>();
		private static bool mouseSet;

		static HostInput()
		{
			StandInHooks.Ensure();
		}

		/// <summary>Moves the mouse (pixels, origin bottom-left; until set it rests at the screen centre).
		/// The UI pointer leaves any UI object it was over.</summary>
		public static void SetMousePosition(Vector2 position)
		{
			mouseSet = true;
			Input.mouse = position;
			HostUI.Hover(null);
		}

		/// <summary>Holds (true) or releases (false) a mouse button from the next frame on.</summary>
		public static void SetMouseButton(int button, bool held)
		{
			mouseHeld[button] = held;
			if (held)
			{
				HostUI.Hover(null);
			}
		}

		/// <summary>Presses a mouse button for one frame (down that frame, up the next).</summary>
		public static void PressMouseButton(int button)
		{
			mousePress[button] = true;
			HostUI.Hover(null);
		}

		/// <summary>Presses a key for one frame.</summary>
		public static void PressKey(KeyCode key)
		{
			keysPress.Add(key);
		}

		/// <summary>Puts a finger down, or moves it (pixels). Next frame: Began, then Moved or Stationary.</summary>
		public static void SetTouch(int fingerId, Vector2 position)
		{
			HostTouch touch = touches.Find(t => t.fingerId == fingerId && !t.ending);
			if (touch == null)
			{
				touch = new HostTouch();
				touch.fingerId = fingerId;
				touches.Add(touch);
			}
			touch.position = position;
			HostUI.Hover(null);
		}

		/// <summary>Lifts a finger: its next frame has phase Ended (after Began if it was never seen), then it is gone.</summary>
		public static void EndTouch(int fingerId)
		{
			foreach (HostTouch touch in touches)
			{
				if (touch.fingerId == fingerId)
				{
					touch.ending = true;
				}
			}
		}

		// start of each frame: what the scripts read during it
		internal static void Step()
		{
			if (!mouseSet)
			{
				Input.mouse = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			}
			for (int b = 0; b < mouseHeld.Length; b++)
			{
				bool was = Input.mouseHeld[b];
				bool now = mouseHeld[b];
				if (mousePress[b] && !was)
				{
					now = true;
					mousePress[b] = false;
				}
				Input.mouseHeld[b] = now;
				Input.mouseDown[b] = now && !was;
			}

			HashSet<KeyCode> keysNow = new HashSet<KeyCode>();
			foreach (KeyCode key in new List<KeyCode>(keysPress))
			{
				if (!Input.keysHeld.Contains(key))
				{
					keysNow.Add(key);
					keysPress.Remove(key);
				}
			}
			Input.keysDown.Clear();
			foreach (KeyCode key in keysNow)
			{
				if (!Input.keysHeld.Contains(key))
				{
					Input.keysDown.Add(key);
				}
			}
			Input.keysHeld.Clear();
			Input.keysHeld.UnionWith(keysNow);

			Input.touchList.Clear();
			foreach (HostTouch touch in touches.ToArray())
			{
				Touch t = new Touch();
				t.m_FingerId = touch.fingerId;
				t.m_Position = touch.position;
				if (!touch.began)
				{
					t.m_Phase = TouchPhase.Began;
					touch.began = true;
				}
				else if (touch.ending)
				{
					t.m_Phase = TouchPhase.Ended;
					touches.Remove(touch);
				}
				else
				{
					t.m_Phase = touch.position == touch.lastPosition ? TouchPhase.Stationary : TouchPhase.Moved;
				}
				touch.lastPosition = touch.position;
				Input.touchList.Add(t);
			}
		}

		internal static void Reset()
		{
			for (int b = 0; b < mouseHeld.Length; b++)
			{
				mouseHeld[b] = mousePress[b] = false;
				Input.mouseHeld[b] = Input.mouseDown[b] = false;
			}
			keysPress.Clear();
			touches.Clear();
			mouseSet = false;
			Input.keysHeld.Clear();
			Input.keysDown.Clear();
			Input.touchList.Clear();
			Input.mouse = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		}
	}
}
