// Stand-in of the Unity engine (UnityEngine): Canvas, CanvasGroup and RectTransformUtility.
namespace UnityEngine
{
	// worldCamera null: a screen-space overlay canvas, whose world units are screen pixels.
	public class Canvas : Behaviour
	{
		[SerializeField]
		private Camera m_Camera;

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}

		// the camera that sees the canvas above `go` (null for an overlay canvas)
		internal static Camera CameraFor(GameObject go)
		{
			Canvas canvas = go.GetComponentInParent<Canvas>();
			return canvas == null ? null : canvas.worldCamera;
		}
	}

	public class CanvasGroup : Behaviour
	{
		[SerializeField]
		private float m_Alpha = 1f;
		[SerializeField]
		private bool m_Interactable = true;
		[SerializeField]
		private bool m_BlocksRaycasts = true;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}

		// no enabled group on `go` or above it has interactable off
		internal static bool AllowsInteraction(GameObject go)
		{
			foreach (CanvasGroup group in go.GetComponentsInParent<CanvasGroup>(false))
			{
				if (group.enabled && !group.m_Interactable)
				{
					return false;
				}
			}
			return true;
		}

		// no enabled group on `go` or above it has blocksRaycasts off (the pointer cannot reach it)
		internal static bool AllowsRaycasts(GameObject go)
		{
			foreach (CanvasGroup group in go.GetComponentsInParent<CanvasGroup>(false))
			{
				if (group.enabled && !group.m_BlocksRaycasts)
				{
					return false;
				}
			}
			return true;
		}
	}

	public static class RectTransformUtility
	{
		// The point on the rectangle's plane under the screen point (cam null: an overlay canvas).
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
			float distance;
			if (!plane.Raycast(ray, out distance))
			{
				return false;
			}
			worldPoint = ray.GetPoint(distance);
			return true;
		}

		internal static Ray ScreenPointToRay(Camera cam, Vector2 screenPoint)
		{
			if (cam != null)
			{
				return cam.ScreenPointToRay(screenPoint);
			}
			return new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
		}

		// where a world point of a canvas shows on the screen
		internal static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			return cam.WorldToScreenPoint(worldPoint);
		}
	}
}
