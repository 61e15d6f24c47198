using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FenbeTra
{
	/// <summary>
	/// Finds the screens (UIRoots, active or not) of every scene as it loads and hands them out by GameObject name.
	/// </summary>
	public class UIDirectory : MonoBehaviour
	{
		public static UIDirectory Instance { get; private set; }

		private readonly Dictionary<string, UIRoot> roots = new Dictionary<string, UIRoot>();

		private void Awake()
		{
			// A later directory's Awake replaces Instance; screens register with whichever is
			// current.
			Instance = this;
			SceneManager.sceneLoaded += HandleSceneLoaded;
			// Its own scene is registered here directly; if sceneLoaded also reports it,
			// UIRoot.Initialize ignores the repeat.
			RegisterScene(gameObject.scene);
		}

		private void OnDestroy()
		{
			SceneManager.sceneLoaded -= HandleSceneLoaded;
		}

		private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			RegisterScene(scene);
		}

		private void RegisterScene(Scene scene)
		{
			foreach (GameObject rootObject in scene.GetRootGameObjects())
			{
				// Includes inactive screens, so closed screens are found and registered too.
				foreach (UIRoot root in rootObject.GetComponentsInChildren<UIRoot>(true))
				{
					root.Initialize();
				}
			}
		}

		/// <summary>
		/// Null for a name never registered.
		/// </summary>
		public UIRoot Get(string name)
		{
			UIRoot root;
			roots.TryGetValue(name, out root);
			return root;
		}

		public bool Exists(string name)
		{
			// A screen of an unloaded scene that was never shown is destroyed without OnDestroy: it compares equal to null
			return Get(name) != null;
		}

		internal void Register(UIRoot root)
		{
			// Keyed by GameObject name: a second screen with the same name replaces the first.
			roots[root.name] = root;
		}

		internal void Unregister(UIRoot root)
		{
			UIRoot registered;
			// Removes the entry only if it is this screen, so destroying a replaced duplicate
			// keeps the newer one.
			if (roots.TryGetValue(root.name, out registered) && registered == root)
			{
				roots.Remove(root.name);
			}
		}
	}
}
