// Stand-in of the Unity engine (UnityEngine.UI): layout components (no layout is computed).
namespace UnityEngine.UI
{
	public abstract class LayoutGroup : MonoBehaviour
	{
	}

	public class VerticalLayoutGroup : LayoutGroup
	{
	}

	public class ContentSizeFitter : MonoBehaviour
	{
		public void SetLayoutVertical()
		{
		}
	}

	public class LayoutElement : MonoBehaviour
	{
		[SerializeField]
		private float m_MinHeight = -1f;

		public float minHeight
		{
			get { return m_MinHeight; }
			set { m_MinHeight = value; }
		}
	}
}
