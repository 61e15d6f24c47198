/*
 * Holds a read-only data asset for one side. Its inspector-set fields are only exposed through
 * getters. Code tells the sides apart by the inherited Id compared with Constants.Stances.
 * PlayerNames is indexed by the session's PlayerNameIndex to give the pen name shown on the
 * pamphlet.
 */
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A side of the debate: Federalist or Anti-Federalist.
	/// </summary>
	public class Stance : DatabaseObject
	{
		[SerializeField]
		private string displayName;
		[SerializeField]
		private string description;
		[SerializeField]
		private Sprite icon;
		/// <summary>
		/// The creator's chosen name index must be in range of this collection's strings.
		/// </summary>
		[SerializeField]
		private StringCollection playerNames;
		[SerializeField]
		private string resultSlug;
		[SerializeField]
		private string resultMessage;
		[SerializeField]
		private string resultDescription;
		[SerializeField]
		private string victoryMessage;
		[SerializeField]
		private string defeatMessage;

		public string DisplayName
		{
			get { return displayName; }
		}
		public string Description
		{
			get { return description; }
		}
		public Sprite Icon
		{
			get { return icon; }
		}
		public StringCollection PlayerNames
		{
			get { return playerNames; }
		}
		public string ResultSlug
		{
			get { return resultSlug; }
		}
		public string ResultMessage
		{
			get { return resultMessage; }
		}
		public string ResultDescription
		{
			get { return resultDescription; }
		}
		public string VictoryMessage
		{
			get { return victoryMessage; }
		}
		public string DefeatMessage
		{
			get { return defeatMessage; }
		}
	}
}
