using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FenbeTra
{
	/// <summary>
	/// Passes on the clicks on its object.
	/// </summary>
	public class PointerListener : MonoBehaviour, IPointerClickHandler
	{
		public event Action<PointerEventData> OnClick;

		public void OnPointerClick(PointerEventData eventData)
		{
			OnClick?.Invoke(eventData);
		}
	}
}
