using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using FenbeTra;
using Ratify.Player;
using Xunit;

namespace Ratify.Tests
{
	public class WholeGameTests
	{
		/// <summary>The commands of the example game (player/examples/whole-game.txt), as the player reads them.</summary>
		internal static string[] Example([CallerFilePath] string here = null)
		{
			// CallerFilePath gives this source file's path, so the example is found relative to
			// the test sources and not the working folder.
			return File.ReadAllLines(Path.Combine(Path.GetDirectoryName(here), "..", "..", "player", "examples", "whole-game.txt"))
				.Select(x => x.Trim()).Where(x => x.Length > 0 && !x.StartsWith("#")).ToArray();
		}

		/// <summary>The example game (player/examples/whole-game.txt) typed as the player reads it, through every real hand-off:
		/// title, map, interviews, editorials, presses, conventions, the final vote, the outro, game over, the title again.</summary>
		[Fact]
		public void TheExampleGamePlaysFromANewGameToTheGameOverScreen()
		{
			Play.Start(Play.Alice);
			Session ended = null;
			foreach (var line in Example())
			{
				Program.Execute(line);
				// The session is taken the first time GameOver is open, because the game goes on
				// to the title before the commands run out.
				if (ended == null && UIDirectory.Instance.Exists("GameOver") && UIDirectory.Instance.Get("GameOver").IsOpen)
				{
					ended = GameManager.Instance.Session;
				}
			}

			Assert.NotNull(ended);
			// All 13 states are decided.
			Assert.Equal(13, ended.States.Count(x => x.FinalStance.Value != null));
			Assert.True(ended.HasGameEndedEarly);
			string alice = Path.Combine(Play.Server, "alice");
			// The score follows a tab in the completed record.
			Assert.Contains("\t" + ended.Score, File.ReadAllText(Path.Combine(alice, "completed.txt")));
			// A finished game leaves no save to continue.
			Assert.False(File.Exists(Path.Combine(alice, "save.txt")));
			var stats = File.ReadAllText(Path.Combine(alice, "stats.json"));
			Assert.All(new[] { "token_obtained3", "best_press_range", "states_ratified_as_fed" }, x => Assert.Contains(x, stats));
			Assert.True(UIDirectory.Instance.Get("Titlescreen").IsOpen);
		}
	}
}
