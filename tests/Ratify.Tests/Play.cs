using System;
using System.IO;
using Ratify.Player;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ratify.Tests
{
	/// <summary>Starts the game as the player does, on a fresh engine and a fresh teacher-tool folder.</summary>
	public static class Play
	{
		/// <summary>The teacher-tool settings of alice, signed in and online.</summary>
		public const string Alice = "{\"user\": \"alice\", \"online\": true}";

		public static string Server { get; private set; }

		public static void Start(string settings = null)
		{
			// Leaves no objects or singletons from an earlier test.
			Engine.Reset();
			// A new folder on every Start, so saves and stats never carry over between tests.
			Server = Path.Combine(Path.GetTempPath(), "ratify-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Server);
			braneVan.braneVanConnector.Folder = Server;
			// With null, no settings file is written; WebTests show this gives an anonymous user.
			if (settings != null)
			{
				File.WriteAllText(Path.Combine(Server, "settings.json"), settings);
			}
			Program.Start();
		}

		/// <summary>Starts the game again on a fresh engine, keeping the teacher-tool folder (its saves).</summary>
		public static void Restart()
		{
			Engine.Reset();
			Program.Start();
		}

		/// <summary>Typed commands, one after another, as a person types them.</summary>
		public static void Do(params string[] lines)
		{
			foreach (var line in lines)
			{
				Program.Execute(line);
			}
		}
	}
}
