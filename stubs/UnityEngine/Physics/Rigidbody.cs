// Stand-in of the Unity engine (UnityEngine): Rigidbody and FixedJoint, without a physics engine: a non-kinematic body
// moves by its velocity (slowed by drag, no gravity); a joint keeps its body at the offset it had from the connected body.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public class Rigidbody : Component
	{
		[SerializeField]
		private bool m_IsKinematic;
		[SerializeField]
		private float m_Mass = 1f;
		[SerializeField]
		private float m_Drag = 0f;

		[System.NonSerialized]
		private Vector3 velocity;

		public Rigidbody()
		{
			StandInHooks.Ensure();
		}

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set
			{
				m_IsKinematic = value;
				if (value)
				{
					velocity = Vector3.zero;
				}
			}
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_IsKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force:
					velocity += force * (Time.deltaTime / m_Mass);
					break;
				case ForceMode.Acceleration:
					velocity += force * Time.deltaTime;
					break;
				case ForceMode.Impulse:
					velocity += force / m_Mass;
					break;
				default:
					velocity += force;
					break;
			}
		}

		internal void Move(float deltaTime)
		{
			if (m_IsKinematic || velocity == Vector3.zero)
			{
				return;
			}
			transform.position += velocity * deltaTime;
			velocity *= Mathf.Clamp01(1f - m_Drag * deltaTime);
		}
	}

	public class Joint : Component
	{
		private Rigidbody m_ConnectedBody;
		private Vector3 offset;

		public Joint()
		{
			StandInHooks.Ensure();
		}

		public Rigidbody connectedBody
		{
			get { return m_ConnectedBody; }
			set
			{
				m_ConnectedBody = value;
				if (value != null)
				{
					offset = transform.position - value.transform.position;
				}
			}
		}

		internal void Follow()
		{
			if (m_ConnectedBody != null)
			{
				transform.position = m_ConnectedBody.transform.position + offset;
			}
		}
	}

	public class FixedJoint : Joint
	{
	}
}
