using System;
using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Represents grabbable medals and tokens
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Grabbable : MonoBehaviour
    {
        /// <summary>
        /// Event that will trigger when grabbed
        /// </summary>
        public event Action<Grabbable> OnGrab;
        /// <summary>
        /// Event that will trigger when released
        /// </summary>
        public event Action<Grabbable> OnRelease;

        /// <summary>
        /// Whether or not this grabbable is held or not.
        /// </summary>
        public bool IsHeld { get; private set; }

        /// <summary>
        /// Grab from script.
        /// </summary>
        public void Grab()
        {
            // IsHeld changes before the event, so handlers see the new state.
            IsHeld = true;
            OnGrab?.Invoke(this);
        }

        /// <summary>
        /// Release from script.
        /// </summary>
        public void Release()
        {
            // IsHeld is cleared before the event, so handlers see it as no longer held.
            IsHeld = false;
            OnRelease?.Invoke(this);
        }
    }
}
