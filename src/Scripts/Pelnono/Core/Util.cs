using UnityEngine;

namespace Pelnono
{
	public static class Util
	{
		/// <summary>
		/// Draws a cross of three lines at a point.
		/// </summary>
		public static void DebugDrawCross(Vector3 position, float size, Color color, float duration)
		{
			float half = size / 2f;
			Debug.DrawLine(position - Vector3.right * half, position + Vector3.right * half, color, duration);
			Debug.DrawLine(position - Vector3.up * half, position + Vector3.up * half, color, duration);
			Debug.DrawLine(position - Vector3.forward * half, position + Vector3.forward * half, color, duration);
		}
	}
}
