// Stand-in of the Unity engine (UnityEngine): Ray, Plane and Bounds.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		// kept normalized, as Unity does
		public Vector3 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}

		public Vector3 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}
	}

	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		// false when the ray runs parallel to the plane or the plane lies behind it
		public bool Raycast(Ray ray, out float enter)
		{
			float a = Vector3.Dot(ray.direction, m_Normal);
			float b = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(a, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = b / a;
			return enter > 0f;
		}
	}

	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Extents * 2f; }
			set { m_Extents = value * 0.5f; }
		}

		public Vector3 min
		{
			get { return m_Center - m_Extents; }
		}

		public Vector3 max
		{
			get { return m_Center + m_Extents; }
		}

		/// <summary>
		/// Private in this stub, unlike Unity, where SetMinMax is public.
		/// </summary>
		private void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		/// <summary>
		/// Internal in this stub, unlike Unity, where Encapsulate(Bounds) is public, so scripts can
		/// only grow a Bounds point by point.
		/// </summary>
		internal void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		/// <summary>
		/// Internal in this stub, unlike Unity, where Intersects is public; PhysicsWorld uses it as
		/// the box check before Collider.Overlaps.
		/// </summary>
		internal bool Intersects(Bounds other)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 otherLo = other.min;
			Vector3 otherHi = other.max;
			return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y && lo.z <= otherHi.z && hi.z >= otherLo.z;
		}

		// Slab test; distance is where the ray enters the box (negative when the origin is inside).
		public bool IntersectRay(Ray ray, out float distance)
		{
			float near = float.NegativeInfinity;
			float far = float.PositiveInfinity;
			Vector3 lo = min;
			Vector3 hi = max;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = Axis(ray.origin, axis);
				float d = Axis(ray.direction, axis);
				float a = Axis(lo, axis);
				float b = Axis(hi, axis);
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < a || o > b)
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (a - o) / d;
				float t2 = (b - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far || far < 0f)
			{
				distance = 0f;
				return false;
			}
			distance = near;
			return true;
		}

		private static float Axis(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
		}
	}
}
