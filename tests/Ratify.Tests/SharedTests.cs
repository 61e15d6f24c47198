/*
 * Checks the screen and timeline helpers as the game uses them: screens raising open and close
 * events, and hiding only after their closing animation or timeline ends; an animator state
 * reporting enter, hit and exit; and a label observer calling listeners as a timeline plays over
 * labelled clips. Each test starts the game afresh with Play.Start and advances engine time with
 * Engine.RunUntil or Engine.Run instead of waiting in real time.
 */
using System.Collections.Generic;
using FenbeTra;
using Pelnono.TimelineLabel;
using Ratify.Player;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

namespace Ratify.Tests
{
	/// <summary>The maker's shared code as the game's screens and timelines use it.</summary>
	public class SharedTests
	{
		private static UIRoot Screen(string name)
		{
			return UIDirectory.Instance.Get(name);
		}

		[Fact]
		public void ScreensRaiseOpenAndCloseOnceWithThemselves()
		{
			Play.Start();
			Play.Do("wait 2");
			var title = Screen("Titlescreen");
			var modes = Screen("ModeSelect");
			var events = new List<string>();
			title.OnClose += ui => events.Add("close " + ui.name);
			modes.OnOpen += ui => events.Add("open " + ui.name);

			// The click already switches screens, and the explicit Open and Close after it repeat
			// the switch; the list must still hold one close and one open, so repeating a state
			// raises nothing, and each handler receives its own screen.
			HostUI.Click(Kit.Get<Button>(title, "newButton").gameObject);
			modes.Open();
			title.Close();

			Assert.Equal(new[] { "close Titlescreen", "open ModeSelect" }, events);
			Assert.False(title.IsOpen);
			Assert.True(modes.IsOpen);
			// The title hides when its off timeline stops
			Assert.True(title.gameObject.activeSelf);
			// RunUntil advances frames until the condition holds or its limit of 1 runs out,
			// returning whether the condition was met.
			Assert.True(Engine.RunUntil(() => !title.gameObject.activeSelf, 1));
		}

		[Fact]
		public void ModeSelectHidesWhenItsAnimatorLeavesTheOffState()
		{
			Play.Start();
			Play.Do("wait 2", "click newButton");
			var modes = Screen("ModeSelect");
			var off = StateEvent.Find(Kit.Get<Animator>(modes, "animator"), "Off");
			var events = new List<StateEvent.EventType>();
			off.OnEvent += t => events.Add(t);

			HostUI.Click(Kit.Get<Button>(modes, "freeplayButton").gameObject);
			// IsOpen drops as soon as the click is made, while the object stays active until the
			// animator's Off state finishes.
			Assert.False(modes.IsOpen);
			Assert.True(modes.gameObject.activeSelf);

			Assert.True(Engine.RunUntil(() => !modes.gameObject.activeSelf, 1));
			// On the Off state the first event must be Enter and the last Exit, with at least one
			// Hit among them.
			Assert.Equal(StateEvent.EventType.Enter, events[0]);
			Assert.Equal(StateEvent.EventType.Exit, events[events.Count - 1]);
			Assert.Contains(StateEvent.EventType.Hit, events);
			Assert.Equal(Constants.Modes.FREEPLAY, GameManager.Instance.Session.Customization.Mode.Value.Id);
		}

		[Fact]
		public void ObserverHearsEachLabelAsThePlayingTimelineCrossesIt()
		{
			Play.Start();
			var timeline = Kit.Timeline(1);
			var track = timeline.CreateTrack<TimelineLabelTrack>("Labels");
			foreach (var name in new[] { "Reveal", "Other" })
			{
				var clip = track.CreateClip<TimelineLabel>();
				clip.displayName = name;
				// Reveal covers 0.2 to 0.4 and Other covers 0.6 to 0.8.
				clip.start = name == "Reveal" ? 0.2 : 0.6;
				clip.duration = 0.2;
			}
			var go = new GameObject("Timeline");
			var observer = go.AddComponent<TimelineLabelObserver>();
			var director = go.AddComponent<PlayableDirector>();
			director.playOnAwake = false;
			director.playableAsset = timeline;
			// Binding the track to the observer is what routes label crossings to its events.
			director.SetGenericBinding(track, observer);

			var heard = new List<string>();
			observer.OnEnter.AddListener("Reveal", l => heard.Add("enter " + l.Name + " " + director.time.ToString("0.0")));
			observer.OnExit.AddListener("Reveal", l => heard.Add("exit " + l.Name + " " + director.time.ToString("0.0")));
			System.Action<TimelineLabel> other = l => heard.Add("other");
			observer.OnEnter.AddListener("Other", other);
			// The listener for Other is removed before playing, so crossing that label must add
			// nothing.
			observer.OnEnter.RemoveListener("Other", other);
			director.Play();
			// 1.5 seconds plays past both labels; director times are printed to one decimal, so
			// the entries must match Reveal's edges, 0.2 and 0.4.
			Engine.Run(1.5f);

			Assert.Equal(new[] { "enter Reveal 0.2", "exit Reveal 0.4" }, heard);
		}
	}
}
