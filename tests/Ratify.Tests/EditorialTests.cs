using System;
using System.Linq;
using Ratify.Data;
using Ratify.Player;
using Xunit;

namespace Ratify.Tests
{
	public class EditorialTests
	{
		[Fact]
		public void Explore()
		{
			Play.Start();
			var game = GameManager.Instance;
			var session = game.GenerateNewGame(game.Database.Get<Mode>(Constants.Modes.HISTORICAL));
			session.Phase = GamePhase.CreatePamphlet;
			session.Pamplet.Location.Value = game.Database.Get<Data.State>(2);
			foreach (var id in new[] { 1, 2, 7 })
			{
				var m = new TokenMemento();
				m.Data.Value = game.Database.Get<Data.Token>(id);
				session.Tokens.Add(m);
			}
			game.ContinueGame(session);
			Play.Do("wait 3", "list", "click federalistButton", "list", "click Name(Clone)#2", "click confirmButton", "wait 1", "list",
				"drag Token(Clone) DropZone", "wait 3", "list", "drag Token(Clone) DropZone", "drag Token(Clone) DropZone", "wait 3", "list", "click removeButton#2", "wait 3", "list", "click publishButton", "wait 1", "list", "click confirmPublishButton", "wait 3", "list");
			Console.WriteLine(session.Phase + " " + session.Pamplet.Persuasiveness + "/" + session.Pamplet.MaxPersuasiveness + " " + string.Join(",", session.Pamplet.Tokens.Select(x => x.Value.DisplayName)) + " stats " + string.Join(",", session.TokenStats.Select(x => x.PublishedCorrectly + ":" + x.PublishedIncorrectly)) + " tokens " + session.Tokens.Count);
		}
	}
}
