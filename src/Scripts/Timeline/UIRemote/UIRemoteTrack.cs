/*
 * Timeline track for UIRemoteClips bound to a UIRemote; building the mixer relabels each clip
 * "Active" and otherwise defers to the default track mixer.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Ratify
{
	[TrackColor(0.5f, 0.5f, 1.0f)]
	[TrackClipType(typeof(UIRemoteClip))]
	[TrackBindingType(typeof(UIRemote))]
	public class UIRemoteTrack : TrackAsset
	{
		public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			foreach (var clip in m_Clips)
			{
                clip.displayName = "Active";
			}
			return base.CreateTrackMixer(graph, go, inputCount);
		}
	}
}
