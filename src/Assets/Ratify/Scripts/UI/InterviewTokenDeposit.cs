/*
 * Runs a slot that expects one particular token. SetContent stores the expected token data, shows
 * its name and icon, and keeps the two outcome callbacks. Dragging over the slot's Dropzone plays
 * hover animations and sounds, and a token added to the slot is checked against the expected data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Ratify.Data;

namespace Ratify.UI {
	public class InterviewTokenDeposit : MonoBehaviour {
		[SerializeField] private TextMeshProUGUI tokenName;
		[SerializeField] private TokenSlot tokenSlot;
		[SerializeField] private Animator animator;
		[SerializeField] private Image tokenIcon;
		[SerializeField] private AudioSource enterSfx;
		[SerializeField] private AudioSource exitSfx;
		
		private Ratify.Data.Token requiredToken;
		private System.Action<Token> correctCallback;
		private System.Action<Token> incorrectCallback;

		private void Awake() {
			tokenSlot.OnTokenAdded += HandleDropToken;
			var dropzone = tokenSlot.GetComponent<Dropzone>();
			dropzone.OnEnter += g => {
				// Each hover trigger resets the opposite one, so a trigger still pending from a
				// quick enter and exit cannot fire late.
				animator.ResetTrigger("TokenDepositHoverOff");
				animator.SetTrigger("TokenDepositHoverOn");
				enterSfx.Play();
			};
			dropzone.OnExit += g => {
				animator.ResetTrigger("TokenDepositHoverOn");
				animator.SetTrigger("TokenDepositHoverOff");
				exitSfx.Play();
			};
		}

		public void SetContent(Ratify.Data.Token token, System.Action<Token> onCorrect, System.Action<Token> onIncorrect) {
			requiredToken = token;
			correctCallback = onCorrect;
			incorrectCallback = onIncorrect;
			tokenName.text = token.DisplayName;
			tokenIcon.sprite = token.Category.FlatIcon;
		}

		private void HandleDropToken(Token token) {
			// A match is not cleared: its running coroutines are stopped and its scale is fixed at
			// 100. A mismatch is cleared from the slot before the incorrect callback runs.
			if (token.Data == requiredToken) {
				token.StopAllCoroutines();
				token.transform.localScale = Vector3.one * 100;
				if (correctCallback != null) {
					correctCallback(token);
				}
			} else {
				tokenSlot.ClearToken();
				if (incorrectCallback != null) {
					incorrectCallback(token);
				}
			}
		}
	}
}
