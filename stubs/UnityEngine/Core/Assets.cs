// Stand-in of the Unity engine (UnityEngine): ScriptableObject and the asset types used as plain objects (no rendering, no audio).
using System;

namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}
	}

	public partial class TextAsset : Object
	{
		[SerializeField]
		private string m_Text = "";

		public TextAsset()
		{
		}

		public TextAsset(string text)
		{
			m_Text = text ?? "";
		}

		public string text { get { return m_Text; } }

		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_Text); } }
	}

	public partial class Texture : Object
	{
		[SerializeField]
		private int m_Width = 1;
		[SerializeField]
		private int m_Height = 1;

		public int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}
	}

	public partial class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public void SetPixels(Color[] colors)
		{
		}

		public void Apply()
		{
		}
	}

	public partial class Sprite : Object
	{
	}

	public partial class Material : Object
	{
		[SerializeField]
		private Color m_Color = Color.white;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			m_Color = source.m_Color;
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public partial class AudioClip : Object
	{
		[SerializeField]
		private float m_Length = 1f;

		public float length { get { return m_Length; } }
	}

	public partial class Mesh : Object
	{
	}

	public partial class Font : Object
	{
	}
}
