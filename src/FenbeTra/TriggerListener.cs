using System;
using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// Passes on the trigger messages of its collider.
	/// </summary>
	public class TriggerListener : MonoBehaviour
	{
		/// <summary>
		/// The listener comes with the collider so one handler can tell several triggers apart.
		/// </summary>
		public event Action<TriggerListener, Collider> OnEnter;
		public event Action<TriggerListener, Collider> OnExit;

		private void OnTriggerEnter(Collider other)
		{
			OnEnter?.Invoke(this, other);
		}

		private void OnTriggerExit(Collider other)
		{
			OnExit?.Invoke(this, other);
		}
	}
}
