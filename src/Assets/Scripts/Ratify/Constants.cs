namespace Ratify
{
	/// <summary>
	/// Ids of the data the code looks up (Database.Get&lt;T&gt;(id)), and the content tags of interview nodes.
	/// </summary>
	public static class Constants
	{
		public static class Stances
		{
			public const int FEDERALIST = 1;
			public const int ANTIFEDERALIST = 2;
		}

		public static class InterviewContexts
		{
			public const int INTRO = 1;
			// Federalist player, ratified
			public const int OUTRO_A = 2;
			// Federalist player, not ratified
			public const int OUTRO_B = 3;
			// Anti-Federalist player, ratified
			public const int OUTRO_C = 4;
			// Anti-Federalist player, not ratified
			public const int OUTRO_D = 5;
		}

		// Graphs in Settings.DynamicNodes
		public static class Interviews
		{
			public const int TERSE_GOODBYES = 1;
			public const int CORDIAL_GOODBYES = 2;
			public const int NEW_QUESTION = 3;
		}

		public static class ContentTags
		{
			public const string QUESTION = "Question";
			public const string GOODBYE = "Goodbye";
			public const string NEW_QUESTION = "NewQuestion";
			public const string DETOUR = "Detour";
			public const string COHERENT_ARGUMENT = "CoherentArgument";
		}

		public static class Modes
		{
			public const int HISTORICAL = 1;
			public const int FREEPLAY = 2;
		}

		public static class StringCollections
		{
			public const int POSITIVE_PAMPHLET_RESPONSES = 1;
			public const int NEUTRAL_PAMPHLET_RESPONSES = 2;
		}

		public static class Characters
		{
			public const int FRIEND = 1;
		}
	}
}
