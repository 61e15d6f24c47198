using System.Collections.Generic;
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A piece of evidence or argument, earned in interviews and printed in the pamphlet.
	/// </summary>
	public class Token : DatabaseObject
	{
		[SerializeField]
		private string displayName;
		[SerializeField]
		private string description;
		[SerializeField]
		private TokenCategory category;
		[SerializeField]
		private Stance stance;
		// Public reactions to the pamphlet
		[SerializeField]
		private string[] pamphletResponse = new string[0];
		// Pamphlet article title and text, one per tier
		[SerializeField]
		private string[] copyTitles = new string[0];
		[SerializeField]
		private string[] copy = new string[0];

		public string DisplayName
		{
			get { return displayName; }
		}
		public string Description
		{
			get { return description; }
		}
		public TokenCategory Category
		{
			get { return category; }
		}
		public Stance Stance
		{
			get { return stance; }
		}
		public IEnumerable<string> PamphletResponse
		{
			get { return pamphletResponse; }
		}

		public string GetCopy(int tier)
		{
			return copy[tier];
		}

		public string GetCopyTitle(int tier)
		{
			return copyTitles[tier];
		}
	}
}
