/*
 * Drives the pawn's lift animation through the LiftHigh and LiftLow Animator bools. Callers can
 * optionally be told when an animation event occurs. When a Grabbable is present, grabbing lifts
 * the pawn low and releasing lands it. Scripted moves call the methods directly.
 */
using System;
using UnityEngine;
using FenbeTra;

namespace Ratify
{
    public class PawnLift : MonoBehaviour
    {
        [SerializeField] private Animator animator;

        private void Awake()
        {
            var grabbable = GetComponent<Grabbable>();
            // Grabbable is optional; without it the pawn lifts only when code asks.
            if (grabbable != null)
            {
                grabbable.OnGrab += (g) =>
                {
                    LiftLow();
                };
                grabbable.OnRelease += (g) =>
                {
                    Land();
                };
            }
        }

        /// <summary>
        /// With a callback, a one-shot handler is attached to the LiftHigh state event. It detaches
        /// itself on End before invoking, so the callback runs only once.
        /// </summary>
        public void LiftHigh(Action onComplete = null)
        {
            if (onComplete != null)
            {
                var clip = StateEvent.Find(animator, "LiftHigh");
                Action<StateEvent.EventType> handler = null;
                handler = (t) =>
                {
                    if (t == StateEvent.EventType.End)
                    {
                        clip.OnEvent -= handler;
                        onComplete();
                    }
                };
                clip.OnEvent += handler;
            }

            animator.SetBool("LiftHigh", true);
        }

        public void LiftLow(Action onComplete = null)
        {
            if (onComplete != null)
            {
                var clip = StateEvent.Find(animator, "LiftLow");
                Action<StateEvent.EventType> handler = null;
                handler = (t) =>
                {
                    if (t == StateEvent.EventType.End)
                    {
                        clip.OnEvent -= handler;
                        onComplete();
                    }
                };
                clip.OnEvent += handler;
            }

            animator.SetBool("LiftLow", true);
        }

        /// <summary>
        /// Clears both bools so the pawn lands from either lift height. The callback waits for the
        /// Grounded state's Hit event rather than End.
        /// </summary>
        public void Land(Action onComplete = null)
        {
            if (onComplete != null)
            {
                var clip = StateEvent.Find(animator, "Grounded");
                Action<StateEvent.EventType> handler = null;
                handler = (t) =>
                {
                    if (t == StateEvent.EventType.Hit)
                    {
                        clip.OnEvent -= handler;
                        onComplete();
                    }
                };
                clip.OnEvent += handler;
            }

            animator.SetBool("LiftHigh", false);
            animator.SetBool("LiftLow", false);
        }
    }
}
