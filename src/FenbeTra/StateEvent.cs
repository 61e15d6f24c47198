using System;
using System.Linq;
using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// Placed on an animator state; reports the state's progress to listeners.
	/// Found on an animator by its id ("On", "Off", ...).
	/// </summary>
	public class StateEvent : StateMachineBehaviour
	{
		public enum EventType
		{
			Enter,
			Update,
			Hit,
			End,
			Exit
		}

		public event Action<EventType> OnEvent;

		[SerializeField]
		private string id = string.Empty;
		// Normalized time of the state at which Hit is raised
		[SerializeField]
		private float hitTime = 0.5f;

		private bool hit;
		private bool ended;

		/// <summary>
		/// Null when no StateEvent on the animator has that id; with several, the first one wins.
		/// </summary>
		public static StateEvent Find(Animator animator, string name)
		{
			return animator.GetBehaviours<StateEvent>().FirstOrDefault(x => x.id == name);
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Reset on every entry so Hit and End are each raised once per entry, also when the
			// state loops.
			hit = false;
			ended = false;
			OnEvent?.Invoke(EventType.Enter);
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			OnEvent?.Invoke(EventType.Update);

			// normalizedTime keeps growing across loops (1.5 is halfway through the second), so a
			// looping state raises Hit only in its first pass.
			if (!hit && stateInfo.normalizedTime >= hitTime)
			{
				hit = true;
				OnEvent?.Invoke(EventType.Hit);
			}

			// A state left before reaching 1 raises Exit without End; Hit likewise needs hitTime
			// to be reached.
			if (!ended && stateInfo.normalizedTime >= 1f)
			{
				ended = true;
				OnEvent?.Invoke(EventType.End);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			OnEvent?.Invoke(EventType.Exit);
		}
	}
}
