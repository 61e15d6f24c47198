/*
 * Drives the debug console through the same input a player gives. BackQuote summons it, LogButton
 * opens its log panel, and a line typed into InputField runs after a frame. The framerate command
 * sets Application.targetFrameRate, so that value shows whether a command ran. Argument counts,
 * quoting, aliases and the F11 pause are each checked through that value or through the log text.
 */
using Ratify;
using Ratify.Player;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Ratify.Tests
{
	public class DebugConsoleTests
	{
		// The console summoned, its log panel open, the target frame rate at a known value
		private static void Summon()
		{
			Play.Start();
			Play.Do("key BackQuote", "click LogButton");
			// 60 is the baseline a test compares with to see that a command ran nothing.
			Application.targetFrameRate = 60;
		}

		// A line into the console's command field, quotes and all (the player's own 'type' drops quotes)
		private static void Type(string line)
		{
			HostUI.Type(Program.Find("InputField"), line);
			// One frame lets the console take the submitted line before the test asserts.
			Engine.Frame();
		}

		private static string LogText()
		{
			return Program.Find("LogText").GetComponent<Text>().text;
		}

		[Fact]
		public void SummonKeyShowsTheConsoleAndATypedCommandRuns()
		{
			Play.Start();
			Play.Do("key BackQuote", "click LogButton", "type InputField framerate 30");
			Assert.Equal(30, Application.targetFrameRate);

			Debug.LogWarning("seen in the panel");
			Play.Do("type InputField nosuch 1");
			Assert.Contains("seen in the panel", LogText());
			// An unknown command is reported in the same panel that shows Unity's log messages.
			Assert.Contains("nosuch does not exist", LogText());
			Play.Do("click LogButton");
			// Program.Find throws ArgumentException for an object that is not shown, so this
			// proves the panel closed.
			Assert.Throws<System.ArgumentException>(() => Program.Find("LogText"));

			Play.Do("key BackQuote");
			Assert.Throws<System.ArgumentException>(() => Program.Find("InputField"));
		}

		[Fact]
		public void QuotedArgumentStaysOneArgument()
		{
			Summon();
			// The quotes make "framerate 12" one argument, so the alias keeps both words.
			Type("alias go \"framerate 12\"");
			Type("go");
			Assert.Equal(12, Application.targetFrameRate);
		}

		[Fact]
		public void MissingArgumentTakesItsDefault()
		{
			Summon();
			Type("framerate");
			// -1 is Unity's value for the platform's default rate.
			Assert.Equal(-1, Application.targetFrameRate);
		}

		[Fact]
		public void WrongArgumentCountRunsNothing()
		{
			Summon();
			Type("framerate 1 2");
			// The argument count is checked before the command runs, so the rate stays at the
			// baseline.
			Assert.Equal(60, Application.targetFrameRate);
			Assert.Contains("framerate takes 0 to 1 arguments, got 2", LogText());
		}

		[Fact]
		public void AliasRunsItsCommandWithArgumentsUntilCleared()
		{
			Summon();
			Type("alias fr framerate");
			Type("fr 20");
			Assert.Equal(20, Application.targetFrameRate);

			Type("unalias fr");
			Type("fr 25");
			// Once removed, fr is an unknown command, and the rate keeps its last value.
			Assert.Equal(20, Application.targetFrameRate);
			Assert.Contains("fr does not exist", LogText());
		}

		[Fact]
		public void AliasesLoopingBackAreNotFoundInsteadOfResolvedForever()
		{
			Summon();
			Type("alias self self");
			Type("self");
			// An alias that points back to itself, directly or through another alias, is reported
			// as unknown instead of being resolved.
			Assert.Contains("self does not exist", LogText());

			Type("alias ping pong");
			Type("alias pong ping");
			Type("ping 20");
			Assert.Contains("ping does not exist", LogText());
			Assert.Equal(60, Application.targetFrameRate);
			Type("unalias self");
			Type("unalias ping");
			Type("unalias pong");
		}

		[Fact]
		public void PausedGameTakesNoTriggerUntilResumed()
		{
			Play.Start();
			Play.Do("wait 2", "click newButton", "click historicalButton", "click Pawn(Clone)#2", "click confirmButton", "wait 3");
			var session = GameManager.Instance.Session;
			// With the console up, F11 pauses the game, so dragging the player onto the friend
			// starts no interview.
			Play.Do("key BackQuote", "key F11", "drag Player Friend");
			Assert.Null(session.InterviewContext.Value);

			// The second F11 resumes the game, and the same drag now sets the interview context.
			Play.Do("key F11", "drag Player Friend");
			Assert.NotNull(session.InterviewContext.Value);
		}
	}
}
