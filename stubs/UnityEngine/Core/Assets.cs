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

		public string text { get { return m_Text; } }
	}

	public partial class Texture : Object
	{
	}

	public partial class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
		}

		/// <summary>
		/// Pixels are discarded in this stub, unlike Unity, where SetPixels stores them and Apply
		/// uploads them to the GPU.
		/// </summary>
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

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public partial class AudioClip : Object
	{
	}

	public partial class Font : Object
	{
	}
}
