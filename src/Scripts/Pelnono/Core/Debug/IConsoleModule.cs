namespace Pelnono.Debugging
{
	/// <summary>
	/// A part of the game that the console pauses, tells about time scale changes and asks for stats.
	/// </summary>
	public interface IConsoleModule
	{
		bool Paused { set; }

		void OnTimeScaleChanged(float inTimeScale);

		void ReportStats(ConsoleStats ioStats);
	}
}
