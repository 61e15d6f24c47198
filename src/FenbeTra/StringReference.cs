using Ratify;
using TMPro;
using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// Fills its text from the game's string table.
	/// </summary>
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class StringReference : MonoBehaviour
	{
		[SerializeField]
		private string key = string.Empty;

		public string Key
		{
			get { return key; }
			set { key = value; }
		}

		/// <summary>
		/// Setting Key does not change the text; it only changes when this runs.
		/// </summary>
		public void Refresh()
		{
			GetComponent<TextMeshProUGUI>().text = GameManager.Instance.Strings.Get(key);
		}
	}
}
