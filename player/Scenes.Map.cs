namespace Ratify.Player
{
	public static partial class Scenes
	{
		private static void BuildMap()
		{
		}

		private static void BuildMapUI()
		{
		}
	}
}
