// Stand-in of the Unity engine (UnityEngine): GameObject, with activation and component lookup.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		[NonSerialized]
		internal readonly List<Component> components = new List<Component>();
		[NonSerialized]
		internal bool activeSelfFlag = true;
		// part of a Resources prefab: never active, never woken
		[NonSerialized]
		internal bool isAsset;
		// scene of a root object (children use their root's)
		[NonSerialized]
		internal SceneData sceneData;
		[NonSerialized]
		private string tagName = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			Transform t = new Transform();
			t.AttachTo(this);
			components.Add(t);
			if (!asset)
			{
				Engine.Register(this);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfFlag)
				{
					return false;
				}
				Transform parent = transform.parent;
				return parent == null ? !isAsset : parent.gameObject.activeInHierarchy;
			}
		}

		public bool isStatic { get; set; }

		/// <summary>
		/// Any value is kept in this stub; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is stored and CompareTag just compares text; Unity reports an error for a tag
		/// that is not defined in the tag manager.
		/// </summary>
		public string tag
		{
			get { return tagName; }
			set { tagName = value; }
		}

		public bool CompareTag(string tag)
		{
			return tagName == tag;
		}

		public Scene scene
		{
			get
			{
				GameObject root = transform.root.gameObject;
				return new Scene(root.sceneData);
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (was != activeInHierarchy)
			{
				Engine.RefreshTree(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			Collect(this, typeof(T), found, false, true);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, typeof(T), found, includeInactive, false);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, typeof(T), found, includeInactive, false);
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			Transform t = transform;
			while (t != null)
			{
				if (t.gameObject.activeInHierarchy || t.gameObject.InActiveAsset())
				{
					object c = t.gameObject.GetComponent(typeof(T));
					if (c != null)
					{
						return (T)c;
					}
				}
				t = t.parent;
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Transform t = transform;
			while (t != null)
			{
				if (includeInactive || t.gameObject.activeInHierarchy || t.gameObject.InActiveAsset())
				{
					Collect(t.gameObject, typeof(T), found, true, true);
				}
				t = t.parent;
			}
			return found.ToArray();
		}

		// Depth first, self included; inactive objects skipped unless asked (prefab assets count as active).
		private static void Collect<T>(GameObject go, Type type, List<T> found, bool includeInactive, bool selfOnly)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.InActiveAsset())
			{
				return;
			}
			foreach (Component c in go.components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					found.Add((T)(object)c);
				}
			}
			if (selfOnly)
			{
				return;
			}
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; i++)
			{
				Collect(t.GetChild(i).gameObject, type, found, includeInactive, false);
			}
		}

		// Inside a prefab asset, "active" means active as it would be once instantiated.
		internal bool InActiveAsset()
		{
			if (!isAsset || !activeSelfFlag)
			{
				return false;
			}
			Transform parent = transform.parent;
			return parent == null || parent.gameObject.InActiveAsset();
		}
	}
}
