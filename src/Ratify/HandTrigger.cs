using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Detects a <see cref="Hand"/> entering or leaving this trigger.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class HandTrigger : MonoBehaviour
    {
        /// <summary>
        /// Event to trigger on hand enter.
        /// </summary>
        public event System.Action<Hand> OnHandEnter;
        /// <summary>
        /// Event to trigger on hand exit.
        /// </summary>
        public event System.Action<Hand> OnHandExit;

        private void OnTriggerEnter(Collider other)
        {
            // The collider may sit on a child of the Hand.
            var hand = other.GetComponentInParent<Hand>();
            // A hand with several colliders raises one event per collider.
            if (hand != null && OnHandEnter != null)
            {
                OnHandEnter(hand);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var hand = other.GetComponentInParent<Hand>();
            if (hand != null && OnHandExit != null)
            {
                OnHandExit(hand);
            }
        }
    }
}
