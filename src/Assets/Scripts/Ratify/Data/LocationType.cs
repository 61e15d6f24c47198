namespace Ratify.Data
{
	/// <summary>
	/// Where in a state a character is met: selects the backdrop scene and the map slot.
	/// </summary>
	public enum LocationType
	{
		City,
		Town,
		Farm
	}
}
