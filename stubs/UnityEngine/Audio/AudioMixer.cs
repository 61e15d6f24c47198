// Stand-in of the Unity engine (UnityEngine.Audio): AudioMixer and AudioMixerSnapshot; no audio output, so a transition does nothing.
namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
	}

	public class AudioMixerSnapshot : Object
	{
		public void TransitionTo(float timeToReach)
		{
		}
	}
}
