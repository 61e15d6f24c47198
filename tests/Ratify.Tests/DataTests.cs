/*
 * Checks the session model without the UI. Each test starts the program and has GameManager
 * generate a new game for a mode from the Database. It then either inspects that session or edits
 * it by hand and runs RoundResult.GetResults on it. Indices into Conventions are positions in the
 * convention order, which StateAt reads. In the historical order, the round tests rely on five
 * rounds counted from 0, the last of which convenes positions 10 to 12.
 */
using System.Linq;
using Ratify.Data;
using Xunit;

namespace Ratify.Tests
{
	using State = Ratify.Data.State;
	using Token = Ratify.Data.Token;

	/// <summary>A new game set up from the content, the round results, and the session rules they rest on.</summary>
	public class DataTests
	{
		private static Database Db
		{
			get { return GameManager.Instance.Database; }
		}

		/// <summary>
		/// GenerateNewGame builds the session, so these tests check the generator's own output;
		/// mode is a Mode id such as Constants.Modes.HISTORICAL.
		/// </summary>
		private static Session NewGame(int mode)
		{
			Play.Start();
			return GameManager.Instance.GenerateNewGame(Db.Get<Mode>(mode));
		}

		/// <summary>
		/// Looks a state up by its position in the session's convention order, not in the
		/// database's order of states.
		/// </summary>
		private static State StateAt(Session session, int index)
		{
			return session.Conventions[index].Value;
		}

		[Fact]
		public void HistoricalGameStartsFromTheContent()
		{
			var session = NewGame(Constants.Modes.HISTORICAL);
			var mode = Db.Get<Mode>(Constants.Modes.HISTORICAL);

			Assert.Same(mode, session.Customization.Mode.Value);
			Assert.Equal(GamePhase.FriendIntro, session.Phase);
			Assert.Equal(Db.Get<State>(), session.States.Select(x => x.Data.Value));
			// The third argument is a precision of three decimal places, so float attitudes
			// compare without needing exact equality.
			Assert.Equal(0.5f, session.GetStateMemento(Db.Get<State>(1)).Attitude.Value, 3);
			Assert.Equal(-0.5f, session.GetStateMemento(Db.Get<State>(13)).Attitude.Value, 3);
			// Every state starts at the attitude its mode assigns, not only the two checked above.
			Assert.All(session.States, x => Assert.Equal(mode.GetStateAttitude(x.Data.Value), x.Attitude));
			Assert.Equal(mode.Conventions, session.Conventions.Select(x => x.Value));
			Assert.Equal(Db.Get<InterviewContext>(), session.Characters.Select(x => x.Context.Value));
			Assert.Contains(session.Map.OpponentLocation.Value, Db.Get<State>());
			Assert.Equal(Db.Get<TokenCategory>(), session.TokenStats.Select(x => x.Category.Value));
			// Each category's per-round counts start as zeros, with one slot for each round of the
			// mode.
			Assert.All(session.TokenStats, x => Assert.Equal(new int[mode.Rounds.Length], x.Rounds));
		}

		[Fact]
		public void FreeplayGameDrawsOneAttitudeSetOverShuffledConventions()
		{
			var session = NewGame(Constants.Modes.FREEPLAY);
			var mode = Db.Get<Mode>(Constants.Modes.FREEPLAY);

			Assert.Equal(GamePhase.FriendIntro, session.Phase);
			// Both sides are sorted by Id, so the shuffle cannot fail the check; only the set of
			// conventions must match.
			Assert.Equal(mode.Conventions.OrderBy(x => x.Id), session.Conventions.Select(x => x.Value).OrderBy(x => x.Id));
			// In freeplay the state list follows the shuffled convention order.
			Assert.Equal(session.Conventions.Select(x => x.Value), session.States.Select(x => x.Data.Value));
			var drawn = session.States.Select(x => x.Attitude.Value).OrderBy(x => x).ToArray();
			// After sorting, the drawn attitudes must equal one whole set from the mode; which
			// state got which value is left unchecked.
			Assert.Contains(mode.StateAttitudeSets, set => set.Attitudes.Select(x => x.Value).OrderBy(x => x).SequenceEqual(drawn));
			Assert.Equal(Db.Get<InterviewContext>().Count(), session.Characters.Count);
			Assert.Equal(Db.Get<TokenCategory>().Count(), session.TokenStats.Count);
		}

		/// <summary>
		/// Last round of a historical game, Federalist player, two stars: 8 states already ratified,
		/// the pamphlet reached New York (anti, tipped over) and Delaware (already decided);
		/// North Carolina leans anti, Rhode Island (set) federalist.
		/// </summary>
		[Fact]
		public void RoundResultsMovePamphletStatesAndDecideTheRoundsConventions()
		{
			var session = NewGame(Constants.Modes.HISTORICAL);
			var settings = GameManager.Instance.Settings;
			var fed = Db.Get<Stance>(Constants.Stances.FEDERALIST);
			session.Customization.Stance.Value = fed;
			// Round 4 is the last round, and GetConventionsForRound(4) holds convention positions
			// 10 to 12.
			session.Round = 4;
			session.Score = 1000;
			// The first eight convention positions are already decided for the player's stance.
			for (int i = 0; i < 8; i++)
			{
				session.GetStateMemento(StateAt(session, i)).FinalStance.Value = fed;
			}
			var delaware = StateAt(session, 0);
			var newYork = session.GetStateMemento(StateAt(session, 10));
			// -0.1 plus the pamphlet's +0.2 gives 0.1, which crosses zero to the federalist side.
			newYork.Attitude = new Attitude(-0.1f);
			session.GetStateMemento(StateAt(session, 12)).Attitude = new Attitude(0.2f);
			// Persuasiveness 2 is the two stars of the summary. In this test and the next, each
			// point moves an affected state 0.1 toward the player's stance.
			session.Pamplet.Persuasiveness = 2;
			session.Pamplet.AffectedStates.Add(new DatabaseRef<State>(newYork.Data.Value));
			// Delaware sits at position 0 and is already decided, so the pamphlet must leave its
			// attitude as it is.
			session.Pamplet.AffectedStates.Add(new DatabaseRef<State>(delaware));
			session.CountAcquiredToken(Db.Get<Token>(1));

			var result = RoundResult.GetResults(session);

			Assert.Equal(13, result.States.Count);
			var ny = result.States[10];
			Assert.Equal(0.2f, ny.AttitudeChange, 3);
			Assert.Equal(0.1f, ny.NewAttitude.Value, 3);
			Assert.Same(fed, ny.ConventionResult);
			// New York becomes the ninth federalist state, and its convention falls in this round.
			Assert.True(ny.HeldConventionThisRound && ny.VictoryThresholdBonus);
			var de = result.States[0];
			Assert.Equal(de.OldAttitude, de.NewAttitude);
			Assert.False(de.HeldConventionThisRound || de.VictoryThresholdBonus);
			Assert.Same(fed, de.ConventionResult);
			// Position 11 keeps its starting attitude, which leans anti.
			Assert.Equal(Constants.Stances.ANTIFEDERALIST, result.States[11].ConventionResult.Id);
			Assert.Same(fed, result.States[12].ConventionResult);
			Assert.True(result.States[12].VictoryThresholdBonus);
			// Position 9 was not decided earlier and does not convene this round, so it has no
			// result yet.
			Assert.Null(result.States[9].ConventionResult);

			// The one token was counted while Round was 4, so it is this round's only earned
			// token.
			Assert.Equal(1, result.TokensEarned);
			Assert.Equal(2, result.PositiveResponses.Count);
			Assert.Single(result.NeutralResponses);
			Assert.Equal(settings.StarPointWorth * 2, result.StarPoints);
			Assert.Equal(settings.TokenPointWorth, result.TokenPoints);
			// Positions 10 and 12 each earn state points; they are the same two positions that get
			// a VictoryThresholdBonus.
			Assert.Equal(settings.StatePointWorthFed * 2, result.StatePoints);
			Assert.Equal(1000, result.PrevTotalScore);
			// The new total is the previous score plus the star, token and state points.
			Assert.Equal(1000 + result.StarPoints + result.TokenPoints + result.StatePoints, result.NewTotalScore);
		}

		[Fact]
		public void AntiFederalistPamphletPullsTowardItAndFiveRejectionsWin()
		{
			var session = NewGame(Constants.Modes.HISTORICAL);
			var anti = Db.Get<Stance>(Constants.Stances.ANTIFEDERALIST);
			session.Customization.Stance.Value = anti;
			session.Round = 4;
			session.Pamplet.Persuasiveness = 3;
			// There are four rejections before this round, so New York's becomes the fifth.
			for (int i = 0; i < 4; i++)
			{
				session.GetStateMemento(StateAt(session, i)).FinalStance.Value = anti;
			}
			var newYork = session.GetStateMemento(StateAt(session, 10));
			newYork.Attitude = new Attitude(0.1f);
			session.Pamplet.AffectedStates.Add(new DatabaseRef<State>(newYork.Data.Value));

			var result = RoundResult.GetResults(session);

			// 0.1 minus three points of 0.1 gives -0.2.
			Assert.Equal(-0.2f, result.States[10].NewAttitude.Value, 3);
			// With four earlier rejections, all three positions of the last round get the bonus,
			// and the state points count those three.
			Assert.Equal(new[] { 10, 11, 12 }, Enumerable.Range(0, 13).Where(i => result.States[i].VictoryThresholdBonus));
			Assert.Equal(GameManager.Instance.Settings.StatePointWorthAntiFed * 3, result.StatePoints);
		}

		[Fact]
		public void ConventionsOfARoundFollowTheEarlierRounds()
		{
			var session = NewGame(Constants.Modes.HISTORICAL);
			var order = session.Conventions.Select(x => x.Value).ToArray();

			// Round 0 convenes one state, round 2 convenes three states from position 4, and round
			// 4 convenes every position from 10 on.
			Assert.Equal(order.Take(1), session.GetConventionsForRound(0));
			Assert.Equal(order.Skip(4).Take(3), session.GetConventionsForRound(2));
			Assert.Equal(order.Skip(10), session.GetConventionsForRound(4));
		}

		[Fact]
		public void TokensCountPerRoundAndCategory()
		{
			var session = NewGame(Constants.Modes.HISTORICAL);
			var token = Db.Get<Token>().First();
			var other = Db.Get<Token>().First(x => x.Category != token.Category);
			// A new session is in round 0, which GetTotalTokensAquired(0) confirms, so this first
			// count lands there.
			session.CountAcquiredToken(token);
			session.Round = 2;
			session.CountAcquiredToken(token);
			session.CountAcquiredToken(other);

			Assert.Equal(3, session.GetTotalTokensAquired());
			Assert.Equal(1, session.GetTotalTokensAquired(0));
			Assert.Equal(2, session.GetTotalTokensAquired(2));
			// The per-round arrays have five slots, one for each round of the historical mode.
			Assert.Equal(new[] { 1, 0, 1, 0, 0 }, session.GetTokenCategoryStats(token.Category).Rounds);
			Assert.Equal(new[] { 0, 0, 1, 0, 0 }, session.GetTokenCategoryStats(other.Category).Rounds);
		}
	}
}
