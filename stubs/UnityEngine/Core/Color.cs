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
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
		public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
		public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
		public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
		public static bool operator !=(Color a, Color b) { return !(a == b); }

		public override bool Equals(object other) { return other is Color && this == (Color)other; }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public static partial class ColorUtility
	{
		public static string ToHtmlStringRGB(Color color)
		{
			return Byte(color.r) + Byte(color.g) + Byte(color.b);
		}

		public static string ToHtmlStringRGBA(Color color)
		{
			return Byte(color.r) + Byte(color.g) + Byte(color.b) + Byte(color.a);
		}

		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = Color.white;
			if (string.IsNullOrEmpty(htmlString))
			{
				return false;
			}
			string s = htmlString.TrimStart('#');
			uint v;
			if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
			{
				return false;
			}
			if (s.Length == 6)
			{
				v = (v << 8) | 0xFF;
			}
			color = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
			return true;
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
	public partial struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public partial class Gradient
	{
		[SerializeField]
		private GradientColorKey[] m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		[SerializeField]
		private GradientAlphaKey[] m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set { m_ColorKeys = (GradientColorKey[])value.Clone(); }
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set { m_AlphaKeys = (GradientAlphaKey[])value.Clone(); }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			if (m_ColorKeys.Length > 0)
			{
				c = m_ColorKeys[0].color;
				for (int i = 0; i < m_ColorKeys.Length; i++)
				{
					if (time >= m_ColorKeys[i].time)
					{
						c = m_ColorKeys[i].color;
						if (i + 1 < m_ColorKeys.Length && time < m_ColorKeys[i + 1].time)
						{
							float t = (time - m_ColorKeys[i].time) / (m_ColorKeys[i + 1].time - m_ColorKeys[i].time);
							c = Color.Lerp(m_ColorKeys[i].color, m_ColorKeys[i + 1].color, t);
						}
					}
				}
			}
			float a = 1f;
			if (m_AlphaKeys.Length > 0)
			{
				a = m_AlphaKeys[0].alpha;
				for (int i = 0; i < m_AlphaKeys.Length; i++)
				{
					if (time >= m_AlphaKeys[i].time)
					{
						a = m_AlphaKeys[i].alpha;
						if (i + 1 < m_AlphaKeys.Length && time < m_AlphaKeys[i + 1].time)
						{
							float t = (time - m_AlphaKeys[i].time) / (m_AlphaKeys[i + 1].time - m_AlphaKeys[i].time);
							a = Mathf.Lerp(m_AlphaKeys[i].alpha, m_AlphaKeys[i + 1].alpha, t);
						}
					}
				}
			}
			c.a = a;
			return c;
		}
	}

	[Serializable]
	public partial struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			this.inTangent = 0f;
			this.outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public partial class AnimationCurve
	{
		[SerializeField]
		private Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = keys ?? new Keyframe[0];
		}

		public AnimationCurve()
		{
			m_Keys = new Keyframe[0];
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set { m_Keys = (Keyframe[])value.Clone(); }
		}

		public int length { get { return m_Keys.Length; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
		}

		// Hermite interpolation between keys, clamped outside the key range.
		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0)
			{
				return 0f;
			}
			if (time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			Keyframe last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			for (int i = 0; i + 1 < m_Keys.Length; i++)
			{
				Keyframe k0 = m_Keys[i];
				Keyframe k1 = m_Keys[i + 1];
				if (time >= k0.time && time <= k1.time)
				{
					float dt = k1.time - k0.time;
					if (dt <= 0f)
					{
						return k1.value;
					}
					float t = (time - k0.time) / dt;
					float t2 = t * t;
					float t3 = t2 * t;
					float h00 = 2f * t3 - 3f * t2 + 1f;
					float h10 = t3 - 2f * t2 + t;
					float h01 = -2f * t3 + 3f * t2;
					float h11 = t3 - t2;
					return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
				}
			}
			return last.value;
		}
	}
}
