// Stand-in of the Unity engine (UnityEngine.StandIn): hooks input and physics into the frame loop (once, on first use).
namespace UnityEngine.StandIn
{
	internal static class StandInHooks
	{
		static StandInHooks()
		{
			Engine.EarlyFrame += EarlyFrame;
			Engine.Resetting += Reset;
		}

		// touching this runs the static constructor
		internal static void Ensure()
		{
		}

		private static void EarlyFrame()
		{
			HostInput.Step();
			// physics steps with the fixed update, which does not run at time scale 0
			if (Time.timeScale > 0f)
			{
				PhysicsWorld.Step();
			}
		}

		private static void Reset()
		{
			HostInput.Reset();
			HostUI.Reset();
			PhysicsWorld.Reset();
		}
	}
}
