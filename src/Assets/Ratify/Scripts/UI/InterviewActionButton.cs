/*
 * Makes a one-shot action button: SetContent re-adds a single listener, and the first click
 * removes the runtime listeners before running the callback, so later clicks do nothing until
 * SetContent runs again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Ratify.UI {
	public class InterviewActionButton : MonoBehaviour {
		[SerializeField] private TextMeshProUGUI content;
		[SerializeField] private Button button;

		private System.Action clickCallback;

		public void SetContent(string content, bool isAvailable, System.Action onClick) {
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(HandleClick);
			clickCallback = onClick;
			
			button.interactable = isAvailable;
			this.content.text = content;
		}

		private void HandleClick() {
			button.onClick.RemoveAllListeners();
			if (clickCallback != null) {
				clickCallback();
			}
		}
	}
}
