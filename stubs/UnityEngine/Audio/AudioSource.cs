// Stand-in of the Unity engine (UnityEngine): AudioSource and AudioListener as plain state; no audio output.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[SerializeField]
		private AudioClip m_Clip;
		[SerializeField]
		private float m_Volume = 1f;
		[SerializeField]
		private float m_Pitch = 1f;
		[SerializeField]
		private bool m_Mute;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = value; }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = value; }
		}

		public bool mute
		{
			get { return m_Mute; }
			set { m_Mute = value; }
		}

		// Set by Play, cleared by Stop (nothing ends a sound by itself).
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
