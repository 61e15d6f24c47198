// Stand-in of Cinemachine (outside package of the Unity engine): virtual cameras as plain data, no camera motion.
using UnityEngine;

namespace Cinemachine
{
	public interface ICinemachineCamera
	{
		// The camera's GameObject name.
		string Name { get; }
		Transform Follow { get; set; }
		Transform LookAt { get; set; }
	}

	public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
	{
		[SerializeField]
		private Transform m_Follow;
		[SerializeField]
		private Transform m_LookAt;

		public string Name { get { return name; } }

		public Transform Follow
		{
			get { return m_Follow; }
			set { m_Follow = value; }
		}

		public Transform LookAt
		{
			get { return m_LookAt; }
			set { m_LookAt = value; }
		}
	}

	public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
	{
	}

	public class CinemachineMixingCamera : CinemachineVirtualCameraBase
	{
		[SerializeField]
		private float[] m_Weights = new float[8];

		public void SetWeight(int index, float w)
		{
			m_Weights[index] = w;
		}
	}

	public class CinemachineBrain : MonoBehaviour
	{
	}
}
