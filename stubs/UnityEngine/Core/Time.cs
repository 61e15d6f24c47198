// Stand-in of the Unity engine (UnityEngine): Time, driven by Engine's fixed frame step.
namespace UnityEngine
{
	public static partial class Time
	{
		private static float scale = 1f;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			scale = 1f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			time = 0f;
			frameCount = 0;
		}
	}
}
