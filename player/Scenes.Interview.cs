namespace Ratify.Player
{
	public static partial class Scenes
	{
		private static void BuildInterview()
		{
		}

		private static void BuildInterviewUI()
		{
		}
	}
}
