using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Represents a generic dropzone that will detect enter/exit events on <see cref="Grabbable"/>.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class Dropzone : MonoBehaviour
    {
        /// <summary>
        /// heldInside holds grabbables whose collider is in the trigger, waiting to be released.
        /// inside holds those released here, waiting to be picked up.
        /// </summary>
        private HashSet<Grabbable> heldInside = new HashSet<Grabbable>();
        private HashSet<Grabbable> inside = new HashSet<Grabbable>();

        /// <summary>
        /// Event to trigger when a grabbable is dropped in the dropzone
        /// </summary>
        public event Action<Grabbable> OnDrop;

        /// <summary>
        /// Event to trigger when a grabbable is taken from the dropzone
        /// </summary>
        public event Action<Grabbable> OnTake;

        /// <summary>
        /// Event to trigger when a grabbable is held and dragged into the dropzone
        /// </summary>
        public event Action<Grabbable> OnEnter;

        /// <summary>
        /// Event to trigger when a grabbable is held and dragged out of the dropzone
        /// </summary>
        public event Action<Grabbable> OnExit;

        private void OnDisable()
        {
            // Only release handlers are dropped here. Items in inside keep their grab handler.
            foreach (var grabbable in heldInside)
            {
                grabbable.OnRelease -= HandleRelease;
            }
            heldInside.Clear();
        }

        private void OnTriggerEnter(Collider other)
        {
            var grabbable = other.GetComponentInParent<Grabbable>();
            // Repeated enters are ignored, so HandleRelease is subscribed at most once per
            // grabbable.
            if (grabbable != null && !heldInside.Contains(grabbable))
            {
                grabbable.OnRelease += HandleRelease;
                heldInside.Add(grabbable);

                OnEnter?.Invoke(grabbable);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var grabbable = other.GetComponentInParent<Grabbable>();
            if (grabbable != null && heldInside.Contains(grabbable))
            {
                grabbable.OnRelease -= HandleRelease;
                heldInside.Remove(grabbable);

                OnExit?.Invoke(grabbable);
            }
        }

        /// <summary>
        /// Remove all events for a grabbable, effectively clearing it
        /// </summary>
        public void Remove(Grabbable grabbable)
        {
            // Only the dropped state is cleared. A grabbable still within the trigger stays in
            // heldInside.
            grabbable.OnGrab -= HandleGrabTokenInside;
            inside.Remove(grabbable);
        }

        private void HandleRelease(Grabbable grabbable)
        {
            // The handler unsubscribes itself so one release raises OnDrop once. It then waits for
            // the grab that takes the item out.
            grabbable.OnRelease -= HandleRelease;
            grabbable.OnGrab += HandleGrabTokenInside;
            inside.Add(grabbable);

            OnDrop?.Invoke(grabbable);
        }

        private void HandleGrabTokenInside(Grabbable grabbable)
        {
            grabbable.OnGrab -= HandleGrabTokenInside;
            // If it is grabbed while still within the trigger, the release handler is re-armed so
            // dropping it here again raises OnDrop again.
            if (heldInside.Contains(grabbable))
                grabbable.OnRelease += HandleRelease;
            inside.Remove(grabbable);

            OnTake?.Invoke(grabbable);
        }
    }
}
