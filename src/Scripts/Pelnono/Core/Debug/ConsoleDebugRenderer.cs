using UnityEngine;
using UnityEngine.UI;

namespace Pelnono.Debugging
{
	/// <summary>
	/// Where debug objects write their text while the console is open. No object of the game writes any, so there is nothing to show.
	/// </summary>
	public sealed class ConsoleDebugRenderer
	{
		public ConsoleDebugRenderer(RectTransform inGroup, Text inTextPrefab)
		{
		}

		public void Clear()
		{
		}

		public void Render()
		{
		}
	}
}
