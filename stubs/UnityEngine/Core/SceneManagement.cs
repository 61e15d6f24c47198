// Stand-in of the Unity engine (UnityEngine.SceneManagement): scenes as named groups of root objects, loaded through Engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	internal sealed class SceneData
	{
		public string name;
		public string path;
		public bool isLoaded;
	}

	public partial struct Scene
	{
		private readonly SceneData data;

		internal Scene(SceneData data)
		{
			this.data = data;
		}

		internal SceneData Data { get { return data; } }

		public string name { get { return data == null ? null : data.name; } }
		public string path { get { return data == null ? "" : data.path; } }
		public bool isLoaded { get { return data != null && data.isLoaded; } }

		public GameObject[] GetRootGameObjects()
		{
			// Roots are returned whether or not the scene is loaded, and none for a scene without
			// data; Unity throws ArgumentException when the scene is not loaded.
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (go.transform.parent == null && go.sceneData == data && data != null)
				{
					roots.Add(go);
				}
			}
			return roots.ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
		public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other).data == data; }
		public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
	}

	public static partial class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		// By name or by path ("Assets/Scenes/Map.unity" matches "Map" too).
		public static Scene GetSceneByName(string name)
		{
			return new Scene(Engine.FindScene(name));
		}

		public static Scene GetSceneByPath(string scenePath)
		{
			return new Scene(Engine.FindScene(scenePath));
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Engine.LoadSceneAsync(sceneName, mode);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return Engine.UnloadSceneAsync(Engine.FindScene(sceneName));
		}

		internal static void RaiseLoaded(SceneData scene, LoadSceneMode mode)
		{
			UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler != null)
			{
				handler(new Scene(scene), mode);
			}
		}
	}
}
