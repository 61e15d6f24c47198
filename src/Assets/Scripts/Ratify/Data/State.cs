using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A state (or territory) of the map.
	/// </summary>
	public class State : DatabaseObject
	{
		[SerializeField]
		private string displayName;
		[SerializeField]
		private string abbreviation;
		[SerializeField]
		private Sprite thumbnail;
		// Interview backdrop scenes, indexed by LocationType
		[SerializeField]
		private string[] backgroundScenes = new string[0];
		// Town names, indexed by LocationType
		[SerializeField]
		private string[] locationNames = new string[0];

		public string DisplayName
		{
			get { return displayName; }
		}
		public string Abbreviation
		{
			get { return abbreviation; }
		}
		public Sprite Thumbnail
		{
			get { return thumbnail; }
		}
		public string[] BackgroundScenes
		{
			get { return backgroundScenes; }
		}

		public string GetLocationName(LocationType type, bool includeState)
		{
			string location = locationNames[(int)type];
			return includeState ? location + ", " + displayName : location;
		}
	}
}
