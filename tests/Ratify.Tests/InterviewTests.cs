/*
 * Plays interviews through the UI, and also inspects the graph that InterviewController builds
 * from interview data. Interview() saves a generated session set to the Interview phase and
 * resumes it as a saved game. Options are then chosen by their text, and tokens are dragged by the
 * names that Program.List shows. Screen() captures that listing, and FrontendTests uses it too.
 * One test reaches BuildGraphFrom by reflection, and another reaches a StateEvent's private
 * OnEvent field.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using FenbeTra;
using Ratify.Data;
using Ratify.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Ratify.Tests
{
	public class InterviewTests
	{

		/// <summary>A new game saved, then resumed in an interview as a saved game resumes, holding the given tokens.</summary>
		private static Session Interview(string context, params string[] tokens)
		{
			Play.Start(Play.Alice);
			Play.Do("wait 2");
			var game = GameManager.Instance;
			var session = game.GenerateNewGame(game.Database.Get<Mode>(Constants.Modes.HISTORICAL));
			session.Phase = GamePhase.Interview;
			session.InterviewContext.Value = Resources.Load<InterviewContext>("Data/InterviewContexts/" + context);
			foreach (var token in tokens)
			{
				// Tokens are added straight to the session, so they are held but not counted as
				// acquired.
				session.Tokens.Add(new TokenMemento { Data = { Value = Resources.Load<Data.Token>("Data/Tokens/" + token) } });
			}
			// The session is saved first so that ContinueGame below resumes it the way a saved
			// game resumes.
			game.StartCoroutine(UnityEngine.Object.FindObjectOfType<braneVan.SaveManager>().NewGame(session, new braneVan.Ref<bool>()));
			Play.Do("wait 1");
			game.ContinueGame(session);
			Play.Do("wait 3");
			return session;
		}

		/// <summary>What 'list' prints.</summary>
		internal static string Screen()
		{
			var old = Console.Out;
			var text = new StringWriter();
			// List writes to Console.Out, so Out is swapped for a StringWriter and put back
			// afterwards.
			Console.SetOut(text);
			Program.List();
			Console.SetOut(old);
			return text.ToString();
		}

		/// <summary>Clicks the option whose text (as listed) holds one of the words ("a|b").</summary>
		private static void Choose(string words)
		{
			// Any of the "|"-separated words may match, but only texts under an object named
			// Choice... count; First throws if none match. The click goes to that parent, followed
			// by a wait of 1.5.
			var text = UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().First(x => words.Split('|').Any(x.text.Contains) && x.transform.parent.name.StartsWith("Choice"));
			Play.Do("click " + text.transform.parent.name, "wait 1.5");
		}

		/// <summary>The name by which 'list' shows the token with this display name.</summary>
		private static string Token(string displayName)
		{
			// Substring(8) skips the eight characters of "[world] "; the rest is a list of entries
			// joined by ", ".
			var world = Screen().Split('\n').First(x => x.StartsWith("[world]")).Substring(8).Split(", ");
			// Takes the entry that ends in the display name in parentheses and returns its first
			// word, the listed name; for example, "X (Weak Confederation)" gives "X".
			return world.First(x => x.EndsWith("(" + displayName + ")")).Split(' ')[0];
		}

		private static string[] Options()
		{
			return UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Where(x => x.transform.parent.name.StartsWith("Choice")).Select(x => x.text).ToArray();
		}

		private static bool Open(string screen)
		{
			return UIDirectory.Instance.Get(screen).IsOpen;
		}

		[Fact]
		public void AnInterviewAwardsAndUnlocksByTokensThenGoesBackToTheMapSaved()
		{
			var session = Interview("PieterVanDyke", "NoBillOfRights", "WeakConfederation");
			Assert.Contains("Captain! Might I have a word", Screen());
			Choose("Captain");
			Assert.Equal(3, Options().Length);

			// A detour shows the deposit for a token held; a wrong token is handed back
			Choose("sailing");
			Assert.Contains("text Deposit1#2: No Bill of Rights", Screen());
			Play.Do("drag " + Token("Weak Confederation") + " Deposit1#2", "wait 1");
			Assert.DoesNotContain("what stops one branch", Screen());
			// A wrong token unlocks nothing and is handed back, so the tray still holds both
			// starting tokens.
			Assert.Equal(2, UnityEngine.Object.FindObjectOfType<TokenTray>().GetTokens().Length);

			Play.Do("hold " + Token("No Bill of Rights"));
			Assert.True(Open("TokenInspector"));
			Play.Do("drag " + Token("No Bill of Rights") + " Deposit1#2", "wait 1");
			Choose("what stops one branch");

			// The award: the tutorial, then the token taken to the tray
			Play.Do("click Award1", "click nextButton", "click nextButton", "click nextButton", "wait 2");
			Assert.Contains("text tokenName: Checks and Balances", Screen());
			Play.Do("drag " + Token("Checks and Balances") + " Tray", "wait 2");
			Assert.False(Open("TokenAward"));
			Assert.Equal(3, UnityEngine.Object.FindObjectOfType<TokenTray>().GetTokens().Length);
			// The starting tokens were not counted, so the award is the only acquired token.
			Assert.Equal(1, session.GetTotalTokensAquired());

			Play.Do("click chatLogButton");
			// the transcript in the order said: each line of the player's answered by the character's
			Assert.Matches(@"text You\(Clone\): Captain! Might I have a word.*\n *text Them\(Clone\): .*\n *text You\(Clone\)#2: ", Screen());
			Play.Do("click closeButton", "wait 1");

			// Records the save's write time before the goodbye; a later time afterwards proves
			// that going back to the map saved again.
			var saved = File.GetLastWriteTimeUtc(Path.Combine(Play.Server, "alice", "save.txt"));
			Choose("Good day|grateful|helpful|Farewell|thank|Thank");
			Play.Do("wait 4");
			Assert.Equal(1, session.InterviewsCompleted);
			Assert.Equal(3, session.Tokens.Count);
			Assert.True(SceneManager.GetSceneByName("Map").isLoaded);
			Assert.True(File.GetLastWriteTimeUtc(Path.Combine(Play.Server, "alice", "save.txt")) > saved);
		}

		[Fact]
		public void AnAwardedTokenFromThePoolWaitsForOneSheenAtATime()
		{
			Interview("Intro");
			Choose("What news");
			Choose("Why do some");
			// the click alone, before the token's first sheen ends and its handlers let go
			UnityEngine.StandIn.HostUI.Click(Program.Find("Award1"));
			var sheen = StateEvent.Find(Kit.Get<Animator>(UnityEngine.Object.FindObjectOfType<Ratify.Token>(), "sheenEffect"), "Complete");
			// OnEvent is private; its invocation list must hold exactly one handler.
			Assert.Single(((Delegate)typeof(StateEvent).GetField("OnEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sheen)).GetInvocationList());
		}

		[Fact]
		public void TheGraphLinksQuestionsGoodbyesNewQuestionsAndLocksFollowUps()
		{
			Play.Start();
			var interview = Resources.Load<Data.Interview>("Data/Interviews/PieterVanDyke");
			var controller = new GameObject().AddComponent<InterviewController>();
			var graph = typeof(InterviewController).GetMethod("BuildGraphFrom", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, new object[] { interview });
			// Reads a member as a property when one of that name exists, and as a field otherwise.
			Func<object, string, object> get = (o, name) => o.GetType().GetProperty(name) != null ? o.GetType().GetProperty(name).GetValue(o) : o.GetType().GetField(name).GetValue(o);
			// A node with no connections gives an empty array instead of null.
			Func<object, object[]> links = n => ((IEnumerable)graph.GetType().GetMethod("GetConnections").Invoke(graph, new[] { n }) ?? new object[0]).Cast<object>().ToArray();
			Func<object, int> id = n => ((InterviewNode)get(n, "Action")).Id;
			var nodes = ((IEnumerable)get(graph, "Nodes")).Cast<object>().ToArray();
			var root = get(graph, "Root");

			Assert.Equal(interview.Root, get(root, "Action"));
			// The root opens on three questions; the ids are sorted, so their link order is not
			// checked.
			Assert.Equal(new[] { 1103, 1105, 1107 }, links(root).Select(id).OrderBy(x => x));
			Func<int, object> node = i => nodes.First(n => id(n) == i);
			// A coherent argument: cordial goodbye + new question; a detour: the locked follow-up, a terse goodbye + new question
			Assert.Equal(new[] { 2, 3 }, links(node(1103)).Select(n => ((Data.Interview)get(n, "Interview")).Id).OrderBy(x => x));
			// Unsorted, a detour links in order to interviews 11, 1 and 3; the last of these is
			// the new question.
			Assert.Equal(new[] { 11, 1, 3 }, links(node(1107)).Select(n => ((Data.Interview)get(n, "Interview")).Id));
			Assert.True((bool)get(node(1109), "IsLocked"));
			Assert.False((bool)get(node(1103), "IsLocked"));
			var newQuestion = links(node(1107)).Last();
			Assert.True(((ActionNode)get(newQuestion, "Action")).HasTag(Constants.ContentTags.NEW_QUESTION));
			// The new question links back to the same three questions as the root.
			Assert.Equal(new[] { 1103, 1105, 1107 }, links(newQuestion).Select(id).OrderBy(x => x));
		}

		[Fact]
		public void NewQuestionsStopAtTheBranchLimitAndLinksOpenTheGlossary()
		{
			var session = Interview("Intro");
			Choose("What news");
			// The link numbered 3 opens the glossary at entry 3, whose term the screen then shows.
			Play.Do("link response 3");
			Assert.True(Open("Glossary"));
			Assert.Contains(GameManager.Instance.Strings.Get("Glossary/3/Term"), Screen());
			Play.Do("click overlayCloseButton", "click chatLogButton", "link Them(Clone) 3");
			Assert.True(Open("Glossary"));
			Play.Do("click overlayCloseButton", "click closeButton");

			Choose("Why do some");
			// The first award here still has three tutorial pages.
			Play.Do("click Award1", "click nextButton", "click nextButton", "click nextButton", "wait 2", "drag Token(Clone) Tray", "wait 2");
			// Two options remain, one of them the way to a new question.
			Assert.Equal(2, Options().Length);
			Choose("May I ask|another question");
			// the question asked is marked (not available)
			Assert.False(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().First(x => x.name.StartsWith("Choice") && x.GetComponentInChildren<TMPro.TMP_Text>().text.Contains("Why do some")).interactable);
			Choose("Why do others");
			// The second award goes without the tutorial pages.
			Play.Do("click Award1", "wait 2", "drag Token(Clone) Tray", "wait 2");
			// After two questions only one option is left, so the branch limit ends the new
			// questions.
			Assert.Single(Options());
			Assert.Equal(2, session.GetTotalTokensAquired());
		}
	}
}
