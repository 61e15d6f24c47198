// Stand-in of the Unity engine (UnityEngine.EventSystems): how a UI event reaches its handlers (as Unity's ExecuteEvents does).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	internal static class UIEvents
	{
		// Calls the handler on every active and enabled component of `go` that implements T.
		internal static void Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
		{
			if (go == null)
			{
				return;
			}
			foreach (T handler in Handlers<T>(go))
			{
				try
				{
					call(handler, data);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// The first object from `go` up its parents that has a handler of T.
		internal static GameObject GetEventHandler<T>(GameObject go) where T : class, IEventSystemHandler
		{
			Transform t = go == null ? null : go.transform;
			while (t != null)
			{
				if (Handlers<T>(t.gameObject).Count > 0)
				{
					return t.gameObject;
				}
				t = t.parent;
			}
			return null;
		}

		// Runs the event on the first object up the hierarchy that handles it; returns that object.
		internal static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(go);
			Execute(handler, data, call);
			return handler;
		}

		private static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
		{
			List<T> found = new List<T>();
			if (!go.activeInHierarchy)
			{
				return found;
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				T handler = c as T;
				Behaviour b = c as Behaviour;
				if (handler != null && (b == null || b.isActiveAndEnabled))
				{
					found.Add(handler);
				}
			}
			return found;
		}
	}
}
