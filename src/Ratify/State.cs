using System.Collections.Generic;
using Ratify.Data;
using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// A state (or territory) on the map: its attitude, its neighbours, its characters and its convention.
	/// Its trigger collider is what <see cref="StateLocation"/> detects.
	/// </summary>
	public class State : MonoBehaviour, IMementoCreator<StateMemento>
	{
		[SerializeField]
		private Ratify.Data.State data = null;
		[SerializeField]
		private State[] connectedStates = new State[0];
		[SerializeField]
		private Transform opponentLocation = null;
		// Indexed by LocationType
		[SerializeField]
		private NPCPawn[] npcs = new NPCPawn[0];
		[SerializeField]
		private GameObject fill = null;
		[SerializeField]
		private Animator borderAnimator = null;

		public Ratify.Data.State Data
		{
			get { return data; }
		}

		public Attitude Attitude { get; set; } = Attitude.Neutral;
		public bool IsAttitudeRevealed { get; set; }
		public Stance FinalStance { get; set; }

		public IEnumerable<State> ConnectedStates
		{
			get { return connectedStates; }
		}

		public Transform OpponentLocation
		{
			get { return opponentLocation; }
		}

		public void EnableFill(bool enable)
		{
			fill.SetActive(enable);
		}

		public void ToggleBorderPulse(bool enable)
		{
			borderAnimator.ResetTrigger(enable ? "pulseOff" : "pulseOn");
			borderAnimator.SetTrigger(enable ? "pulseOn" : "pulseOff");
		}

		public void DisableNPCs()
		{
			foreach (var npc in npcs)
			{
				npc.gameObject.SetActive(false);
			}
		}

		public NPCPawn GetNPC(LocationType type)
		{
			return npcs[(int)type];
		}

		public StateMemento CreateMemento()
		{
			return new StateMemento
			{
				Data = { Value = data },
				FinalStance = { Value = FinalStance },
				IsAttitudeRevealed = IsAttitudeRevealed,
				Attitude = Attitude,
			};
		}

		public void RestoreMemento(StateMemento memento)
		{
			// States without a convention have no memento until the map is first left (randomized mode)
			if (memento == null)
			{
				return;
			}

			Attitude = memento.Attitude;
			FinalStance = memento.FinalStance.Value;
			IsAttitudeRevealed = memento.IsAttitudeRevealed;
		}
	}
}
