/*
 * Copies a character's name, occupation and location strings into three text labels on each
 * Refresh call.
 */
using TMPro;
using UnityEngine;

namespace Ratify.UI {
	public class Nameplate : MonoBehaviour {
		[SerializeField] private TextMeshProUGUI characterName;
		[SerializeField] private TextMeshProUGUI occupation;
		[SerializeField] private TextMeshProUGUI location;

		public void Refresh(string characterName, string occupation, string location) {
			this.characterName.text = characterName;
			this.occupation.text = occupation;
			this.location.text = location;
		}
	}
}
