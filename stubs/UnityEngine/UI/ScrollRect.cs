// Stand-in of the Unity engine (UnityEngine.UI): ScrollRect (no scrolling is computed; the position is kept).
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		[SerializeField]
		private RectTransform m_Content;
		[SerializeField]
		private bool m_Vertical = true;
		[SerializeField]
		private float m_VerticalNormalizedPosition = 1f;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public float verticalNormalizedPosition
		{
			get { return m_VerticalNormalizedPosition; }
			set { m_VerticalNormalizedPosition = value; }
		}
	}
}
