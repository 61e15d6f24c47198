/*
 * Fills one chat log row with a character's name, occupation, thumbnail and location; the location
 * name is looked up in the passed State from the character's LocationType.
 */
using FenbeTra;
using TMPro;
using Ratify.Data;
using Ratify.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI {
	public class ChatLogEntry : MonoBehaviour {
		[SerializeField] private TextMeshProUGUI characterName;
		[SerializeField] private TextMeshProUGUI characterOccupation;
		[SerializeField] private TextMeshProUGUI characterLocation;
		[SerializeField] private Image characterThumb;
		
		public void SetContent(Character character, Data.State location) {
			characterName.text = character.DisplayName;
			characterOccupation.text = character.Occupation;
			characterLocation.text = location.GetLocationName(character.LocationType, true);
			characterThumb.sprite = character.Thumbnail;
		}
	}
}
