// Stand-in of the Unity engine's TextMesh Pro package (TMPro): TMP_TextUtilities. No glyphs are laid out, so a plain rule
// places the links: the text's rectangle is cut into as many equal columns as the text has links, in order, left to right.
using UnityEngine;

namespace TMPro
{
	public static class TMP_TextUtilities
	{
		// The index (in textInfo.linkInfo) of the link under the screen position, or -1.
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			int count = text.textInfo.linkInfo.Length;
			if (count == 0)
			{
				return -1;
			}
			Transform t = text.transform;
			Ray ray = RectTransformUtility.ScreenPointToRay(camera, position);
			Plane plane = new Plane(t.rotation * Vector3.back, t.position);
			float distance;
			if (!plane.Raycast(ray, out distance))
			{
				return -1;
			}
			Vector3 local = t.InverseTransformPoint(ray.GetPoint(distance));
			Vector2 min;
			Vector2 size;
			LocalRect(text, out min, out size);
			if (local.x < min.x || local.x > min.x + size.x || local.y < min.y || local.y > min.y + size.y)
			{
				return -1;
			}
			int index = (int)((local.x - min.x) / size.x * count);
			return Mathf.Clamp(index, 0, count - 1);
		}

		// The screen point at the middle of a link's column (for HostUI.ClickLink).
		internal static Vector3 LinkScreenPoint(TMP_Text text, int index, Camera camera)
		{
			int count = text.textInfo.linkInfo.Length;
			Vector2 min;
			Vector2 size;
			LocalRect(text, out min, out size);
			Vector3 local = new Vector3(min.x + (index + 0.5f) * size.x / count, min.y + size.y * 0.5f, 0f);
			return RectTransformUtility.WorldToScreenPoint(camera, text.transform.TransformPoint(local));
		}

		// the rectangle in the text's local space (100 x 100 around the pivot when it has no RectTransform)
		private static void LocalRect(TMP_Text text, out Vector2 min, out Vector2 size)
		{
			RectTransform rect = text.transform as RectTransform;
			size = rect != null ? rect.sizeDelta : new Vector2(100f, 100f);
			Vector2 pivot = rect != null ? rect.pivot : new Vector2(0.5f, 0.5f);
			min = new Vector2(-pivot.x * size.x, -pivot.y * size.y);
		}
	}
}
