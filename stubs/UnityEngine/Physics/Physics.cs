// Stand-in of the Unity engine (UnityEngine): Physics queries against the enabled colliders of active objects (triggers included).
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal float m_Distance;

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } }
		public float distance { get { return m_Distance; } }

		// the hit rigidbody's transform, else the collider's
		public Transform transform
		{
			get
			{
				if (m_Collider == null)
				{
					return null;
				}
				Rigidbody body = m_Collider.attachedRigidbody;
				return body != null ? body.transform : m_Collider.transform;
			}
		}
	}

	public static class Physics
	{
		// The nearest collider on a layer in `layerMask` that the ray enters within maxDistance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider collider in PhysicsWorld.LiveColliders())
			{
				if ((layerMask & (1 << collider.gameObject.layer)) == 0)
				{
					continue;
				}
				float distance;
				if (collider.Raycast(ray, out distance) && distance <= maxDistance && (!found || distance < hitInfo.m_Distance))
				{
					found = true;
					hitInfo.m_Collider = collider;
					hitInfo.m_Distance = distance;
					hitInfo.m_Point = ray.GetPoint(distance);
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider collider in PhysicsWorld.LiveColliders())
			{
				if (collider.OverlapsSphere(position, radius))
				{
					found.Add(collider);
				}
			}
			return found.ToArray();
		}
	}
}
