// Stand-in of the Unity engine (UnityEngine): Collider, SphereCollider and BoxCollider as plain world-space shapes
// (a sphere scaled by the largest scale axis; a box as the world axis-aligned box around its rotated corners).
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		[SerializeField]
		private bool m_Enabled = true;
		[SerializeField]
		private bool m_IsTrigger;

		protected Collider()
		{
			StandInHooks.Ensure();
		}

		// a disabled collider takes no part in overlaps or raycasts
		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		// the rigidbody on this object or the nearest parent
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		internal abstract Bounds WorldBounds();

		internal abstract bool OverlapsSphere(Vector3 center, float radius);

		internal abstract bool Overlaps(Collider other);

		// distance along the ray to where it enters the shape; false if it starts inside or misses
		internal abstract bool Raycast(Ray ray, out float distance);

		internal static bool BoxOverlapsSphere(Bounds box, Vector3 center, float radius)
		{
			Vector3 closest = Vector3.Max(box.min, Vector3.Min(box.max, center));
			return (closest - center).sqrMagnitude <= radius * radius;
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField]
		private Vector3 m_Center = Vector3.zero;
		[SerializeField]
		private float m_Radius = 0.5f;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		internal Vector3 WorldCenter()
		{
			return transform.TransformPoint(m_Center);
		}

		internal float WorldRadius()
		{
			Vector3 scale = transform.lossyScale;
			return m_Radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
		}

		internal override Bounds WorldBounds()
		{
			float r = WorldRadius();
			return new Bounds(WorldCenter(), new Vector3(r, r, r) * 2f);
		}

		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			float r = WorldRadius() + radius;
			return (WorldCenter() - center).sqrMagnitude <= r * r;
		}

		internal override bool Overlaps(Collider other)
		{
			return other.OverlapsSphere(WorldCenter(), WorldRadius());
		}

		internal override bool Raycast(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 offset = ray.origin - WorldCenter();
			float r = WorldRadius();
			float c = offset.sqrMagnitude - r * r;
			if (c <= 0f)
			{
				return false;
			}
			float b = Vector3.Dot(offset, ray.direction);
			float discriminant = b * b - c;
			if (b > 0f || discriminant < 0f)
			{
				return false;
			}
			distance = -b - (float)Math.Sqrt(discriminant);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		private Vector3 m_Center = Vector3.zero;
		[SerializeField]
		private Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Bounds WorldBounds()
		{
			Bounds world = new Bounds(transform.TransformPoint(m_Center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3(
					(i & 1) == 0 ? -0.5f : 0.5f,
					(i & 2) == 0 ? -0.5f : 0.5f,
					(i & 4) == 0 ? -0.5f : 0.5f);
				world.Encapsulate(transform.TransformPoint(m_Center + Vector3.Scale(corner, m_Size)));
			}
			return world;
		}

		/// <summary>
		/// A box rotated 45 degrees about y with size 1 is tested here as a box about 1.41 wide,
		/// not as its 1-wide oriented shape.
		/// </summary>
		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			return BoxOverlapsSphere(WorldBounds(), center, radius);
		}

		internal override bool Overlaps(Collider other)
		{
			BoxCollider box = other as BoxCollider;
			if (box != null)
			{
				return WorldBounds().Intersects(box.WorldBounds());
			}
			return other.Overlaps(this);
		}

		internal override bool Raycast(Ray ray, out float distance)
		{
			return WorldBounds().IntersectRay(ray, out distance) && distance > 0f;
		}
	}
}
