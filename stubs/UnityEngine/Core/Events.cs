// Stand-in of the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	// Listeners are runtime only (Unity's persistent calls are editor data): Instantiate gives a copy fresh events.
	public abstract partial class UnityEventBase
	{
		[NonSerialized]
		private readonly List<Delegate> listeners = new List<Delegate>();

		protected void AddDelegate(Delegate call)
		{
			if (call != null)
			{
				listeners.Add(call);
			}
		}

		protected void RemoveDelegate(Delegate call)
		{
			// Only the first matching listener is removed, so one added twice still runs once;
			// Unity's RemoveListener drops every match.
			int index = listeners.IndexOf(call);
			if (index >= 0)
			{
				listeners.RemoveAt(index);
			}
		}

		protected Delegate[] Listeners()
		{
			return listeners.ToArray();
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}
	}

	public partial class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

		public void Invoke()
		{
			foreach (Delegate d in Listeners())
			{
				((UnityAction)d)();
			}
		}
	}

	public partial class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Listeners())
			{
				((UnityAction<T0>)d)(arg0);
			}
		}
	}

	public partial class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in Listeners())
			{
				((UnityAction<T0, T1>)d)(arg0, arg1);
			}
		}
	}
}
