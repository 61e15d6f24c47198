namespace Ratify.Player
{
	public static partial class Scenes
	{
		private static void BuildGameOver()
		{
		}
	}
}
