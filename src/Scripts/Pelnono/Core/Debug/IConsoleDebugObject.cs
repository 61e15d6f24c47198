namespace Pelnono.Debugging
{
	/// <summary>
	/// An object that writes debug text into the console while it is open.
	/// </summary>
	public interface IConsoleDebugObject
	{
		void RenderDebugText(ConsoleDebugRenderer inRenderer);
	}
}
