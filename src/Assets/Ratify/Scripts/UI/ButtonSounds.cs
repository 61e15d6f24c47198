/*
 * Plays one-shot clips through the required AudioSource on pointer events over the required
 * Button. Hover, press and release sounds play only while the button is interactable. A separate
 * clip plays for clicks on a non-interactable button, and any clip left unset is skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ratify.UI {
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(AudioSource))]
	public class ButtonSounds : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {
		[SerializeField] private AudioClip downSfx;
		[SerializeField] private AudioClip upSfx;
		[SerializeField] private AudioClip disabledClickSfx;
		[SerializeField] private AudioClip hoverSfx;

		public void OnPointerClick(PointerEventData eventData) {
			var button = GetComponent<Button>();
			// Enabled clicks are already heard through the down and up sounds, so this handler
			// plays only for clicks on a disabled button.
			if (!button.interactable && disabledClickSfx != null) {
				Play(disabledClickSfx);
			}
		}

		public void OnPointerDown(PointerEventData eventData) {
			var button = GetComponent<Button>();
			if (button.interactable && downSfx != null) {
				Play(downSfx);
			}
		}

		public void OnPointerUp(PointerEventData eventData) {
			var button = GetComponent<Button>();
			if (button.interactable && upSfx != null) {
				Play(upSfx);
			}
		}

		public void OnPointerEnter(PointerEventData eventData) {
			var button = GetComponent<Button>();
			if (hoverSfx != null && button.interactable) {
				Play(hoverSfx);
			}
		}
		
		private void Play(AudioClip clip) {
			var source = GetComponent<AudioSource>();
			source.PlayOneShot(clip);
		}
	}
}
