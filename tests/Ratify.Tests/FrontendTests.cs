using braneVan;
using FenbeTra;
using Ratify.Data;
using Ratify.Player;
using Ratify.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Ratify.Tests
{
	public class FrontendTests
	{

		private static UIRoot Screen(string name)
		{
			return UIDirectory.Instance.Get(name);
		}

		private static bool ContinueShown()
		{
			// The title shows its continue button when a save exists and hides it otherwise; the
			// tests here check both cases.
			return Kit.Get<Button>(Screen("Titlescreen"), "continueButton").gameObject.activeSelf;
		}

		[Fact]
		public void NewGameFromTitleSavesAndLoadsTheMap()
		{
			Play.Start(Play.Alice);
			Assert.Equal("1.0 (-1)", Program.Find("BuildNumber").GetComponent<Text>().text);
			Play.Do("wait 2", "click creditsButton");
			Assert.True(Screen("Credits").IsOpen);
			Play.Do("click backButton");
			Assert.False(Screen("Credits").IsOpen);
			Assert.False(ContinueShown());

			// Confirming with no pawn chosen does nothing
			Play.Do("click newButton", "click historicalButton", "click confirmButton", "wait 1");
			Assert.True(Screen("CharacterCreator").IsOpen);
			Assert.False(Screen("Loading").IsOpen);
			// No save reaches the server before a pawn is confirmed.
			Assert.False(System.IO.File.Exists(System.IO.Path.Combine(Play.Server, "alice", "save.txt")));

			Play.Do("click Pawn(Clone)#2", "click confirmButton", "wait 3");
			var session = GameManager.Instance.Session;
			// Pawn(Clone)#2 is the second pawn, stored as the zero-based index 1.
			Assert.Equal(1, session.Customization.PlayerPawnIndex);
			Assert.Equal(GamePhase.FriendIntro, session.Phase);
			Assert.True(SceneManager.GetSceneByName("Map").isLoaded);
		}

		[Fact]
		public void CharacterCreatorOpenedAgainCreatesOncePerConfirm()
		{
			Play.Start();
			Play.Do("wait 2");
			var creator = (CharacterCreator)Screen("CharacterCreator");
			var created = 0;
			// Counts every OnCreateCharacter raised, from either opening.
			creator.OnCreateCharacter += pawn => created++;

			creator.Open();
			Play.Do("wait 1", "click Pawn(Clone)#2", "click confirmButton", "wait 1");
			creator.Open();
			Play.Do("wait 1", "click Pawn(Clone)#3", "click confirmButton");

			// Two confirms give two creations; a higher count would mean one confirm raised the
			// event more than once.
			Assert.Equal(2, created);
		}

		[Fact]
		public void WithASaveContinueResumesItsPhaseAndNewAsksFirst()
		{
			Play.Start(Play.Alice);
			var saved = GameManager.Instance.GenerateNewGame(GameManager.Instance.Database.Get<Mode>(Constants.Modes.FREEPLAY));
			saved.Phase = GamePhase.CreatePamphlet;
			// Saves the prepared session as a new game on the server so the restart below finds a
			// save; the Ref result is not read.
			GameManager.Instance.StartCoroutine(Object.FindObjectOfType<SaveManager>().NewGame(saved, new Ref<bool>()));
			Play.Do("wait 1");

			Play.Restart();
			Play.Do("wait 2");
			Assert.True(ContinueShown());
			Play.Do("click newButton");
			// With a save present, New asks for confirmation before showing the mode select.
			Assert.True(Screen("NewGameConfirmPopup").IsOpen);
			Assert.False(Screen("ModeSelect").IsOpen);
			// The path names the popup's own continueButton rather than the title's button of the
			// same name.
			Play.Do("click NewGameConfirmPopup/continueButton");
			Assert.True(Screen("ModeSelect").IsOpen);

			// The save survives the confirmed New, so Continue can still resume it.
			Play.Restart();
			Play.Do("wait 2", "click continueButton", "wait 3");
			Assert.Equal(GamePhase.CreatePamphlet, GameManager.Instance.Session.Phase);
			Assert.Equal(Constants.Modes.FREEPLAY, GameManager.Instance.Session.Customization.Mode.Value.Id);
			Assert.True(SceneManager.GetSceneByName("Editorial").isLoaded);
			Assert.False(SceneManager.GetSceneByName("Frontend").isLoaded);
		}

		[Fact]
		public void TypedCommandsReachTheObjectListNamesAndAMistypedNumberIsOnlyReported()
		{
			Play.Start(Play.Alice);
			// The unreadable number in "wait two" is only reported, and the "wait 2" after it
			// still runs.
			Play.Do("wait two", "wait 2");

			// two objects of one name on the title, the first with nothing to list
			Kit.Obj("Twin", Screen("Titlescreen"));
			// The first Twin has no button, so only this second Twin appears as a button line in
			// the list.
			var twin = Kit.Obj("Twin", Screen("Titlescreen")).AddComponent<Button>();
			string listed = System.Linq.Enumerable.First(InterviewTests.Screen().Split('\n'), x => x.Contains("button Twin"));
			// The name that the list prints for the button resolves back to that same object, not
			// to the first Twin.
			Assert.Same(twin.gameObject, Program.Find(listed.Trim().Substring("button ".Length)));
		}
	}
}
