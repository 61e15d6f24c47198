// Stand-in of the Unity engine (UnityEngine.StandIn): the host's way to give an Animator the states its controller had.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class AnimatorStates
	{
		// Adds the state (or more behaviours to it); GetBehaviours<T>() returns these very behaviours. An instantiated copy of
		// the animator gets copies of them, as Unity gives each animator its own StateMachineBehaviours.
		public static void Add(Animator animator, string stateName, params StateMachineBehaviour[] behaviours)
		{
			List<Animator.State> own = animator.RuntimeStates();
			Find(animator.m_States, stateName).behaviours.AddRange(behaviours);
			Find(own, stateName).behaviours.AddRange(behaviours);
		}

		// The state entered each time the animator is enabled, and when a bool is set back to false.
		public static void SetDefault(Animator animator, string stateName)
		{
			animator.m_DefaultState = stateName;
		}

		private static Animator.State Find(List<Animator.State> states, string stateName)
		{
			Animator.State state = states.Find(s => s.name == stateName);
			if (state == null)
			{
				state = new Animator.State { name = stateName };
				states.Add(state);
			}
			return state;
		}
	}
}
