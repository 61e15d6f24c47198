// Stand-in of the Unity engine (UnityEngine): ParticleSystem as plain data (no particles); its module structs write through.
namespace UnityEngine
{
	/// <summary>
	/// The main and trails modules read and write this system's two stored colors. Play has an
	/// empty body, unlike Unity, where it starts emission.
	/// </summary>
	public class ParticleSystem : Component
	{
		[SerializeField]
		private MinMaxGradient m_StartColor = new MinMaxGradient();
		[SerializeField]
		private MinMaxGradient m_TrailColor = new MinMaxGradient();

		public MainModule main { get { return new MainModule(this); } }

		public TrailModule trails { get { return new TrailModule(this); } }

		public void Play()
		{
		}

		public struct MainModule
		{
			private readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxGradient startColor
			{
				get { return system.m_StartColor; }
				set { system.m_StartColor = value; }
			}
		}

		public struct TrailModule
		{
			private readonly ParticleSystem system;

			internal TrailModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxGradient colorOverLifetime
			{
				get { return system.m_TrailColor; }
				set { system.m_TrailColor = value; }
			}
		}

		[System.Serializable]
		public struct MinMaxGradient
		{
			public Color colorMin;
			public Color colorMax;
			public Gradient gradient;

			public MinMaxGradient(Gradient gradient)
			{
				colorMin = Color.white;
				colorMax = Color.white;
				this.gradient = gradient;
			}

			public static implicit operator MinMaxGradient(Gradient gradient)
			{
				return new MinMaxGradient(gradient);
			}
		}
	}
}
