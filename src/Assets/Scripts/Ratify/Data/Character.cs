using System.Collections.Generic;
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A person the player may interview.
	/// </summary>
	public class Character : DatabaseObject
	{
		public enum Expression
		{
			Neutral,
			Happy,
			Sad,
			Angry
		}

		[SerializeField]
		private string displayName;
		[SerializeField]
		private string occupation;
		[SerializeField]
		private LocationType locationType;
		[SerializeField]
		private Sprite thumbnail;
		// Resources path of the map sprite
		[SerializeField]
		private string mapPawn;
		// Asset path of the interview puppet prefab ("Assets/Resources/....prefab")
		[SerializeField]
		private string prefab;
		// States where the character may appear
		[SerializeField]
		private State[] states = new State[0];

		public string DisplayName
		{
			get { return displayName; }
		}
		public string Occupation
		{
			get { return occupation; }
		}
		public LocationType LocationType
		{
			get { return locationType; }
		}
		public Sprite Thumbnail
		{
			get { return thumbnail; }
		}
		public string MapPawn
		{
			get { return mapPawn; }
		}
		public string Prefab
		{
			get { return prefab; }
		}
		public IEnumerable<State> States
		{
			get { return states; }
		}
	}
}
