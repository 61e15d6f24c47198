using UnityEngine;
using UnityEngine.Playables;

namespace Pelnono.TimelineLabel
{
	/// <summary>
	/// A label clip of a TimelineLabelTrack: its name is the clip's display name, Start and End the clip's times.
	/// </summary>
	public class TimelineLabel : PlayableAsset
	{
		public string Name { get; internal set; }
		public double Start { get; internal set; }
		public double End { get; internal set; }

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			var playable = ScriptPlayable<TimelineLabelBehaviour>.Create(graph);
			playable.GetBehaviour().Label = this;
			return playable;
		}
	}
}
