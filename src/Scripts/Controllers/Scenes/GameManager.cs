/*
 * Singleton that holds the serialized database, settings and string table along with the live
 * Session, and runs scene-group transitions. GenerateNewGame builds a new Session from a Mode.
 * ContinueGame takes a loaded Session and picks the scene group from its Phase. LoadSceneGroup
 * turns a group name into scene names, and TransitionScenes_CR unloads and loads scenes additively
 * behind the loading panel, calling Deinitialize and Initialize on every ISceneController around
 * that work. loadedScenes records the last set so the next transition can keep the scenes both
 * share.
 */
using braneVan;
using FenbeTra;
using FenbeTra.Utilities;
using Ratify.Data;
using Ratify.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Ratify.Data.Mode;

namespace Ratify
{
	public class GameManager : MonoBehaviour
	{
		// Singleton
		public static GameManager Instance { get; private set; }

		/// <summary>
		/// Named groups of scene names. LoadSceneGroup_CR matches a group by its name and joins the
		/// scenes of every group that matches.
		/// </summary>
		[SerializeField]
		private SceneGroup[] sceneGroups = new SceneGroup[0];
		// Database used by the level
		[SerializeField]
		private Database database;
		// Settings to apply to the level
		[SerializeField]
		private Settings settings;

		[SerializeField]
		private StringLookup strings;

		private Session session;

		/// <summary>
		/// The scenes from the last finished transition. It starts empty, so the first transition
		/// unloads nothing.
		/// </summary>
		private string[] loadedScenes = new string[0];

		private SaveManager saveManager;

		// Accessors
		public Database Database
		{
			get { return database; }
		}
		public Settings Settings
		{
			get { return settings; }
		}
		public Session Session
		{
			get { return session; }
		}
		public StringLookup Strings
		{
			get { return strings; }
		}

		private void Awake()
		{
			Instance = this;
		}

		// Start is called before the first frame update
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
			if (session != null)
			{
				// Playtime adds up in seconds whenever a session is set, including while scenes
				// are loading.
				session.Playtime += Time.deltaTime;
			}
		}

		/// <summary>
		/// Until Init runs, saveManager is null and SaveGame does nothing.
		/// </summary>
		public void Init()
		{
			saveManager = FindObjectOfType<SaveManager>();
		}

		public IEnumerator SaveGame()
		{
			if (saveManager != null)
			{
				var success = new Ref<bool>();
				yield return saveManager.SaveGame(success);
				if (!success)
				{
					// A failure is only logged, and the caller is not told about it.
					Debug.LogError("An error occured while saving!");
				}
			}
		}

		public void ContinueGame(Session session)
		{
			this.session = session;

			// A phase not listed here loads nothing and leaves the current scenes in place.
			switch (session.Phase)
			{
				case GamePhase.FriendIntro:
					LoadSceneGroup("Map");
					break;

				case GamePhase.NewTurn:
					LoadSceneGroup("Map");
					break;

				case GamePhase.Interview:
					LoadSceneGroup("Interview");
					break;

				case GamePhase.CreatePamphlet:
					LoadSceneGroup("Editorial");
					break;

				case GamePhase.DistributePamplet:
					LoadSceneGroup("Map");
					break;
			}
		}

		public Session GenerateNewGame(Mode mode)
		{
			session = new Session();

			// Setup initial state list
			var states = database.Get<Data.State>();

			session.Customization.Mode.Value = mode;

			if (mode.Randomize)
			{
				// Picks one attitude set from the mode at random, then shuffles its attitudes. The
				// loop below indexes this set by i, so it needs at least as many entries as there
				// are Conventions.
				var stateAttitudes = mode.StateAttitudeSets.OrderBy(x => UnityEngine.Random.value).Select(x => x.Attitudes).FirstOrDefault().OrderBy(x => UnityEngine.Random.value).ToArray();

				// The conventions are shuffled, and in this branch only the convention states get
				// a StateMemento, paired by position with the shuffled attitudes. For example,
				// conventions A, B, C shuffled to C, A, B with attitudes shuffled to x, y, z give
				// the pairs C-x, A-y and B-z.
				session.Conventions = mode.Conventions.OrderBy(x => UnityEngine.Random.value).Select(x => new DatabaseRef<Data.State>(x)).ToList();

				for (int i = 0; i < session.Conventions.Count; i++)
				{
					var state = new StateMemento();
					state.Data.Value = session.Conventions[i].Value;
					state.Attitude = stateAttitudes[i];

					session.States.Add(state);
				}
			}
			else
			{
				// Without randomizing, every state in the database gets a memento with the mode's
				// fixed attitude, and the conventions keep the mode's order.
				foreach (var state in states)
				{
					var memento = new StateMemento();
					memento.Data.Value = state;
					memento.Attitude = mode.GetStateAttitude(state);
					session.States.Add(memento);
				}

				session.Conventions = new List<DatabaseRef<Data.State>>(mode.Conventions.Select(x => new DatabaseRef<Data.State>(x)).ToList());
			}

			// Setup character list
			var characters = database.Get<InterviewContext>();

			foreach (var character in characters)
			{
				var memento = new CharacterMemento();
				memento.Context.Value = character;

				session.Characters.Add(memento);
			}

			// Randomize opponent's starting location
			session.Map.OpponentLocation.Value = database.Get<Data.State>().OrderBy(x => UnityEngine.Random.value).FirstOrDefault();

			// Setup token stats for each category
			var tokenCategories = database.Get<TokenCategory>();

			foreach (var category in tokenCategories)
			{
				var stats = new TokenCategoryStats();
				stats.Category = new DatabaseRef<TokenCategory>(category);

				// Adds one zero per round of the mode, so three rounds give each category the
				// entries 0, 0, 0.
				for (int i = 0; i < mode.Rounds.Length; i++)
				{
					stats.Rounds.Add(0);
				}

				session.TokenStats.Add(stats);
			}

			return session;
		}

		public void LoadSceneGroup(string id, bool reloadShared = false)
		{
			StartCoroutine(LoadSceneGroup_CR(id, reloadShared));
		}

		public IEnumerator LoadSceneGroup_CR(string id, bool reloadShared = false)
		{
			var group = sceneGroups.Where(x => x.name == id);
			if (group == null) throw new Exception($"Scene group with name '{id}' does not exist");

			string[] scenes = group.SelectMany(x => x.Scenes).ToArray();

			yield return TransitionScenes_CR(reloadShared, scenes);
		}

		private IEnumerator TransitionScenes_CR(bool reloadShared, params string[] scenes)
		{
			Ratify.UI.Loader loader = (UIDirectory.Instance.Get("Loading") as Ratify.UI.Loader);
			loader.SetProgress(string.Empty, 0);
			loader.Open();

			// Waits half a second after the loader opens before any scene work starts.
			yield return new WaitForSeconds(0.5f);

			string[] unloadScenes = loadedScenes;
			string[] loadScenes = scenes;

			// Only unload and reload scenes that we're not sharing
			if (!reloadShared)
			{
				// With loaded scenes UI and Map and a target of UI and Interview, only Map is
				// unloaded, only Interview is loaded and UI is kept. When reloadShared is true,
				// all loaded scenes are unloaded and all target scenes are loaded.
				var sharedScenes = loadedScenes.Intersect(scenes).ToArray();
				unloadScenes = loadedScenes.Except(sharedScenes).ToArray();
				loadScenes = scenes.Except(sharedScenes).ToArray();
			}

			// Track scene loading progress
			float currentStep = 0;
			// Progress is the share of finished steps: with one unload and one load it reports 0
			// and then 0.5. With no steps, the loops never run, so nothing is divided.
			float loadSteps = unloadScenes.Length + loadScenes.Length;

			// Get scene controllers from current scene
			var controllers = FindObjectsOfType<MonoBehaviour>().OfType<ISceneController>().ToArray();

			// Deinitialize scene controllers
			if (controllers.Length > 0)
			{
				foreach (var controller in controllers)
				{
					// Each Deinitialize is waited on in turn, and all of them finish before any
					// scene unloads.
					yield return controller.Deinitialize(session);
				}
			}

			// Unload previous scenes
			foreach (string scene in unloadScenes)
			{
				loader.SetProgress("Unloading " + scene + "...", currentStep / loadSteps);
				yield return SceneManager.UnloadSceneAsync(scene);
				currentStep++;
			}

			// Load new scenes
			foreach (string scene in loadScenes)
			{
				loader.SetProgress("Loading " + scene + "...", currentStep / loadSteps);
				yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
				currentStep++;
			}

			// Initialize scene controllers
			yield return new WaitForEndOfFrame();
			controllers = FindObjectsOfType<MonoBehaviour>().OfType<ISceneController>().ToArray();

			if (controllers.Length > 0)
			{
				foreach (var controller in controllers)
				{
					// Each Initialize is waited on in turn, so a slow controller keeps the loader
					// open.
					yield return controller.Initialize(session);
				}
			}

			// Done
			loader.SetProgress("Cleaning up...", 1);
			yield return Resources.UnloadUnusedAssets();

			// Recorded only once the whole transition has finished.
			loadedScenes = scenes;
			loader.Close();
		}
	}
}
