// Stand-in of the Unity engine (UnityEngine): Color, ColorUtility, Gradient and AnimationCurve.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public partial struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public static partial class ColorUtility
	{
		public static string ToHtmlStringRGB(Color color)
		{
			return Byte(color.r) + Byte(color.g) + Byte(color.b);
		}

		private static string Byte(float f)
		{
			return ((int)Math.Round(Mathf.Clamp01(f) * 255f)).ToString("X2", CultureInfo.InvariantCulture);
		}
	}

	[Serializable]
	public partial struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			this.color = col;
			this.time = time;
		}
	}

	[Serializable]
	public partial class Gradient
	{
		[SerializeField]
		private GradientColorKey[] m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
		}
	}

	[Serializable]
	public partial class AnimationCurve
	{
		private float timeStart;
		private float valueStart;
		private float timeEnd;
		private float valueEnd;

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
		}

		// A straight line between the two keys, clamped outside them.
		public float Evaluate(float time)
		{
			return Mathf.Lerp(valueStart, valueEnd, Mathf.InverseLerp(timeStart, timeEnd, time));
		}
	}
}
