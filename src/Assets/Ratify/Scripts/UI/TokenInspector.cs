/*
 * Shows one token's icon, category, name, description and the thumbnails of up to three characters
 * it was obtained from, or a stance pamphlet tutorial in place of the token details. Opening and
 * closing are animated through Animator triggers. On close, the panel is deactivated only once the
 * Animator's Off state raises an event.
 */
using System;
using FenbeTra;
using Ratify.Data;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

namespace Ratify.UI {
	public class TokenInspector : UIRoot {
		[SerializeField] private Animator animator;
		[SerializeField] private TextMeshProUGUI tokenName;
		[SerializeField] private TextMeshProUGUI tokenDescription;
		[SerializeField] private TextMeshProUGUI tokenCategory;
		[SerializeField] private Image icon;
		[SerializeField] private GameObject tutorialContainer;
		[SerializeField] private GameObject tokenInfoContainer;

		[SerializeField] private AudioSource openSfx;
		[SerializeField] private AudioSource closeSfx;
		
		[SerializeField] private Image[] characterThumbs = new Image[0];
		
		private System.Action<StateEvent.EventType> closeHandler;
		private StateEvent offStateEvent;
		private Stance stance;
		
		protected override void HandleOpen() {
			// Without this, a close still waiting for the Off state would deactivate the panel
			// right after it reopened.
			if (closeHandler != null) {
				var offStateEvent = StateEvent.Find(animator, "Off");
				offStateEvent.OnEvent -= closeHandler;
				closeHandler = null;
			}
			tutorialContainer.SetActive(false);
			tokenInfoContainer.SetActive(true);
			gameObject.SetActive(true);
			openSfx.Play();
			animator.SetTrigger("TokenInfoDisplayToOn");
		}

		protected override void HandleClose() {
			closeSfx.Play();
			var offStateEvent = StateEvent.Find(animator, "Off");
			// If no Off state is found, no trigger fires and the panel stays active.
			if (offStateEvent != null) {
				closeHandler = t => {
					offStateEvent.OnEvent -= closeHandler;
					gameObject.SetActive(false);
					closeHandler = null;
				};
				offStateEvent.OnEvent += closeHandler;
				animator.SetTrigger("TokenInfoDisplayToOff");
			}
		}

		/// <summary>
		/// This must be set before ShowPamphletTutorial or SetToken(null), since both read the
		/// stance.
		/// </summary>
		public void SetTutorialStance(Stance stance) {
			this.stance = stance;
		}

		public void ShowPamphletTutorial(bool enable) {
			tokenInfoContainer.SetActive(!enable);
			tutorialContainer.SetActive(enable);
			var linker = GetComponentInChildren<GlossaryLinker>(true);
			var localization = linker.GetComponent<StringReference>();
			// The localized text is refreshed before RefreshLinks, so the link colouring runs on
			// the text the new key produces.
			localization.Key = stance.Id == Constants.Stances.FEDERALIST ? "TokenInspector/Tutorial/1/Fed" : "TokenInspector/Tutorial/1/Antifed";
			localization.Refresh();
			linker.RefreshLinks();
		}

		public void SetToken(Token token) {
			if (token == null) {
				icon.sprite = stance.Icon;
				tokenName.text = string.Empty;
				tokenDescription.text = string.Empty;
				tokenCategory.text = string.Empty;
				foreach (var thumb in characterThumbs) {
					thumb.gameObject.SetActive(false);
				}
			} else {
				icon.sprite = token.Data.Category.FlatIcon;
				tokenCategory.text = token.Data.Category.DisplayName;
				tokenName.text = token.Data.DisplayName;
				tokenDescription.text = token.Data.Description;
				
				// Takes up to three characters from the end of ObtainedFrom, last first: [A, B, C,
				// D] gives [D, C, B]; thumbnail slots beyond that count are hidden.
				var characters = token.ObtainedFrom.AsEnumerable().Reverse().Take(3).ToArray();
				for (int i = 0; i < characterThumbs.Length; i++) {
					if (i < characters.Length) {
						characterThumbs[i].sprite = characters[i].Thumbnail;
						characterThumbs[i].gameObject.SetActive(true);
					} else {
						characterThumbs[i].gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
