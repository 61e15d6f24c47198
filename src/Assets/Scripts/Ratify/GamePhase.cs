namespace Ratify
{
	/// <summary>
	/// Where a game stands; saved in the Session. A new game starts in FriendIntro.
	/// </summary>
	public enum GamePhase
	{
		FriendIntro,
		NewTurn,
		Interview,
		CreatePamphlet,
		DistributePamplet,
		NewRound
	}
}
