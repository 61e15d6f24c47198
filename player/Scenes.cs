using System;
using System.Collections.Generic;
using braneVan;
using FenbeTra;
using FenbeTra.Utilities;
using Ratify.Data;
using Ratify.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Ratify.Player
{
	/// <summary>
	/// The editor's saved scenes, as code: the boot scene, and each scene of GameManager's scene groups,
	/// built as the stand-in loads it.
	/// </summary>
	public static partial class Scenes
	{
		// Scene groups as GameManager loads them (name → scenes)
		private static readonly Dictionary<string, string[]> groups = new Dictionary<string, string[]>
		{
			{ "Frontend", new[] { "Frontend" } },
			{ "Map", new[] { "Map", "MapUI" } },
			{ "Interview", new[] { "Interview", "InterviewUI" } },
			{ "Editorial", new[] { "Editorial" } },
			{ "GameOver", new[] { "GameOver" } },
		};

		private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
		{
			{ "Frontend", BuildFrontend },
			{ "Map", BuildMap },
			{ "MapUI", BuildMapUI },
			{ "Interview", BuildInterview },
			{ "InterviewUI", BuildInterviewUI },
			{ "Editorial", BuildEditorial },
			{ "GameOver", BuildGameOver },
			{ "InterviewCity", () => { } },
			{ "InterviewTown", () => { } },
			{ "InterviewFarm", () => { } },
		};

		private static bool registered;

		/// <summary>Builds each scene as it loads; first in line, so the game's own handlers see it built.</summary>
		public static void Register()
		{
			if (!registered)
			{
				registered = true;
				SceneManager.sceneLoaded += (scene, mode) =>
				{
					Action build;
					if (builders.TryGetValue(scene.name, out build))
					{
						build();
					}
				};
			}
		}

		public static void BuildBoot()
		{
			var camera = Kit.Obj("Main Camera").AddComponent<Camera>();
			camera.tag = "MainCamera";
			Kit.Obj("EventSystem").AddComponent<EventSystem>();

			var game = Kit.Obj("GameManager").AddComponent<GameManager>();
			Kit.Set(game, "database", Resources.Load<Database>("Database"));
			Kit.Set(game, "settings", Resources.Load<Settings>("Settings"));
			Kit.Set(game, "strings", Resources.Load<StringLookup>("Strings"));
			var sceneGroups = new List<SceneGroup>();
			foreach (var pair in groups)
			{
				var group = ScriptableObject.CreateInstance<SceneGroup>();
				group.name = pair.Key;
				Kit.Set(group, "scenes", pair.Value);
				sceneGroups.Add(group);
			}
			Kit.Set(game, "sceneGroups", sceneGroups.ToArray());

			var web = Kit.Obj("WebManager").AddComponent<WebManager>();
			Kit.Set(web, "m_braneVan", web.gameObject.AddComponent<braneVanConnector>());
			Kit.Set(web, "m_Brainpop", web.gameObject.AddComponent<BrainpopConnector>());
			Kit.Set(web, "m_Analytics", web.gameObject.AddComponent<Analytics>());
			Kit.Obj("SaveManager").AddComponent<SaveManager>();

			var canvas = Kit.Obj("Canvas").AddComponent<Canvas>();
			Kit.Obj("UIDirectory").AddComponent<UIDirectory>();
			Kit.Screen<Loader>("Loading", canvas.transform);
			Kit.Obj("BuildNumber", canvas).AddComponent<BuildNumber>();
			BuildDebug(canvas.transform);

			Kit.Obj("Boot").AddComponent<Boot>();
		}

		private static void BuildFrontend()
		{
			Kit.Make<FrontendController>("FrontendController");
			var canvas = Kit.Obj("Canvas").AddComponent<Canvas>();
			var splash = Kit.Screen<Splash>("Splash", canvas.transform);
			Kit.Set(Kit.Get<SplashSequence>(splash, "splashSequence"), "m_Logos", new[] { Kit.Obj("Logo", splash) });
			// The title's on/off timelines (editor assets): it hides when the off one stops
			var title = Kit.Screen<Titlescreen>("Titlescreen", canvas.transform);
			Kit.Get<UnityEngine.Playables.PlayableDirector>(title, "onTimeline").playableAsset = Kit.Timeline(0.5f);
			Kit.Get<UnityEngine.Playables.PlayableDirector>(title, "offTimeline").playableAsset = Kit.Timeline(0.5f);
			Kit.Screen<Credits>("Credits", canvas.transform);
			Kit.Screen<ModeSelect>("ModeSelect", canvas.transform);
			Kit.Screen<NewGamePopup>("NewGameConfirmPopup", canvas.transform);

			// One toggle per pawn, copied from the pool's first child
			var creator = Kit.Screen<CharacterCreator>("CharacterCreator", canvas.transform);
			Kit.Obj("Image", Kit.ToggleTemplate(Kit.Get<Pool>(creator, "pawnPool"), "Pawn")).AddComponent<Image>();

			Disconnected(Kit.Screen<DisconnectedNewUI>("DisconnectedNew", canvas.transform), "The server cannot be reached.");
			Disconnected(Kit.Screen<DisconnectedLoadUI>("DisconnectedLoad", canvas.transform), "The server cannot be reached.");
		}

		/// <summary>A popup for when the server can't be reached, with its messages (editor texts), so that 'list' tells which part shows.</summary>
		private static void Disconnected(Component popup, string unreachable)
		{
			popup.gameObject.AddComponent<UIRoot>();
			Kit.Obj("notice", Kit.Get<GameObject>(popup, "content").transform).AddComponent<Text>().text = unreachable;
			Kit.Obj("notice", Kit.Get<GameObject>(popup, "failedContent").transform).AddComponent<Text>().text = "Reconnecting failed.";
			Kit.Obj("notice", Kit.Get<GameObject>(popup, "reconnecting").transform).AddComponent<Text>().text = "Reconnecting...";
		}
	}
}
