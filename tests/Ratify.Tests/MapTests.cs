/*
 * Drives the map scene with the same typed commands a player would use, checking press placement,
 * round results, interview choice, the opponent's target, early endings, camera control and the
 * chat log and help panels. Most tests go through Continue, which builds a historical new game
 * from the title, lets a lambda rewrite the session, saves it and restarts so that the map loads
 * from that save. Printed is the usual lambda: it puts the session at the pamphlet-distribution
 * phase of a chosen round with a chosen star count. Assertions then read the live session through
 * the Session property.
 */
using System;
using System.Linq;
using FenbeTra;
using Ratify.Data;
using Ratify.Player;
using TMPro;
using UnityEngine;
using Xunit;

namespace Ratify.Tests
{
	public class MapTests
	{
		/// <summary>
		/// Reads GameManager.Instance on every access instead of keeping a reference, so after
		/// Continue restarts the game it returns the session the continue button loaded.
		/// </summary>
		private static Session Session
		{
			get { return GameManager.Instance.Session; }
		}

		/// <summary>
		/// Program.Find throws ArgumentException when nothing matches, as the bonus-message check
		/// relies on, so a missing object fails the test instead of yielding null.
		/// </summary>
		private static T Find<T>(string name) where T : Component
		{
			return Program.Find(name).GetComponent<T>();
		}

		/// <summary>A new game made on the title, changed, saved, then continued from the title as a player resumes it.</summary>
		private static void Continue(Action<Session> prepare)
		{
			// Alice's settings sign the player in; an anonymous game writes no save, as WebTests
			// checks, so Continue would have nothing to load.
			Play.Start(Play.Alice);
			// The #2 suffix addresses the second object of that name, as the bonusMessage#2 check
			// below expects; the final wait lets the map load.
			Play.Do("wait 2", "click newButton", "click historicalButton", "click confirmButton", "click Pawn(Clone)#2", "click confirmButton", "wait 3");
			var db = GameManager.Instance.Database;
			// Fixing the stance and the opponent's start gives every test a federalist player and
			// an opponent in Pennsylvania, whatever the setup chose.
			Session.Customization.Stance.Value = db.Get<Stance>(Constants.Stances.FEDERALIST);
			Session.Map.OpponentLocation.Value = db.Get<Data.State>().First(x => x.Abbreviation == "PA");
			// The test's own changes come after the fixed ones so they can override them, and
			// before the save so that they are written into it.
			prepare(Session);
			// SaveGame is a coroutine, so it is started on the GameManager and given a second to
			// run before Restart resets the engine.
			GameManager.Instance.StartCoroutine(GameManager.Instance.SaveGame());
			Play.Do("wait 1");
			// Restart keeps the teacher-tool folder, so the save just written survives for the
			// continue button to load.
			Play.Restart();
			Play.Do("wait 2", "click continueButton", "wait 6");
		}

		/// <summary>The pamphlet is printed: the player places the press, the states react and vote, and the next round sets up.</summary>
		private static void Printed(Session session, int round, int stars)
		{
			// For example, round 0 with 2 stars opens the first round's press placement with a
			// pamphlet at 2 of 3 persuasiveness.
			session.Round = round;
			session.Phase = GamePhase.DistributePamplet;
			session.InterviewsCompleted = 2;
			session.Pamplet.Persuasiveness = stars;
			session.Pamplet.MaxPersuasiveness = 3;
		}

		private static void PlacePress(string state)
		{
			// The waits let the press, reaction and vote sequences play out; with shorter waits
			// the assertions would see an earlier phase.
			Play.Do("drag Press " + state, "click chooseStateButton", "wait 2", "click closeButton", "wait 15", "click " + state, "wait 12");
		}

		[Fact]
		public void ARoundFromThePressToTheNextRoundsInterview()
		{
			Continue(s => Printed(s, 0, 2));
			// The first click dismisses what the loaded map shows; the header must then carry the
			// place-press text, read from the string table.
			Play.Do("click continueButton", "wait 1");
			Assert.Equal(GameManager.Instance.Strings.Get("Map/Header/PlacePress"), Find<TMP_Text>("Header/content").text);

			PlacePress("Delaware");
			Assert.True(UIDirectory.Instance.Get("RoundResults").IsOpen);
			// Delaware is round 0's first convention; with the press on it, its attitude must read
			// 0.7 to three decimals and its vote must be federalist.
			var delaware = Session.GetStateMemento(Session.GetConventionsForRound(0)[0]);
			Assert.Equal(0.7f, delaware.Attitude.Value, 3);
			Assert.Equal(Constants.Stances.FEDERALIST, delaware.FinalStance.Value.Id);

			Play.Do("click continueButton", "wait 2", "click nextButton", "wait 12");
			Assert.Equal(1, Session.Round);
			Assert.Equal(200, Session.Score);
			// Only pawns marked Interviewable count, and round 1 must offer exactly three.
			var npcs = UnityEngine.Object.FindObjectsOfType<NPCPawn>().Where(x => x.Interviewable).ToArray();
			Assert.Equal(3, npcs.Length);

			// the popup cancelled, the pawn resting on that character is dragged to another
			Play.Do("drag Player " + npcs[0].name, "wait 1", "click cancelButton", "drag Player " + npcs[1].name, "wait 1");
			// The popup for the second pawn still reports 2 interviews left, so cancelling on the
			// first did not use one up.
			Assert.Contains("You have 2 interviews left", Find<TMP_Text>("InterviewPopup/content").text);
			Play.Do("click confirmButton", "wait 6");
			Assert.Equal(GamePhase.Interview, Session.Phase);
			// The interview that starts belongs to the second pawn, not the one whose popup was
			// cancelled.
			Assert.Equal(npcs[1].Context, Session.InterviewContext.Value);
		}

		[Fact]
		public void TheRoundsCharactersAreOnesNotYetInterviewedEachInADistinctStateOfTheirs()
		{
			// Inside the lambda every character other than the friend and these four is marked as
			// interviewed in round 0, and the save keeps that.
			var left = new[] { "JosiahFisk", "HannahCabot", "CorneliusTenEyck", "JobGreene" };
			Continue(s =>
			{
				Printed(s, 1, 2);
				foreach (var c in s.Characters.Where(x => x.Context.Value.Character.Id != Constants.Characters.FRIEND && !left.Contains(x.Context.Value.Character.name)))
				{
					c.RoundInterviewed = 0;
				}
			});
			// The choice for round 2 is made by calling the controller directly, without playing
			// up to that round.
			UnityEngine.Object.FindObjectOfType<MapController>().ChooseInterviewsForRound(2);

			var onMap = Session.Characters.Where(x => x.IsOnMap).ToArray();
			var pending = Session.Characters.Where(x => x.IsPending).ToArray();
			// Three chosen characters go on the map and one waits pending; together they must be
			// exactly the four left over, each in one of its own states, no two in the same state.
			Assert.Equal(3, onMap.Length);
			Assert.Single(pending);
			var chosen = onMap.Concat(pending).ToArray();
			Assert.Equal(left.OrderBy(x => x), chosen.Select(x => x.Context.Value.Character.name).OrderBy(x => x));
			Assert.All(chosen, x => Assert.Contains(x.Location.Value, x.Context.Value.Character.States));
			Assert.Equal(4, chosen.Select(x => x.Location.Value).Distinct().Count());
		}

		[Fact]
		public void TheOpponentHeadsForTheNearestUndecidedStateNotLeaningItsWay()
		{
			Continue(s => Printed(s, 1, 2));
			var map = UnityEngine.Object.FindObjectOfType<Ratify.Map>();
			var opponent = UnityEngine.Object.FindObjectOfType<OpponentPawn>();
			// The opponent is put on Pennsylvania's marker and given a tenth of a second, so its
			// choice is measured from there.
			opponent.transform.position = map.States.First(x => x.Data.Abbreviation == "PA").OpponentLocation.position;
			Play.Do("wait 0.1");
			// Every state is made undecided, Georgia at attitude 0 and all others at -0.5; from
			// Pennsylvania the expected target is then Virginia.
			foreach (var state in map.States)
			{
				state.FinalStance = null;
				state.Attitude = new Attitude(state.Data.Abbreviation == "GA" ? 0 : -0.5f);
			}
			Assert.Equal("VA", opponent.GetDesiredState().Data.Abbreviation);

			// Once Georgia is decided, the expected target becomes Pennsylvania itself.
			map.States.First(x => x.Data.Abbreviation == "GA").FinalStance = GameManager.Instance.Database.Get<Stance>(Constants.Stances.FEDERALIST);
			Assert.Equal("PA", opponent.GetDesiredState().Data.Abbreviation);
		}

		[Fact]
		public void ThePressSwaysTheUndecidedStatesInItsRangeOnceMovedFarEnough()
		{
			Continue(s => Printed(s, 0, 3));
			// Dropping the press back onto itself must leave the press overlay hidden.
			Play.Do("click continueButton", "wait 1", "drag Press Press");
			Assert.False(Program.Find("Map").transform.Find("PressOverlay").gameObject.activeSelf);

			// Attitudes are recorded before the real drop so each state's change can be measured.
			var before = Session.States.ToDictionary(x => x.Data.Value.Abbreviation, x => x.Attitude.Value);
			Play.Do("drag Press Pennsylvania", "click chooseStateButton");
			var affected = Session.Pamplet.AffectedStates.Select(x => x.Value.Abbreviation).OrderBy(x => x).ToArray();
			// With 3 stars, the press on Pennsylvania must reach exactly DE, MD, NJ, NY and PA.
			Assert.Equal(new[] { "DE", "MD", "NJ", "NY", "PA" }, affected);
			// Each reached state gains exactly 0.3 and every other state is unchanged; a reached
			// state at -0.2, for example, must read 0.1.
			Assert.All(Session.States, x => Assert.Equal(before[x.Data.Value.Abbreviation] + (affected.Contains(x.Data.Value.Abbreviation) ? 0.3f : 0), x.Attitude.Value, 3));
		}

		[Fact]
		public void TheGameEndsEarlyWhenTheRatificationsReachTheThreshold()
		{
			Continue(s =>
			{
				Printed(s, 3, 2);
				// Conventions in session order, each mapped to its state memento; the first seven
				// take the player's stance, so they count as already ratified.
				var conventions = s.Conventions.Select(x => s.GetStateMemento(x.Value)).ToList();
				foreach (var state in conventions.Take(7))
				{
					state.FinalStance.Value = s.Customization.Stance.Value;
				}
				// this round's conventions: South Carolina and New Hampshire (the ninth) ratify, Virginia rejects
				conventions[7].Attitude = conventions[8].Attitude = new Attitude(0.8f);
				conventions[9].Attitude = new Attitude(-0.8f);
			});
			PlacePress("Virginia");
			// The ninth ratification must end the game early and open the early-outcome screen
			// before the round results.
			Assert.True(Session.HasGameEndedEarly);
			Assert.True(UIDirectory.Instance.Get("EarlyOutcome").IsOpen);
			Assert.Equal(9, Session.States.Count(x => x.FinalStance.Value != null && x.FinalStance.Value.Id == Constants.Stances.FEDERALIST));

			Play.Do("click continueButton", "wait 2");
			Assert.True(UIDirectory.Instance.Get("RoundResults").IsOpen);

			// the bonus only where earned: on the ninth ratification
			Play.Do("wait 6");
			// The row holding the bonus message must be New Hampshire's, and a second bonus
			// message must not exist, since Program.Find throws for it.
			Assert.Equal("NH", Program.Find("bonusMessage").transform.parent.parent.Find("abbreviation").GetComponent<TMP_Text>().text);
			Assert.Throws<ArgumentException>(() => Program.Find("bonusMessage#2"));
		}

		[Fact]
		public void TheCameraLineFollowsTheZoomSliderAndAHeldPawnAtTheBottomEdgePansTheViewSouth()
		{
			Continue(s => Printed(s, 1, 2));
			// The zoom is set to 0.3 and the map dragged twice so that the log holds a camera
			// line.
			Play.Do("wait 1", "slide zoomSlider 0.3", "drag Georgia NewHampshire", "drag Georgia NewHampshire");
			// The log from InterviewTests.Screen must show the slider line and, later, a camera
			// line reporting the same zoom.
			Assert.Matches(@"slider zoomSlider: 0\.3\s[\s\S]*\[camera\] looks at \(.+\), zoom 0\.3\s", InterviewTests.Screen());

			var view = Program.Find("FreelookTarget").transform;
			var before = view.position;
			// Holding the press must move the view target more than 0.1 down in y while x stays
			// the same to three decimals.
			Play.Do("hold Press");
			Assert.True(view.position.y < before.y - 0.1f);
			Assert.Equal(before.x, view.position.x, 3);
		}

		[Fact]
		public void APinchZoomsByTheFingersSpreadAndALiftedPanLetsGoOfTheViewWithItsFlick()
		{
			Continue(s => Printed(s, 1, 2));
			var director = UnityEngine.Object.FindObjectOfType<MapDirector>();
			Play.Do("slide zoomSlider 0.3", "wait 3");
			// Read after three seconds, so the slider's zoom has been reached before the pinch.
			var zoom = director.CurrentZoom;
			Play.Do("pinch 1.5");
			// the fingers 200 pixels apart, then 300: a tenth more zoom, not the whole spread again at each frame
			Assert.Equal(zoom + 0.1f, director.CurrentZoom, 2);

			var view = Program.Find("FreelookTarget").GetComponent<Rigidbody>();
			Play.Do("drag Georgia NewHampshire");
			// After a drag the view's rigidbody is no longer kinematic, so physics moves it.
			Assert.False(view.isKinematic);

			// a finger flicks the map: it moves, and lifts further on
			var point = (Vector2)Program.Find("FreelookTarget/Camera").GetComponent<Camera>().WorldToScreenPoint(Program.Find("Georgia").transform.position);
			// Touch 0 moves 0, 10, 20 and then 60 pixels right of Georgia's screen point, one
			// engine frame per step, and it ends on the last step, right after a 40-pixel jump.
			foreach (var x in new[] { 0f, 10f, 20f, 60f })
			{
				UnityEngine.StandIn.HostInput.SetTouch(0, point + new Vector2(x, 0));
				if (x == 60f)
				{
					UnityEngine.StandIn.HostInput.EndTouch(0);
				}
				UnityEngine.StandIn.Engine.Frame();
			}
			Play.Do("wait 0.1");
			// The position is taken after release; one more second must move it by more than 0.01,
			// so the view keeps moving after the finger lifts.
			var released = view.transform.position;
			Play.Do("wait 1");
			Assert.True((view.transform.position - released).magnitude > 0.01f);
		}

		[Fact]
		public void TheChatLogAndHelpReferenceShowTheEntryPickedWithOnlyItOn()
		{
			// the example game up to the map after two interviews: the friend's, then Pieter Van Dyke's
			Play.Start(Play.Alice);
			// The example game's commands up to, but not including, the drag to DE-Town.
			Play.Do(WholeGameTests.Example().TakeWhile(x => x != "drag Player DE-Town").ToArray());
			// Reads a list item's Toggle, to check that picking one entry turns the previous one
			// off.
			Func<string, bool> on = name => Program.Find(name).GetComponent<UnityEngine.UI.Toggle>().isOn;

			// The second character, then the first: the header must follow the latest pick, and
			// only the first stays toggled on.
			Play.Do("click chatLogButton", "click characterPool/Item(Clone)#2");
			Assert.Equal("Eliza Porter", Find<TMP_Text>("headerName").text);
			Play.Do("click characterPool/Item(Clone)");
			Assert.Equal("Pieter Van Dyke", Find<TMP_Text>("headerName").text);
			Assert.True(on("characterPool/Item(Clone)"));
			Assert.False(on("characterPool/Item(Clone)#2"));

			// The fourth help entry, then the first: the title must show the database's first
			// entry, and the fourth must be off again.
			Play.Do("click closeButton", "click helpButton", "click entryPool/Item(Clone)#4", "click entryPool/Item(Clone)");
			Assert.Equal(GameManager.Instance.Database.Get<HelpReferenceEntry>().First().Title, Find<TMP_Text>("HelpReference/title").text);
			Assert.False(on("entryPool/Item(Clone)#4"));
		}
	}
}
