// Stand-in of the Unity engine (UnityEngine): Animator without animation clips; triggers and bools run host-given states.
// The rule of the stand-in (animator controllers were editor assets):
// - The host gives an animator its states: UnityEngine.StandIn.AnimatorStates.Add(animator, "Off", behaviours...), and may
//   name the state entered each time the animator is enabled: AnimatorStates.SetDefault(animator, "Grounded").
//   In a prefab's JSON the same is the Animator's "m_States": [{"name": "Off", "behaviours": [{"$type": ...}]}] and
//   "m_DefaultState". Instantiate gives the copy its own copies of the behaviours.
// - A parameter leads to a state: with a trailing "Trigger" left aside, a name ending in "On" or "Off" (any case) leads to
//   the state "On" or "Off", any other name to the state of that very name ("hoverOff" -> "Off", "TokenDrop" -> "TokenDrop");
//   a trigger whose very name the animator has as a state leads there ("BadOn" -> "BadOn" if given, else "On").
// - SetTrigger(p) asks for p's state; the animator takes it in its next Update, one trigger per frame, in order;
//   ResetTrigger(p) takes a waiting trigger back. A trigger set while the animator is not active and enabled is dropped.
// - SetBool(p, value) acts only when the value changes: true asks for p's state, false for the default state.
// - A state runs in turn: OnStateEnter in the frame it is entered (normalizedTime 0), OnStateUpdate in each following frame
//   with normalizedTime = time in state / StateLength (0.25 s of game time) until it reaches 1, then OnStateExit in the next
//   frame. Entering a state first exits the running one. A parameter whose state the animator lacks is simply used up.
// - Disabling the animator drops its running state (no exit call), waiting triggers and bools, unless
//   keepAnimatorControllerStateOnDisable is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Animator : Behaviour
	{
		public const float StateLength = 0.25f;

		[Serializable]
		internal class State
		{
			public string name;
			public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		}

		// The states as the host gave them (copied by Instantiate, loadable from a prefab's JSON) ...
		[SerializeField]
		internal List<State> m_States = new List<State>();
		[SerializeField]
		internal string m_DefaultState;
		// ... and this animator's own: the host's behaviours on the animator it gave them to, copies on an instantiated one.
		[NonSerialized]
		private List<State> states;
		[NonSerialized]
		private bool initialized;
		[NonSerialized]
		private readonly List<string> triggers = new List<string>();
		[NonSerialized]
		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized]
		private readonly List<string> requests = new List<string>();
		[NonSerialized]
		private State current;
		[NonSerialized]
		private float stateTime;

		public bool isInitialized { get { return initialized; } }

		public bool keepAnimatorControllerStateOnDisable { get; set; }

		public void SetTrigger(string name)
		{
			if (enabled && gameObject.activeInHierarchy)
			{
				triggers.Add(name);
			}
		}

		public void ResetTrigger(string name)
		{
			triggers.Remove(name);
		}

		public void SetBool(string name, bool value)
		{
			bool old;
			bools.TryGetValue(name, out old);
			bools[name] = value;
			if (old != value && initialized)
			{
				requests.Add(value ? StateFor(name) : m_DefaultState);
			}
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			List<T> found = new List<T>();
			foreach (State state in RuntimeStates())
			{
				foreach (StateMachineBehaviour behaviour in state.behaviours)
				{
					if (behaviour is T)
					{
						found.Add((T)behaviour);
					}
				}
			}
			return found.ToArray();
		}

		internal static string StateFor(string parameter)
		{
			string name = parameter;
			if (name.EndsWith("Trigger", StringComparison.OrdinalIgnoreCase))
			{
				name = name.Substring(0, name.Length - "Trigger".Length);
			}
			if (name.EndsWith("Off", StringComparison.OrdinalIgnoreCase))
			{
				return "Off";
			}
			if (name.EndsWith("On", StringComparison.OrdinalIgnoreCase))
			{
				return "On";
			}
			return parameter;
		}

		private void OnEnable()
		{
			initialized = true;
			if (m_DefaultState != null && current == null)
			{
				requests.Add(m_DefaultState);
			}
		}

		private void OnDisable()
		{
			initialized = false;
			if (!keepAnimatorControllerStateOnDisable)
			{
				current = null;
				triggers.Clear();
				bools.Clear();
				requests.Clear();
			}
		}

		private void Update()
		{
			string next = null;
			if (requests.Count > 0)
			{
				next = requests[0];
				requests.RemoveAt(0);
			}
			else if (triggers.Count > 0)
			{
				next = RuntimeStates().Exists(s => s.name == triggers[0]) ? triggers[0] : StateFor(triggers[0]);
				triggers.RemoveAt(0);
			}
			State nextState = next != null ? RuntimeStates().Find(s => s.name == next) : null;
			if (nextState != null)
			{
				if (current != null)
				{
					Exit();
				}
				Enter(nextState);
			}
			else if (current != null && stateTime < StateLength)
			{
				State state = current;
				stateTime = Math.Min(stateTime + Time.deltaTime, StateLength);
				foreach (StateMachineBehaviour behaviour in state.behaviours.ToArray())
				{
					if (current != state)
					{
						return;
					}
					behaviour.OnStateUpdate(this, Info(state), 0);
				}
			}
			else if (current != null)
			{
				Exit();
			}
		}

		internal List<State> RuntimeStates()
		{
			if (states == null)
			{
				states = new List<State>();
				foreach (State template in m_States)
				{
					State state = new State { name = template.name };
					foreach (StateMachineBehaviour behaviour in template.behaviours)
					{
						StateMachineBehaviour copy = Instantiate(behaviour);
						copy.name = behaviour.name;
						state.behaviours.Add(copy);
					}
					states.Add(state);
				}
			}
			return states;
		}

		private void Enter(State state)
		{
			current = state;
			stateTime = 0f;
			foreach (StateMachineBehaviour behaviour in state.behaviours.ToArray())
			{
				if (current != state)
				{
					return;
				}
				behaviour.OnStateEnter(this, Info(state), 0);
			}
		}

		private void Exit()
		{
			State state = current;
			current = null;
			foreach (StateMachineBehaviour behaviour in state.behaviours.ToArray())
			{
				behaviour.OnStateExit(this, Info(state), 0);
			}
		}

		private AnimatorStateInfo Info(State state)
		{
			return new AnimatorStateInfo(state.name, stateTime / StateLength, StateLength);
		}
	}

	public struct AnimatorStateInfo
	{
		private readonly string stateName;

		internal AnimatorStateInfo(string stateName, float normalizedTime, float length)
		{
			this.stateName = stateName;
			this.normalizedTime = normalizedTime;
			this.length = length;
		}

		public float normalizedTime { get; private set; }
		public float length { get; private set; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
