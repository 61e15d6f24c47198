using System;
using System.IO;
using System.Linq;
using FenbeTra;
using Ratify.Data;
using Ratify.Player;
using UnityEngine;
using Xunit;

namespace Ratify.Tests
{
	public class InterviewTests
	{
		private const string Alice = "{\"user\": \"alice\", \"online\": true}";

		/// <summary>A new game resumed in an interview (as a saved game resumes), holding the given tokens.</summary>
		private static Session Interview(string context, params string[] tokens)
		{
			Play.Start(Alice);
			Play.Do("wait 2");
			var game = GameManager.Instance;
			var session = game.GenerateNewGame(game.Database.Get<Mode>(Constants.Modes.HISTORICAL));
			session.Phase = GamePhase.Interview;
			session.InterviewContext.Value = Resources.Load<InterviewContext>("Data/InterviewContexts/" + context);
			foreach (var token in tokens)
			{
				session.Tokens.Add(new TokenMemento { Data = { Value = Resources.Load<Data.Token>("Data/Tokens/" + token) } });
			}
			game.ContinueGame(session);
			Play.Do("wait 3");
			return session;
		}

		[Fact]
		public void Scratch()
		{
			var log = new StringWriter();
			var old = Console.Out;
			Console.SetOut(log);
			try
			{
				Interview("PieterVanDyke", "NoBillOfRights");
				foreach (var line in File.ReadAllLines("/tmp/ratify/iv/cmds.txt"))
				{
					Console.WriteLine("> " + line);
					Program.Execute(line);
				}
			}
			finally
			{
				Console.SetOut(old);
				File.WriteAllText("/tmp/ratify/iv/out.txt", log.ToString());
			}
		}
	}
}
