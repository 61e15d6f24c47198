/*
 * Keeps the State trigger colliders this object's trigger overlaps, in the order they were
 * entered, and treats the newest one still overlapped as Location. Each enter or exit fires
 * OnEnterState or OnExitState first, then recomputes Location and fires OnLocationChanged only
 * when it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// A trigger volume that tracks the states it overlaps; the last one entered is its location.
	/// </summary>
	public class StateLocation : MonoBehaviour
	{
		private List<State> collidingStates = new List<State>();

		public State Location { get; private set; }

		public IEnumerable<State> CollidingStates
		{
			get { return collidingStates; }
		}

		public event Action<State> OnLocationChanged;
		public event Action<State> OnEnterState;
		public event Action<State> OnExitState;

		private void OnTriggerEnter(Collider other)
		{
			var state = other.GetComponent<State>();
			// Objects without a State are ignored, and a repeated enter for a listed state is
			// dropped, so each state appears in the list once.
			if (state == null || collidingStates.Contains(state))
			{
				return;
			}

			collidingStates.Add(state);
			OnEnterState?.Invoke(state);
			UpdateLocation();
		}

		private void OnTriggerExit(Collider other)
		{
			var state = other.GetComponent<State>();
			if (state == null || !collidingStates.Remove(state))
			{
				return;
			}

			OnExitState?.Invoke(state);
			UpdateLocation();
		}

		private void UpdateLocation()
		{
			// Leaving the newest state makes the previous one the location again, and leaving all
			// of them makes it null: enter A, enter B, exit B gives A.
			var location = collidingStates.LastOrDefault();
			if (location != Location)
			{
				Location = location;
				OnLocationChanged?.Invoke(location);
			}
		}
	}
}
