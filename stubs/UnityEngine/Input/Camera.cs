// Stand-in of the Unity engine (UnityEngine): Camera, one plain perspective projection onto Screen.width x Screen.height.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField]
		private float m_FieldOfView = 60f;
		[SerializeField]
		private float m_NearClipPlane = 0.3f;

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		// vertical, in degrees
		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		private float TanHalfFov()
		{
			return (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		/// <summary>
		/// Always the screen's aspect over the whole screen, where Unity uses the camera's own
		/// aspect and pixel rect.
		/// </summary>
		private static float Aspect()
		{
			return (float)Screen.width / Screen.height;
		}

		// From the near plane through the pixel; the camera looks down its local +z.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = TanHalfFov();
			float x = (position.x / Screen.width * 2f - 1f) * tan * Aspect();
			float y = (position.y / Screen.height * 2f - 1f) * tan;
			Vector3 local = new Vector3(x, y, 1f);
			Quaternion rotation = transform.rotation;
			return new Ray(transform.position + rotation * (local * m_NearClipPlane), rotation * local);
		}

		// Pixel x, y and z = distance in front of the camera along its view axis.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = TanHalfFov();
			float x = local.x / (local.z * tan * Aspect());
			float y = local.y / (local.z * tan);
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
		}
	}
}
