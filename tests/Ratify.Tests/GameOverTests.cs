using System.IO;
using System.Runtime.CompilerServices;
using FenbeTra;
using Ratify.Player;
using TMPro;
using Xunit;

namespace Ratify.Tests
{
	public class GameOverTests
	{
		private static string Settings(bool online)
		{
			return "{\"user\": \"alice\", \"online\": " + (online ? "true" : "false") + "}";
		}

		private static string Completed
		{
			get { return Path.Combine(Play.Server, "alice", "completed.txt"); }
		}

		private static string Text(string name)
		{
			return Program.Find(name).GetComponent<TMP_Text>().text;
		}

		/// <summary>Signed in, continues from the title the prepared save of a game saved at its outro (Saves/Finished.json: every
		/// state decided, the friend's outro interview to play).</summary>
		private static void ContinueFinishedGame([CallerFilePath] string here = null)
		{
			Play.Start(Settings(true));
			Directory.CreateDirectory(Path.Combine(Play.Server, "alice"));
			// CallerFilePath fills in this source file's path at compile time, so Saves is found
			// beside the tests wherever they run.
			File.Copy(Path.Combine(Path.GetDirectoryName(here), "Saves", "Finished.json"), Path.Combine(Play.Server, "alice", "save.txt"));
			// The restart lets the title find the copied save.
			Play.Restart();
			Play.Do("wait 2", "click continueButton", "wait 3");
		}

		/// <summary>The outro's two lines: the news, then goodbye, which loads the game-over screen.</summary>
		private static void SayGoodbye()
		{
			Play.Do("click Choice1", "click Choice1", "wait 3");
		}

		[Fact]
		public void GameOverShowsTheResultsAndCompletesTheGame()
		{
			ContinueFinishedGame();
			SayGoodbye();
			Assert.True(UIDirectory.Instance.Get("GameOver").IsOpen);
			// The two counts, 10 and 3, cover all 13 states.
			Assert.Equal("10", Text("federalistCount"));
			Assert.Equal("3", Text("antifederalistCount"));
			// Each completed.txt line is a timestamp, a tab, then the score, so this finds a score
			// of 3450.
			Assert.Contains("\t3450", File.ReadAllText(Completed));
			Assert.False(File.Exists(Path.Combine(Play.Server, "alice", "save.txt")));

			Play.Do("click certificateButton");
			Assert.True(UIDirectory.Instance.Get("Certificate").IsOpen);
			Assert.Equal("5", Text("GovernmentAcquired"));
			Assert.Equal("11/15", Text("persuasivenessField"));
			// The certificate hides its print button, so Find throws.
			Assert.Throws<System.ArgumentException>(() => Program.Find("printButton"));

			Play.Do("click backButton", "click titlescreenButton", "wait 3");
			Assert.True(UIDirectory.Instance.Get("Titlescreen").IsOpen);
		}

		[Fact]
		public void OfflineTheDisconnectedScreenRetriesUntilTheServerIsBack()
		{
			ContinueFinishedGame();
			// The test goes offline only after continuing, so only the completion upload fails.
			File.WriteAllText(Path.Combine(Play.Server, "settings.json"), Settings(false));
			SayGoodbye();
			var disconnected = UIDirectory.Instance.Get("DisconnectedUpload").gameObject;
			Assert.True(disconnected.activeSelf);

			Play.Do("click retryButton", "wait 1");
			Assert.True(disconnected.activeSelf);
			// Still offline, the retry fails and no score is written.
			Assert.False(File.Exists(Completed));

			File.WriteAllText(Path.Combine(Play.Server, "settings.json"), Settings(true));
			Play.Do("click retryButton", "wait 1");
			Assert.False(disconnected.activeSelf);
			Assert.Contains("\t3450", File.ReadAllText(Completed));
		}
	}
}
