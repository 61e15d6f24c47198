using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FenbeTra;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Ratify.Player
{
	/// <summary>
	/// The host: does the Unity player's part. Builds the boot scene and each scene as the game loads it,
	/// runs frames, and turns typed commands into input.
	/// </summary>
	public static class Program
	{
		// Game time run after each command
		private const float Stretch = 1f;

		public static int Main(string[] args)
		{
			// the engine seeds its random numbers anew at each start; RATIFY_SEED fixes the seed so that a typed game replays
			string seed = Environment.GetEnvironmentVariable("RATIFY_SEED");
			UnityEngine.Random.InitState(seed != null ? int.Parse(seed, CultureInfo.InvariantCulture) : Environment.TickCount);
			Start();
			Console.WriteLine("Type 'help' for the commands.");
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line);
				if (!Execute(line))
				{
					break;
				}
			}
			return 0;
		}

		/// <summary>Builds the boot scene; the game's start-up component takes it from there.</summary>
		public static void Start()
		{
			Scenes.Register();
			Engine.BuildScene("Boot", Scenes.BuildBoot);
			Engine.Run(Stretch);
		}

		/// <summary>Runs one typed command, then a stretch of game time. False on quit.</summary>
		public static bool Execute(string line)
		{
			var words = Split(line);
			string verb = words[0].ToLowerInvariant();
			if (holding && verb != "list")
			{
				// the next command first lets go of a held touch
				holding = false;
				HostInput.SetMouseButton(0, false);
				HostInput.EndTouch(0);
				Engine.Frame();
			}
			try
			{
				switch (verb)
				{
					case "hold":
						Hold(Find(words[1]));
						break;
					case "quit":
						return false;
					case "help":
						Console.WriteLine("list | click NAME | drag NAME NAME | pinch FACTOR | slide NAME VALUE | key KEY | type NAME TEXT | link NAME ID | hold NAME | wait SECONDS | quit");
						Console.WriteLine("NAME is an object's name as 'list' shows it, or a path Parent/Child.");
						return true;
					case "list":
						List();
						return true;
					case "click":
						Report(HostUI.Click(Find(words[1])) || WorldClick(Find(words[1])), "nothing took the click");
						break;
					case "drag":
						Drag(Find(words[1]), Find(words[2]));
						break;
					case "pinch":
						Pinch(float.Parse(words[1], CultureInfo.InvariantCulture));
						break;
					case "key":
						HostInput.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
						break;
					case "link":
						Report(HostUI.ClickLink(Find(words[1]), words[2]), "no such link");
						break;
					case "type":
						// the text follows the name (and its closing quote), searched after the verb
						int end = line.IndexOf(words[1], words[0].Length) + words[1].Length;
						Report(HostUI.Type(Find(words[1]), line.Substring(end < line.Length && line[end] == '"' ? end + 1 : end).Trim()), "not an input field");
						break;
					case "slide":
						var bar = Find(words[1]).GetComponent<Scrollbar>();
						bool slides = bar != null && bar.interactable;
						Report(slides, "not a slider");
						if (slides)
						{
							bar.value = float.Parse(words[2], CultureInfo.InvariantCulture);
						}
						break;
					case "wait":
						Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
						return true;
					default:
						Console.WriteLine("Unknown command '" + verb + "'. Type 'help'.");
						return true;
				}
			}
			catch (IndexOutOfRangeException)
			{
				Console.WriteLine("Missing argument. Type 'help'.");
				return true;
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException)
			{
				Console.WriteLine(e.Message);
				return true;
			}
			Engine.Run(Stretch);
			return true;
		}

		private static void Report(bool done, string otherwise)
		{
			if (!done)
			{
				Console.WriteLine(otherwise);
			}
		}

		private static string[] Split(string line)
		{
			var words = new List<string>();
			bool quoted = false;
			var word = new System.Text.StringBuilder();
			foreach (char c in line + " ")
			{
				if (c == '"')
				{
					quoted = !quoted;
				}
				else if (c == ' ' && !quoted)
				{
					if (word.Length > 0)
					{
						words.Add(word.ToString());
					}
					word.Length = 0;
				}
				else
				{
					word.Append(c);
				}
			}
			return words.ToArray();
		}

		/// <summary>Active objects in the order 'list' shows them: open screens first, then the rest.</summary>
		private static IEnumerable<Transform> Visible()
		{
			var screens = UnityEngine.Object.FindObjectsOfType<UIRoot>().Where(x => x.IsOpen).SelectMany(x => x.GetComponentsInChildren<Transform>());
			return screens.Concat(UnityEngine.Object.FindObjectsOfType<Transform>()).Distinct();
		}

		/// <summary>An active object by name or path (Parent/Child); NAME#2 is the second of that name.</summary>
		public static GameObject Find(string name)
		{
			int index = 1;
			int hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
			{
				name = name.Substring(0, hash);
			}
			var parts = name.Split('/');
			var match = Visible().Where(t => t.name == parts[parts.Length - 1] && Matches(t.parent, parts, parts.Length - 2)).Skip(index - 1).FirstOrDefault();
			if (match == null)
			{
				throw new ArgumentException("No object '" + name + "' on screen. Type 'list'.");
			}
			return match.gameObject;
		}

		private static bool Matches(Transform parent, string[] parts, int index)
		{
			for (; index >= 0; index--, parent = parent.parent)
			{
				if (parent == null || parent.name != parts[index])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Prints the open screens (a plain UIRoot: while active) with their buttons, toggles, fields and texts, and the world's pickable objects.</summary>
		public static void List()
		{
			// each active object numbered as Find counts it
			var visible = Visible().ToList();
			var counts = new Dictionary<string, int>();
			var number = new Dictionary<Transform, int>();
			foreach (var x in visible)
			{
				int n;
				counts[x.name] = number[x] = counts.TryGetValue(x.name, out n) ? n + 1 : 1;
			}
			foreach (var root in UnityEngine.Object.FindObjectsOfType<UIRoot>().Where(x => x.IsOpen || (x.GetType() == typeof(UIRoot) && x.gameObject.activeSelf)))
			{
				Console.WriteLine("[" + root.name + "]");
				foreach (var t in root.GetComponentsInChildren<Transform>())
				{
					var line = Describe(t.gameObject);
					if (line != null)
					{
						int count = number[t];
						Console.WriteLine("  " + line.Replace(" " + t.name, " " + t.name + (count > 1 ? "#" + count : "")));
					}
				}
			}
			// UI outside the screens (the debug console...)
			foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(x => x.GetComponentInParent<Canvas>() != null && x.GetComponentInParent<UIRoot>() == null))
			{
				var line = Describe(t.gameObject);
				if (line != null)
				{
					Console.WriteLine("[canvas] " + line);
				}
			}
			// a convention's popup in the world while open, named by its state
			foreach (var popup in UnityEngine.Object.FindObjectsOfType<StatePopup>().Where(x => x.GetComponentInParent<ConventionPawn>() != null && x.transform.Find("PopupCanvasGroup").gameObject.activeSelf))
			{
				Console.WriteLine("[StatePopup " + popup.GetComponentInParent<State>().Data.DisplayName + "]");
				foreach (var line in popup.GetComponentsInChildren<Transform>().Select(x => Describe(x.gameObject)).Where(x => x != null))
				{
					Console.WriteLine("  " + line);
				}
			}
			// numbered as Find counts them; a token says which it is
			var world = new List<string>();
			foreach (var x in visible)
			{
				int n = number[x];
				if (x.GetComponent<Collider>() != null && ((x.GetComponentInParent<Canvas>() == null && x.GetComponent<Clickable>() != null) || x.gameObject.layer == LayerMask.NameToLayer("Grabbable")))
				{
					var token = x.GetComponent<Token>();
					var npc = x.GetComponent<NPCPawn>();
					world.Add(x.name + (n > 1 ? "#" + n : "") + (token != null && token.Data != null ? " (" + token.Data.DisplayName + ")" : "")
						+ (npc != null && npc.Context != null ? " (" + npc.Context.Character.DisplayName + ")" : ""));
				}
			}
			if (world.Count > 0)
			{
				Console.WriteLine("[world] " + string.Join(", ", world));
			}
			// the map's camera: where it looks, and its zoom as MapDirector weighs the near camera against the far one
			foreach (var director in UnityEngine.Object.FindObjectsOfType<MapDirector>())
			{
				var weights = Kit.Get<float[]>(Kit.Get<Cinemachine.CinemachineMixingCamera>(director, "freelookCamera"), "m_Weights");
				var at = Kit.Get<Transform>(director, "freelookTarget").position;
				Console.WriteLine("[camera] looks at (" + Number(at.x) + ", " + Number(at.y) + "), zoom " + Number(weights[0]));
			}
			foreach (var label in HostGUI.Labels)
			{
				Console.WriteLine("[gui] " + label);
			}
		}

		private static string Describe(GameObject go)
		{
			var button = go.GetComponent<Button>();
			if (button != null)
			{
				return "button " + go.name + (button.interactable ? "" : " (off)");
			}
			if (go.GetComponent<UnityEngine.EventSystems.EventTrigger>() != null)
			{
				return "button " + go.name;
			}
			var toggle = go.GetComponent<Toggle>();
			if (toggle != null)
			{
				return "toggle " + go.name + (toggle.isOn ? " [x]" : " [ ]");
			}
			var bar = go.GetComponent<Scrollbar>();
			if (bar != null)
			{
				return "slider " + go.name + ": " + Number(bar.value) + (bar.interactable ? "" : " (off)");
			}
			var input = go.GetComponent<InputField>();
			if (input != null)
			{
				return "field " + go.name + ": " + input.text;
			}
			var text = go.GetComponent<TMP_Text>();
			if (text != null && !string.IsNullOrEmpty(text.text))
			{
				return "text " + go.name + ": " + text.text.Replace("\n", " ");
			}
			var plain = go.GetComponent<Text>();
			if (plain != null && !string.IsNullOrEmpty(plain.text))
			{
				return "text " + go.name + ": " + plain.text.Replace("\n", " ");
			}
			var image = go.GetComponent<Image>();
			if (image != null && image.sprite != null)
			{
				return "image " + go.name + ": " + image.sprite.name;
			}
			// a filled image without a sprite (a pie chart's slice): how much of it is filled
			if (image != null && image.fillAmount > 0)
			{
				return "image " + go.name + ": fill " + Number(image.fillAmount);
			}
			return null;
		}

		private static string Number(float value)
		{
			return value.ToString("0.###", CultureInfo.InvariantCulture);
		}

		private static Vector2 ScreenPoint(GameObject go)
		{
			// an overlay canvas is in pixels; a camera canvas is seen by its camera; a world object by its scene's camera
			var canvas = go.GetComponentInParent<Canvas>();
			var camera = canvas != null ? canvas.worldCamera : UnityEngine.Object.FindObjectsOfType<Camera>().Where(x => x.isActiveAndEnabled && x.gameObject.scene == go.scene).DefaultIfEmpty(Camera.main).First();
			if (camera == null)
			{
				return go.transform.position;
			}
			return camera.WorldToScreenPoint(go.transform.position);
		}

		private static bool holding;

		/// <summary>A touch that begins on an object and stays down until the next command (other than 'list').</summary>
		private static void Hold(GameObject go)
		{
			var point = ScreenPoint(go);
			HostInput.SetMousePosition(point);
			HostInput.SetMouseButton(0, true);
			HostInput.SetTouch(0, point);
			holding = true;
		}

		/// <summary>A tap on a world object: a touch that begins and ends on it.</summary>
		private static bool WorldClick(GameObject go)
		{
			if (go.GetComponent<Collider>() == null)
			{
				return false;
			}
			var point = ScreenPoint(go);
			HostInput.SetMousePosition(point);
			HostInput.PressMouseButton(0);
			HostInput.SetTouch(0, point);
			Engine.Frame();
			HostInput.EndTouch(0);
			Engine.Frame();
			return true;
		}

		/// <summary>A touch from one object onto another, over a few frames (a UI drag for screen objects).</summary>
		private static void Drag(GameObject from, GameObject to)
		{
			if (from.GetComponentInParent<Canvas>() != null && HostUI.Drag(from, to))
			{
				return;
			}
			Vector2 start = ScreenPoint(from);
			HostInput.SetMousePosition(start);
			HostInput.SetMouseButton(0, true);
			HostInput.SetTouch(0, start);
			Engine.Frame();
			Engine.Frame();
			const int steps = 10;
			for (int i = 1; i <= steps; i++)
			{
				// the target may move as the camera pans
				var point = Vector2.Lerp(start, ScreenPoint(to), i / (float)steps);
				HostInput.SetMousePosition(point);
				HostInput.SetTouch(0, point);
				Engine.Frame();
			}
			Engine.Frame();
			HostInput.SetMouseButton(0, false);
			HostInput.EndTouch(0);
			Engine.Frame();
		}

		/// <summary>Two fingers moving apart (factor above 1) or together around the screen's centre.</summary>
		private static void Pinch(float factor)
		{
			var centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
			float start = 100f;
			const int steps = 10;
			for (int i = 0; i <= steps; i++)
			{
				float spread = Mathf.Lerp(start, start * factor, i / (float)steps);
				HostInput.SetTouch(0, centre - new Vector2(spread, 0));
				HostInput.SetTouch(1, centre + new Vector2(spread, 0));
				Engine.Frame();
			}
			HostInput.EndTouch(0);
			HostInput.EndTouch(1);
			Engine.Frame();
		}
	}
}
