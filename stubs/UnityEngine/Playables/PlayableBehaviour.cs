// Stand-in of the Unity engine (UnityEngine.Playables): PlayableBehaviour and FrameData, called by PlayableDirector.
namespace UnityEngine.Playables
{
	public abstract class PlayableBehaviour
	{
		public virtual void OnBehaviourPause(Playable playable, FrameData info)
		{
		}

		public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
		}
	}

	public struct FrameData
	{
	}
}
