using System;
using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// An object in the "Grabbable" layer that the <see cref="Hand"/> clicks rather than grabs.
	/// </summary>
	public class Clickable : MonoBehaviour
	{
		public event Action<Clickable> OnClick;

		public void Click()
		{
			OnClick?.Invoke(this);
		}
	}
}
