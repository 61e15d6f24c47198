// Stand-in of the Unity engine (UnityEngine): Debug, LogType, Application and Screen.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static partial class Debug
	{
		public static bool isDebugBuild { get { return Engine.IsDevelopmentBuild; } }

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		/// <summary>
		/// The context object is ignored in this stub; Unity uses it to point at that object from
		/// the Console.
		/// </summary>
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, Format(format, args), null); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, Format(format, args), null); }

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
		}

		/// <summary>
		/// This and DrawLine draw nothing in this stub; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		private static string Format(string format, object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}

		private static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = "";
			switch (type)
			{
				case LogType.Warning:
					prefix = "[Warning] ";
					break;
				case LogType.Error:
					prefix = "[Error] ";
					break;
				case LogType.Exception:
					prefix = "[Exception] ";
					break;
			}
			Console.Out.WriteLine(prefix + text + (string.IsNullOrEmpty(stackTrace) ? "" : Environment.NewLine + stackTrace));
			Application.RaiseLog(text, stackTrace ?? "", type);
		}
	}

	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static int targetFrameRate { get; set; } = -1;

		public static bool isMobilePlatform { get { return false; } }

		public static string version { get { return "1.0"; } }

		// The host reads Engine.QuitRequested.
		public static void Quit()
		{
			Engine.Quit();
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}
	}

	public static partial class Screen
	{
		/// <summary>
		/// Fixed at 1280×720 in this stub; Unity gives the current screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}
}
