using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Pelnono.TimelineLabel
{
	/// <summary>
	/// A track of label clips; bind it to the TimelineLabelObserver that reports them.
	/// </summary>
	[TrackClipType(typeof(TimelineLabel))]
	[TrackBindingType(typeof(TimelineLabelObserver))]
	public class TimelineLabelTrack : TrackAsset
	{
		public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			foreach (TimelineClip clip in m_Clips)
			{
				var label = (TimelineLabel)clip.asset;
				label.Name = clip.displayName;
				label.Start = clip.start;
				label.End = clip.end;
			}

			return base.CreateTrackMixer(graph, go, inputCount);
		}
	}
}
