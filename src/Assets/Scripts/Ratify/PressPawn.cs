/*
 * Drives a grabbable map pawn that highlights the state it stands on and the states inside its
 * influence area by switching each state's fill on or off. Two StateLocation components feed it.
 * One reports the current location and the other reports states entering and leaving the influence
 * collider, and the pawn passes both on through its own events. Every handler reads the shared
 * lastLocation and doStateFill fields, so the enable, disable, toggle and movement paths all check
 * them before changing any fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ratify
{
    public class PressPawn : MonoBehaviour
    {
        [SerializeField]
        private StateLocation stateLocation = null;
        [SerializeField]
        private StateLocation stateInfluence = null;
        [SerializeField]
        private Animator radiusAnimator = null;

        public State Location
        {
            get
            {
                return stateLocation.Location;
            }
        }

        public IEnumerable<State> Influence
        {
            get
            {
                return stateInfluence.CollidingStates;
            }
        }

        public event Action<State> OnLocationChanged;
        public event Action<State> OnEnterInfluence;
        public event Action<State> OnExitInfluence;

        /// <summary>
        /// Holds the last location reported to HandleLocationChanged, so its fill can be cleared
        /// when the pawn moves or is disabled and restored when it is enabled again.
        /// </summary>
        private State lastLocation;
        private bool doStateFill = true;

        void Awake()
        {
            Grabbable grabbable = GetComponent<Grabbable>();
            grabbable.OnGrab += HandleGrab;
            grabbable.OnRelease += HandleRelease;
            // The body stays kinematic except while it is held, because HandleGrab and
            // HandleRelease switch this flag on each grab and release.
            GetComponent<Rigidbody>().isKinematic = true;

            stateLocation.OnLocationChanged += HandleLocationChanged;
            stateInfluence.OnEnterState += HandleInfluenceEnter;
            stateInfluence.OnExitState += HandleInfluenceExit;
        }

        private void OnEnable()
        {
            if (lastLocation != null && doStateFill)
            {
                lastLocation.EnableFill(true);
            }

            radiusAnimator.SetTrigger("on");
        }

        private void OnDisable()
        {
            // The location's fill is cleared even when doStateFill is off, while influence fills
            // are cleared only when doStateFill could have set them.
            if (lastLocation != null)
            {
                lastLocation.EnableFill(false);
            }

            if (doStateFill)
            {
                foreach (State state in stateInfluence.CollidingStates)
                {
                    state.EnableFill(false);
                }
            }
        }

        public void ToggleStateFill(bool enable)
        {
            // The new setting applies at once to the current location and to every state in range,
            // and no enter or exit events are raised for these changes.
            doStateFill = enable;
            if (lastLocation != null)
            {
                lastLocation.EnableFill(enable);
            }

            foreach (State state in stateInfluence.CollidingStates)
            {
                state.EnableFill(enable);
            }
        }

        public void ToggleRadius(bool enable)
        {
            // Resetting the opposite trigger first stops a trigger still pending from an earlier
            // call from firing after this one and reversing it.
            radiusAnimator.ResetTrigger(enable ? "off" : "on");
            radiusAnimator.SetTrigger(enable ? "on" : "off");
        }

        private void HandleInfluenceEnter(State state)
        {
            // The state under the pawn is skipped because HandleLocationChanged owns its fill, and
            // influence events for that state are not raised either.
            if (stateLocation.Location == state || !doStateFill)
            {
                return;
            }

            state.EnableFill(true);
            OnEnterInfluence?.Invoke(state);
        }

        private void HandleInfluenceExit(State state)
        {
            if (stateLocation.Location == state || !doStateFill)
            {
                return;
            }

            state.EnableFill(false);
            OnExitInfluence?.Invoke(state);
        }

        private void HandleGrab(Grabbable grabbable)
        {
            GetComponent<Rigidbody>().isKinematic = false;
        }
        private void HandleRelease(Grabbable grabbable)
        {
            GetComponent<Rigidbody>().isKinematic = true;
        }

        private void HandleLocationChanged(State location)
        {
            // The old location stays filled while it is still inside the influence area. Its enter
            // event was skipped while it was the location, so nothing else would restore its fill
            // if it were cleared here.
            if (lastLocation != null && enabled && gameObject.activeInHierarchy && !stateInfluence.CollidingStates.Contains(lastLocation) && doStateFill)
            {
                lastLocation.EnableFill(false);
            }

            if (location != null && enabled && gameObject.activeInHierarchy && doStateFill)
            {
                location.EnableFill(true);
            }
            // lastLocation is updated even when no fill changed, such as while the pawn is
            // disabled, so a later OnEnable fills the right state.
            lastLocation = location;

            OnLocationChanged?.Invoke(location);
        }
    }
}
