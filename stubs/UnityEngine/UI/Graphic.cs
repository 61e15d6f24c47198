// Stand-in of the Unity engine (UnityEngine.UI): Graphic, Image and Text (nothing is drawn).
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		[SerializeField]
		private Color m_Color = Color.white;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField]
		private string m_Text = "";

		public string text
		{
			get { return m_Text; }
			// Null is kept as null here; Unity's Text stores an empty string.
			set { m_Text = value; }
		}
	}
}
