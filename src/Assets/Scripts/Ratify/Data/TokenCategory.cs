using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// The kind of a token (its icon per tier).
	/// </summary>
	public class TokenCategory : DatabaseObject
	{
		[SerializeField]
		private string displayName;
		[SerializeField]
		private Sprite flatIcon;
		// One per tier
		[SerializeField]
		private Sprite[] tokenIcons = new Sprite[0];

		public string DisplayName
		{
			get { return displayName; }
		}
		public Sprite FlatIcon
		{
			get { return flatIcon; }
		}
		public Sprite[] TokenIcons
		{
			get { return tokenIcons; }
		}
	}
}
