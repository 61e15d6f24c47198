// Stand-in of the Unity engine (UnityEngine): Renderer, SpriteRenderer, MeshRenderer, SpriteMask as plain data, no drawing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		private Material m_Material;
		[SerializeField]
		private int m_SortingOrder;

		public Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		// A unit square at the object, scaled by its world scale.
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteMask : Renderer
	{
		public int frontSortingOrder { get; set; }
		public int backSortingOrder { get; set; }
	}
}
