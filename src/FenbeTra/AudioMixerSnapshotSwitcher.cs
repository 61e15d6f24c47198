using UnityEngine;
using UnityEngine.Audio;

namespace FenbeTra
{
	/// <summary>
	/// Switches the mixer to its snapshot.
	/// </summary>
	public class AudioMixerSnapshotSwitcher : MonoBehaviour
	{
		[SerializeField]
		private AudioMixerSnapshot snapshot = null;
		[SerializeField]
		private float transitionTime = 0.5f;

		public void Transition()
		{
			snapshot.TransitionTo(transitionTime);
		}
	}
}
