/*
 * Shows a header and body on a button and passes each click to the last callback given to
 * SetContent; the listener is added once in Awake, and clicks before any SetContent do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Ratify {
	public class InterviewAcquisitionButton : MonoBehaviour {
		[SerializeField] private Button button;
		[SerializeField] private TextMeshProUGUI header;
		[SerializeField] private TextMeshProUGUI content;
		
		private System.Action onClick;

		private void Awake() {
			button.onClick.AddListener(HandleClick);
		}

		public void SetContent(string header, string content, System.Action onClick) {
			this.header.text = header;
			this.content.text = content;
			this.onClick = onClick;
		}

		private void HandleClick() {
			if (onClick != null) {
				onClick();
			}
		}
	}
}
