using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// Tuning values of the game.
	/// </summary>
	public class Settings : ScriptableObject
	{
		// Federalist conventions needed to ratify
		[SerializeField]
		private int ratificationThreshold = 9;
		[SerializeField]
		private int statePointWorthFed;
		[SerializeField]
		private int statePointWorthAntiFed;
		[SerializeField]
		private int tokenPointWorth;
		[SerializeField]
		private int starPointWorth;
		// Attitude change per persuasiveness star of the pamphlet
		[SerializeField]
		private float pamphletInfluence;
		// Attitude change from one opponent move
		[SerializeField]
		private float opponentPamphletInfluence;
		[SerializeField]
		private float infoZoomThreshold;
		// Shared interview graphs (goodbyes, new question)
		[SerializeField]
		private Interview[] dynamicNodes = new Interview[0];
		// Resources paths of the player pawn sprites
		[SerializeField]
		private string[] playerPawns = new string[0];

		public int RatificationThreshold
		{
			get { return ratificationThreshold; }
		}
		public int StatePointWorthFed
		{
			get { return statePointWorthFed; }
		}
		public int StatePointWorthAntiFed
		{
			get { return statePointWorthAntiFed; }
		}
		public int TokenPointWorth
		{
			get { return tokenPointWorth; }
		}
		public int StarPointWorth
		{
			get { return starPointWorth; }
		}
		public float PamphletInfluence
		{
			get { return pamphletInfluence; }
		}
		public float OpponentPamphletInfluence
		{
			get { return opponentPamphletInfluence; }
		}
		public float InfoZoomThreshold
		{
			get { return infoZoomThreshold; }
		}
		public Interview[] DynamicNodes
		{
			get { return dynamicNodes; }
		}
		public string[] PlayerPawns
		{
			get { return playerPawns; }
		}
	}
}
