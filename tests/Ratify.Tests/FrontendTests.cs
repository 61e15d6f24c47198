using FenbeTra;
using Ratify.UI;
using UnityEngine.StandIn;
using Xunit;

namespace Ratify.Tests
{
	public class FrontendTests
	{
		[Fact]
		public void NewGameFromTitleSavesAndLoadsTheMap()
		{
			Play.Start();
			Play.Do("wait 2", "click newButton", "click historicalButton", "click confirmButton");
			Assert.True(UIDirectory.Instance.Get("CharacterCreator").IsOpen);

			Play.Do("click Pawn(Clone)#2", "click confirmButton", "wait 3");
			var session = GameManager.Instance.Session;
			Assert.Equal(1, session.Customization.PlayerPawnIndex);
			Assert.Equal(GamePhase.FriendIntro, session.Phase);
			Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Map").isLoaded);
		}
	}
}
