/*
 * Checks the teacher-tool connection: which games are saved, how a save reads back, that a damaged
 * save is not loaded, and the disconnection screens for a new game, for continuing and for
 * voice-over. Tests write settings.json into Play.Server to switch the user and online state, and
 * Restart keeps that folder, so saves and stats carry across restarts. Coroutines run on the
 * GameManager with a one-second wait, while the voice-over test waits in real time for HTTP
 * answers. Same compares the saved session with the reloaded one, field by field, through
 * reflection.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using braneVan;
using Ratify.Data;
using Ratify.Player;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Ratify.Tests
{
	/// <summary>The teacher-tool connection: WebManager and SaveManager as the game calls them, on the server's stand-in.</summary>
	public class WebTests
	{
		/// <summary>
		/// The same path from title to map as in MapTests, with the second pawn chosen.
		/// </summary>
		private static readonly string[] NewGame = { "wait 2", "click newButton", "click historicalButton", "click confirmButton", "click Pawn(Clone)#2", "click confirmButton", "wait 3" };

		private static void Settings(string user, bool online)
		{
			// Overwrites the settings in place; a later step already sees the change, as when
			// NewGame after going offline shows the disconnected screen without a restart.
			File.WriteAllText(Path.Combine(Play.Server, "settings.json"), "{\"user\": \"" + user + "\", \"online\": " + (online ? "true" : "false") + "}");
		}

		/// <summary>
		/// Alice's save sits in a folder named after the user.
		/// </summary>
		private static string SaveFile { get { return Path.Combine(Play.Server, "alice", "save.txt"); } }

		private static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		private static void Restart()
		{
			Play.Restart();
			Play.Do("wait 2");
		}

		private static void Run(IEnumerator routine)
		{
			GameManager.Instance.StartCoroutine(routine);
			Play.Do("wait 1");
		}

		private static bool Shows<T>(string part) where T : Component
		{
			// True when the named child of the first T found is active.
			return Kit.Get<GameObject>(Find<T>(), part).activeSelf;
		}

		[Fact]
		public void AnonymousGamesAreNotKeptSignedInGamesAre()
		{
			Play.Start();
			Play.Do(NewGame);
			Assert.True(SceneManager.GetSceneByName("Map").isLoaded);
			// Anonymous play writes no save anywhere under the folder, and the restarted title
			// then offers no continue button.
			Assert.Empty(Directory.GetFiles(Play.Server, "save.txt", SearchOption.AllDirectories));
			Restart();
			Assert.Equal("Anonymous User", Find<WebManager>().UserDisplayName);
			Assert.Throws<ArgumentException>(() => Program.Find("continueButton"));

			Settings("alice", true);
			Restart();
			Play.Do(NewGame);
			Assert.True(File.Exists(SaveFile));
			Restart();
			Assert.Equal("alice", Find<WebManager>().UserDisplayName);
			Program.Find("continueButton");
		}

		[Fact]
		public void SavedSessionReadsBackEqualAndSavesCommitStats()
		{
			Play.Start(Play.Alice);
			Play.Do("wait 2");
			GameManager.Instance.enabled = false; // keeps the session's play time still
			var session = GameManager.Instance.GenerateNewGame(GameManager.Instance.Database.Get<Mode>(Constants.Modes.HISTORICAL));
			session.Phase = GamePhase.CreatePamphlet;
			session.Customization.PlayerPawnIndex = 3;
			session.Round = 2;
			session.Playtime = 81.5f;
			session.NeutralResponsesUsed.Add(4);
			// Receives the coroutine's success flag, which the assertion then reads as a bool.
			var ok = new Ref<bool>();
			Run(Find<SaveManager>().NewGame(session, ok));
			Assert.True(ok);

			// a scene change saves and commits the stats set meanwhile
			Find<WebManager>().SetStat("best_press_range", 4);
			Run(GameManager.Instance.SaveGame());
			Assert.Contains("\"best_press_range\":4", File.ReadAllText(Path.Combine(Play.Server, "alice", "stats.json")));

			Restart();
			// After the restart, the cached save must match the session that was written, asset
			// references included by type and name.
			Same(session, Find<SaveManager>().CachedSave, "Session");
		}

		[Fact]
		public void DamagedSaveDoesNotLoad()
		{
			Play.Start(Play.Alice);
			Play.Do(NewGame);
			// Dropping the first 8 characters damages the file, and the restarted game must then
			// hold no cached save.
			File.WriteAllText(SaveFile, File.ReadAllText(SaveFile).Substring(8));
			Restart();
			Assert.Null(Find<SaveManager>().CachedSave);
		}

		[Fact]
		public void NewGameWhileUnreachableRetriesOnceBack()
		{
			Play.Start(Play.Alice);
			// Going offline after the start makes the new game's save fail, so DisconnectedNewUI
			// appears; a retry while still offline shows failedContent.
			Settings("alice", false);
			Play.Do(NewGame);
			Assert.NotNull(Find<DisconnectedNewUI>());
			Play.Do("click retryButton");
			Assert.True(Shows<DisconnectedNewUI>("failedContent"));

			Settings("alice", true);
			// Back online, a single retry saves the game, closes the screen and loads the map.
			Play.Do("click retryButton", "wait 3");
			Assert.Null(Find<DisconnectedNewUI>());
			Assert.True(File.Exists(SaveFile));
			Assert.True(SceneManager.GetSceneByName("Map").isLoaded);
		}

		[Fact]
		public void NewGameWhileUnreachableLogsOutAndPlaysAnonymously()
		{
			Play.Start(Play.Alice);
			Settings("alice", false);
			Play.Do(NewGame);
			// Logging out from the disconnected screen continues anonymously: the user is not
			// logged in, no save is written, and the map loads.
			Play.Do("click logoutButton", "wait 3");
			Assert.Equal(WebManager.LoginStatus.NotLoggedIn, Find<WebManager>().UserStatus);
			Assert.False(File.Exists(SaveFile));
			Assert.True(SceneManager.GetSceneByName("Map").isLoaded);
		}

		[Fact]
		public void ContinueWhileUnreachableOffersTheLocalCopy()
		{
			Play.Start(Play.Alice);
			Play.Do(NewGame);
			Restart();
			Settings("alice", false);
			Play.Do("click continueButton", "wait 1");
			Assert.NotNull(Find<DisconnectedLoadUI>());
			// The screen must show the save's Timestamp, read as a UTC file time and formatted
			// with DateTime.ToString.
			var time = DateTime.FromFileTimeUtc(Find<SaveManager>().CachedSave.Timestamp).ToString();
			Assert.Equal(time, Kit.Get<UnityEngine.UI.Text>(Find<DisconnectedLoadUI>(), "timestampText").text);

			Play.Do("click localSaveButton", "wait 3");
			// The local copy becomes the live session as the same object, not as a copy.
			Assert.Same(Find<SaveManager>().CachedSave, GameManager.Instance.Session);
			Assert.True(SceneManager.GetSceneByName("Map").isLoaded);
		}

		[Fact]
		public void VoiceOverRetryFetchesItsUrl()
		{
			Engine.Reset();
			DisconnectedVoiceOverUI ui = null;
			// No game runs here; only a scene holding the voice-over screen is built, and each of
			// its three events writes its own word into result.
			Engine.BuildScene("VoiceOver", () => ui = new GameObject("DisconnectedVoiceOver").AddComponent<DisconnectedVoiceOverUI>());
			string result = null;
			ui.OnReconnected.AddListener(() => result = "reconnected");
			ui.OnCancel.AddListener(() => result = "cancel");
			Kit.Get<UnityEvent>(ui, "onReconnectFailed").AddListener(() => result = "failed");

			// A port just found free has no listener, so this retry must fail and the screen must
			// stay up.
			ui.SetRetryURL("http://127.0.0.1:" + FreePort() + "/");
			ui.RetryConnection();
			WaitFor(() => result != null);
			Assert.Equal("failed", result);
			Assert.True(ui.gameObject.activeSelf);

			int port = FreePort();
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// Answers a single request with an empty response; the retry must then report
			// reconnected and hide the screen.
			Task.Run(() => listener.GetContext().Response.Close());
			result = null;
			ui.SetRetryURL("http://127.0.0.1:" + port + "/");
			ui.RetryConnection();
			WaitFor(() => result != null);
			listener.Stop();
			Assert.Equal("reconnected", result);
			Assert.False(ui.gameObject.activeSelf);

			// OnCancel is raised at once, with no frame needed.
			ui.ContinueWithoutVO();
			Assert.Equal("cancel", result);
		}

		// Frames in real time, as WWW answers on its own thread
		private static void WaitFor(Func<bool> done)
		{
			// At most 500 rounds of 10 ms plus one frame, about five seconds, before the final
			// assertion fails.
			for (int i = 0; i < 500 && !done(); i++)
			{
				Thread.Sleep(10);
				Engine.Frame();
			}
			Assert.True(done());
		}

		private static int FreePort()
		{
			// Port 0 lets the system pick a free port, and stopping the listener at once frees it
			// for the caller.
			var socket = new TcpListener(IPAddress.Loopback, 0);
			socket.Start();
			int port = ((IPEndPoint)socket.LocalEndpoint).Port;
			socket.Stop();
			return port;
		}

		// Equal field by field, down through lists and nested mementos; assets (loaded anew after a restart) by type and name
		private static void Same(object a, object b, string path)
		{
			if (a is UnityEngine.Object)
			{
				Assert.True(b != null && a.GetType() == b.GetType() && ((UnityEngine.Object)a).name == ((UnityEngine.Object)b).name, path);
				return;
			}
			// Nulls, strings, primitives and enums compare with Equals; when only one side is
			// null, this fails and reports the path.
			if (a == null || b == null || a is string || a.GetType().IsPrimitive || a.GetType().IsEnum)
			{
				Assert.True(Equals(a, b), path + ": " + a + " / " + b);
				return;
			}
			// Lists must match in length, and then each element is compared in order, with its
			// index added to the path.
			var list = a as IList;
			if (list != null)
			{
				Assert.Equal(list.Count, ((IList)b).Count);
				for (int i = 0; i < list.Count; i++)
				{
					Same(list[i], ((IList)b)[i], path + "[" + i + "]");
				}
				return;
			}
			Assert.Equal(a.GetType(), b.GetType());
			// Walks every class up the hierarchy; DeclaredOnly keeps each level to its own fields,
			// so none is visited twice, and private fields are included.
			for (var type = a.GetType(); type != null; type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Same(field.GetValue(a), field.GetValue(b), path + "." + field.Name);
				}
			}
		}
	}
}
