// Stand-in of the Unity engine (UnityEngine): immediate-mode GUI without drawing; labels are kept for the host to print.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style)
		{
			StandIn.HostGUI.Add(text);
		}
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public Font font { get; set; }
		public TextAnchor alignment { get; set; }
		public RectOffset padding { get; set; }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
	}

	public class RectOffset
	{
		public RectOffset(int left, int right, int top, int bottom)
		{
		}
	}

	public enum TextAnchor
	{
		MiddleLeft = 3
	}

	[System.Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	// Editor drawing; nothing to draw here.
	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}
	}
}

namespace UnityEngine.StandIn
{
	// The texts that GUI.Label drew in the last frame's OnGUI pass, in drawing order.
	public static class HostGUI
	{
		private static readonly List<string> labels = new List<string>();
		private static int labelsFrame = -1;

		public static List<string> Labels
		{
			get
			{
				if (labelsFrame != Time.frameCount)
				{
					labels.Clear();
				}
				return labels;
			}
		}

		internal static void Add(string text)
		{
			if (labelsFrame != Time.frameCount)
			{
				labels.Clear();
				labelsFrame = Time.frameCount;
			}
			labels.Add(text);
		}
	}
}
