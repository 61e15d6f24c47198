using System;
using System.Linq;
using braneVan;
using FenbeTra;
using Ratify.Data;
using Ratify.Player;
using TMPro;
using Xunit;

namespace Ratify.Tests
{
	public class EditorialTests
	{
		// A saved game resumed at the editorial (as Continue does), with these tokens in the tray
		private static Session Resume(bool federalist, params int[] tokens)
		{
			Play.Start();
			Play.Do("wait 2");
			var game = GameManager.Instance;
			var session = game.GenerateNewGame(game.Database.Get<Mode>(Constants.Modes.HISTORICAL));
			session.Phase = GamePhase.CreatePamphlet;
			// The pamphlet's place is the one named after the pen name in the author line checked
			// below.
			session.Pamplet.Location.Value = game.Database.Get<Data.State>(2);
			if (federalist)
			{
				session.Customization.Stance.Value = game.Database.Get<Stance>(Constants.Stances.FEDERALIST);
			}
			foreach (var id in tokens)
			{
				var memento = new TokenMemento();
				memento.Data.Value = game.Database.Get<Data.Token>(id);
				session.Tokens.Add(memento);
			}
			// The save is written before continuing, as it is when a saved game is resumed.
			game.StartCoroutine(UnityEngine.Object.FindObjectOfType<SaveManager>().NewGame(session, new Ref<bool>()));
			game.ContinueGame(session);
			Play.Do("wait 3");
			return session;
		}

		private static string Text(string name)
		{
			return Program.Find(name).GetComponent<TMP_Text>().text;
		}

		private static bool Shown(string name)
		{
			try
			{
				Program.Find(name);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		[Fact]
		public void FirstPamphletIsWrittenAndPublished()
		{
			var session = Resume(false, 1, 7, 2);
			Play.Do("click federalistButton", "click Name(Clone)", "click confirmButton", "wait 1", "click publishButton");
			Assert.Equal("by Publius, Pennsylvania", Text("pampletAuthor"));
			Assert.False(Shown("confirmPublishButton"));

			// Two articles dropped leave room for one more, so a pamphlet holds three.
			Play.Do("drag Token(Clone) DropZone", "wait 3", "drag Token(Clone) DropZone", "wait 3");
			Assert.Equal("Room for 1 more article", Text("articleCountText"));
			Play.Do("click removeButton#2", "wait 3");
			Assert.Equal("Room for 2 more articles", Text("articleCountText"));
			// A removed article goes back to the tray as a second token.
			Assert.True(Shown("Token(Clone)#2"));

			Play.Do("click publishButton", "wait 1", "click confirmPublishButton", "wait 3");
			Assert.Equal(GamePhase.DistributePamplet, session.Phase);
			// Only the one article left is published, and all three tray tokens stay held.
			Assert.Equal(new[] { 1 }, session.Pamplet.Tokens.Select(x => x.Value.Id));
			Assert.Equal(3, session.Tokens.Count);
			Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Map").isLoaded);
		}

		[Fact]
		public void ChosenStanceAndPenNameStayForTheNextPamphlet()
		{
			var session = Resume(false, 9);
			Play.Do("click antifederalistButton", "click Name(Clone)#3", "click confirmButton", "wait 1");
			Assert.Equal(Constants.Stances.ANTIFEDERALIST, session.Customization.Stance.Value.Id);
			// The "#3" suffix counts from 1 while PlayerNameIndex counts from 0, so the third name
			// is index 2.
			Assert.Equal(2, session.Customization.PlayerNameIndex);

			GameManager.Instance.ContinueGame(session);
			Play.Do("wait 3");
			// On resuming, the creator is skipped and the earlier stance and pen name are kept.
			Assert.False(UIDirectory.Instance.Get("PamphletCreator").IsOpen);
			Assert.Equal("by Centinel, Pennsylvania", Text("pampletAuthor"));
		}

		[Fact]
		public void PublishingRatesEachTokenBySide()
		{
			var session = Resume(true, 1, 9, 5);
			Play.Do("drag Token(Clone) DropZone", "wait 3", "drag Token(Clone) DropZone", "wait 3", "drag Token(Clone) DropZone", "wait 3");
			Play.Do("click publishButton", "wait 1", "click confirmPublishButton", "wait 1");
			// Three articles, two of them fitting the federalist side: persuasiveness 2 out of a
			// maximum of 3.
			Assert.Equal(2, session.Pamplet.Persuasiveness);
			Assert.Equal(3, session.Pamplet.MaxPersuasiveness);
			// Government, Rights, Economy
			Assert.Equal(new[] { 1, 0, 1 }, session.TokenStats.Select(x => x.PublishedCorrectly));
			Assert.Equal(new[] { 0, 1, 0 }, session.TokenStats.Select(x => x.PublishedIncorrectly));
		}

		[Fact]
		public void PamphletWithNothingForThePlayersSideIsRefused()
		{
			var session = Resume(true, 7, 1);
			Play.Do("drag Token(Clone) DropZone", "wait 3", "click publishButton", "wait 1");
			// A refused pamphlet shows a dismissal in place of the publish confirmation.
			Assert.True(Shown("dismissBadPampletButton"));
			Assert.False(Shown("confirmPublishButton"));

			Play.Do("click dismissBadPampletButton", "wait 1");
			Assert.False(Shown("dismissBadPampletButton"));
			Assert.Equal(GamePhase.CreatePamphlet, session.Phase);
			// Dismissing keeps the editorial phase and empties the pamphlet.
			Assert.Empty(session.Pamplet.Tokens);
		}

		[Fact]
		public void PamphletWithNoTokenForThePlayersSideLeftIsPublished()
		{
			var session = Resume(true, 7);
			// With nothing fitting the side left in the tray, a pamphlet worth 0 is still
			// published.
			Play.Do("drag Token(Clone) DropZone", "wait 3", "click publishButton", "wait 1", "click confirmPublishButton", "wait 1");
			Assert.Equal(GamePhase.DistributePamplet, session.Phase);
			Assert.Equal(0, session.Pamplet.Persuasiveness);
		}
	}
}
