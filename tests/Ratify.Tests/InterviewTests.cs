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

		/// <summary>Clicks the option (or award) whose text holds `words`, as a person reads and clicks it.</summary>
		private static void Choose(string words)
		{
			var text = UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().First(x => words.Split('|').Any(x.text.Contains) && (x.transform.parent.name.StartsWith("Choice") || x.transform.parent.name.StartsWith("Award")));
			Play.Do("click " + text.transform.parent.name, "wait 1.5");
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
					if (line == "mdrag") { var tok = UnityEngine.Object.FindObjectsOfType<Token>().First(); var hand = UnityEngine.Object.FindObjectOfType<Hand>(); var cam = Camera.main; Vector2 a = cam.WorldToScreenPoint(tok.transform.position); var slot = GameObject.Find("Slot1"); Vector2 b = cam.WorldToScreenPoint(slot.transform.position);
						UnityEngine.StandIn.HostInput.SetTouch(0, a); for (int i = 0; i < 14; i++) { UnityEngine.StandIn.Engine.Frame(); Console.WriteLine("f" + i + " held=" + (hand.HeldObject != null) + " hand=" + hand.transform.position + " tok=" + tok.transform.position + " handEnabled=" + hand.enabled + " tc=" + Input.touchCount + " ph=" + (Input.touchCount > 0 ? Input.GetTouch(0).phase.ToString() : "")); UnityEngine.StandIn.HostInput.SetTouch(0, Vector2.Lerp(a, b, i / 10f)); }
						UnityEngine.StandIn.HostInput.EndTouch(0); UnityEngine.StandIn.Engine.Frame(); Console.WriteLine("end tok=" + tok.transform.position + " parent " + tok.transform.parent.name); } else
					if (line == "ray") { var tok = UnityEngine.Object.FindObjectsOfType<Token>().First(); var cam = Camera.main; var sp = cam.WorldToScreenPoint(tok.transform.position); RaycastHit h; var ok = Physics.Raycast(cam.ScreenPointToRay(sp), out h, 1000f, LayerMask.GetMask("Grabbable")); Console.WriteLine("cam " + cam.transform.position + " sp " + sp + " hit " + ok + " " + (ok ? h.transform.name : "") + " layer " + tok.gameObject.layer + " mask " + LayerMask.GetMask("Grabbable") + " col " + tok.GetComponent<Collider>().bounds.size); } else
					if (line == "debug") { foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>()) if (t.name.StartsWith("Token(") || t.name=="Hand" || t.name.StartsWith("Slot") || t.name=="Tray") Console.WriteLine(t.name + " " + t.position + " " + t.lossyScale + " active=" + t.gameObject.activeInHierarchy + (t.GetComponent<Grabbable>()!=null? " grab=" + t.GetComponent<Grabbable>().enabled : "") + " parent=" + t.parent?.name); } else
					if (line.StartsWith("choose ")) Choose(line.Substring(7)); else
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
