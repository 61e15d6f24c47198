// Stand-in of the Unity engine (UnityEngine.Timeline): ActivationTrack; while the director plays, its bound GameObject is
// active during the track's clips and inactive outside them (left as it is when playing ends).
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	[TrackClipType(typeof(ActivationPlayableAsset))]
	[TrackBindingType(typeof(GameObject))]
	public class ActivationTrack : TrackAsset
	{
		public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			ScriptPlayable<ActivationMixer> mixer = ScriptPlayable<ActivationMixer>.Create(graph);
			mixer.GetBehaviour().track = this;
			return mixer;
		}
	}

	public class ActivationPlayableAsset : PlayableAsset
	{
	}

	internal class ActivationMixer : PlayableBehaviour
	{
		internal TrackAsset track;

		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			GameObject target = playerData as GameObject;
			if (target == null && playerData is Component)
			{
				target = ((Component)playerData).gameObject;
			}
			if (target == null)
			{
				return;
			}
			PlayableDirector director = playable.node.graph.director;
			bool active = false;
			foreach (TimelineClip clip in track.m_Clips)
			{
				active |= director.IsActive(clip);
			}
			if (target.activeSelf != active)
			{
				target.SetActive(active);
			}
		}
	}
}
