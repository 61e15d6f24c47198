// Stand-in of the Unity engine (UnityEngine.Timeline): ControlTrack and ControlPlayableAsset; a clip activates its source
// GameObject while it plays and puts back the object's former active state when it pauses.
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	[TrackClipType(typeof(ControlPlayableAsset))]
	public class ControlTrack : TrackAsset
	{
	}

	public class ControlPlayableAsset : PlayableAsset, ITimelineClipAsset
	{
		public ExposedReference<GameObject> sourceGameObject;

		public ClipCaps clipCaps { get { return ClipCaps.None; } }

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			ScriptPlayable<ControlActivation> playable = ScriptPlayable<ControlActivation>.Create(graph);
			playable.GetBehaviour().target = sourceGameObject.Resolve(graph.GetResolver());
			return playable;
		}
	}

	internal class ControlActivation : PlayableBehaviour
	{
		internal GameObject target;
		private bool wasActive;

		public override void OnBehaviourPlay(Playable playable, FrameData info)
		{
			if (target != null)
			{
				wasActive = target.activeSelf;
				target.SetActive(true);
			}
		}

		public override void OnBehaviourPause(Playable playable, FrameData info)
		{
			if (target != null)
			{
				target.SetActive(wasActive);
			}
		}
	}
}
