// Stand-in of the Unity engine (UnityEngine.Playables): IPlayableBehaviour, PlayableBehaviour and FrameData, called by PlayableDirector.
namespace UnityEngine.Playables
{
	public interface IPlayableBehaviour
	{
		void OnBehaviourPlay(Playable playable, FrameData info);
		void OnBehaviourPause(Playable playable, FrameData info);
		void ProcessFrame(Playable playable, FrameData info, object playerData);
	}

	public abstract class PlayableBehaviour : IPlayableBehaviour
	{
		public virtual void OnBehaviourPlay(Playable playable, FrameData info)
		{
		}

		public virtual void OnBehaviourPause(Playable playable, FrameData info)
		{
		}

		public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
		}
	}

	public struct FrameData
	{
		public float deltaTime { get; internal set; }
		public float weight { get; internal set; }
	}
}
