/*
 * Colours TextMeshPro link tags in a text and, when a link is clicked, opens the Glossary panel at
 * that link's term. A static flag shared by every linker turns links on or off, and setting it
 * raises OnLinksToggled. Each linker listens to that event from Awake until OnDestroy and answers
 * by re-running RefreshLinks, which adds or strips the colour tags.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ratify.UI {
	public class GlossaryLinker : MonoBehaviour, IPointerClickHandler {
		public static System.Action<bool> OnLinksToggled;

		public static bool LinksEnabled {
			get {
				return linksEnabled;
			}
			set {
				linksEnabled = value;
				if (OnLinksToggled != null) {
					OnLinksToggled(value);
				}
			}
		}
		
		[Header("Dependencies")]
		[SerializeField] private TextMeshProUGUI content;
		
		[Header("Settings")]
		[SerializeField] private Color linkColor = Color.blue;

		private static bool linksEnabled = true;

		private void Reset() {
			content = GetComponent<TextMeshProUGUI>();
		}

		private void Awake() {
			OnLinksToggled += HandleGlossaryLinksEnabled;
		}

		private void OnEnable() {
			RefreshLinks();
		}

		private void OnDestroy() {
			OnLinksToggled -= HandleGlossaryLinksEnabled;
		}

		private void HandleGlossaryLinksEnabled(bool enabled) {
			RefreshLinks();
		}

		public void OnPointerClick(PointerEventData eventData) {
			if (!LinksEnabled) {
				return;
			}
			// Returns -1 when the pointer is over no link; the link id text must parse as an
			// integer, or int.Parse throws.
			var linkedIndex = TMP_TextUtilities.FindIntersectingLink(this.content, Input.mousePosition, eventData.enterEventCamera);
			if (linkedIndex == -1) {
				return;
			}
			var linkInfo = this.content.textInfo.linkInfo[linkedIndex];
			var linkID = this.content.text.Substring(linkInfo.linkIdFirstCharacterIndex, linkInfo.linkIdLength);
			var glossary = FenbeTra.UIDirectory.Instance.Get("Glossary");
			glossary.GetComponent<Glossary>().SetTerm(int.Parse(linkID));
			glossary.Open();
		}

		public void RefreshLinks() {
			if (string.IsNullOrEmpty(content.text)) {
				return;
			}
			
			const string linkOpen = "<link=";
			const string linkClose = "</link>";
			var colorOpen = $"<color=#{ColorUtility.ToHtmlStringRGB(linkColor)}>";
			var colorClose = $"</color>";

			if (LinksEnabled) {
				// Links coloured by an earlier refresh keep their one colour tag
				if (content.text.Contains(colorOpen + linkOpen)) {
					return;
				}
				// Example with the default blue: "<link=5>Tax</link>" becomes
				// "<color=#0000FF><link=5>Tax</link></color>".
				content.text = content.text.Replace(linkOpen, colorOpen + linkOpen);
				content.text = content.text.Replace(linkClose, linkClose + colorClose);
			} else {
				// Stripping matches only the current linkColor, so tags added under a different
				// colour stay in the text.
				content.text = content.text.Replace(colorOpen + linkOpen, linkOpen);
				content.text = content.text.Replace(linkClose + colorClose, linkClose);
			}
		}
	}
}
