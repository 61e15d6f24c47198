// Stand-in of the Unity engine (UnityEngine): ScreenCapture; nothing is drawn, so no file is written.
namespace UnityEngine
{
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename)
		{
			Debug.Log("ScreenCapture: no screen in the stand-in, " + filename + " not written");
		}
	}
}
