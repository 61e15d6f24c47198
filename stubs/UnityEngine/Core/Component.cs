// Stand-in of the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour (messages and coroutines run by Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class Component : Object
	{
		[NonSerialized]
		internal GameObject owner;

		internal void AttachTo(GameObject go)
		{
			owner = go;
		}

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return owner.transform; } }

		internal override string ObjectName()
		{
			return owner != null ? owner.name : base.ObjectName();
		}

		internal override void SetObjectName(string value)
		{
			if (owner != null)
			{
				owner.name = value;
			}
			else
			{
				base.SetObjectName(value);
			}
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return owner.CompareTag(tag);
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
	}

	public partial class Behaviour : Component
	{
		[NonSerialized]
		internal bool enabledFlag = true;
		// Awake called
		[NonSerialized]
		internal bool awoken;
		// OnEnable called and OnDisable not yet
		[NonSerialized]
		internal bool enabledState;
		// Start called
		[NonSerialized]
		internal bool started;
		// made while a scene is being built: wakes when the build ends
		[NonSerialized]
		internal bool deferred;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag != value)
				{
					enabledFlag = value;
					Engine.Refresh(this);
				}
			}
		}

		public bool isActiveAndEnabled { get { return enabledState; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		[NonSerialized]
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// In this stub this starts false, unlike Unity, where useGUILayout is true by default.
		/// </summary>
		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
			{
				routine.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.Stop();
			}
		}
	}
}
