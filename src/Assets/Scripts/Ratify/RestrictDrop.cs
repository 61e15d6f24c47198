/*
 * Sends a grabbed object back to where it was picked up when it is released outside every trigger
 * that has one of the allowed tags. The colliders it currently touches are kept in a set, which a
 * small sphere overlap refills on enable and the trigger listener's enter and exit events then
 * keep up to date. A grab records the pickup position. A release checks the set and, if needed,
 * starts a coroutine that eases the object back over duration seconds, shaped by curve.
 */
using FenbeTra;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ratify
{
    [RequireComponent(typeof(Grabbable))]
    public class RestrictDrop : MonoBehaviour
    {
        [SerializeField]
        private TriggerListener triggerListener = null;
        [SerializeField]
        [TagSelector]
        private string[] validTags = new string[0];
        [SerializeField]
        private AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField] 
        private float duration = 0.25f;

        private Vector3 pickupPos = Vector3.zero;
        /// <summary>
        /// A set, so repeated enter events for one collider count once and a single exit removes
        /// it.
        /// </summary>
        private HashSet<Collider> colliders = new HashSet<Collider>();

        void Awake()
        {
            Grabbable grabbable = GetComponent<Grabbable>();
            grabbable.OnGrab += HandleGrab;
            grabbable.OnRelease += HandleRelease;

            if (triggerListener != null)
            {
                triggerListener.OnEnter += (TriggerListener t, Collider c) =>
               {
                   colliders.Add(c);
               };
                triggerListener.OnExit +=  (TriggerListener t, Collider c) =>
                {
                    colliders.Remove(c);
                };
            }
        }

        private void OnEnable()
        {
            colliders.Clear();
            // The set is rebuilt from whatever overlaps the current position when the object is
            // enabled, rather than carried over from before it was disabled.
            Collider[] overlaps = Physics.OverlapSphere(transform.position, 0.004164063f);
            foreach (Collider overlap in overlaps)
            {
                colliders.Add(overlap);
            }
        }
        private void HandleGrab(Grabbable grababble)
        {
            pickupPos = transform.position;
        }

        private void HandleRelease(Grabbable ggrababble)
        {
            // With no tags configured the restriction is off, and the object stays wherever it is
            // dropped.
            if (validTags.Length == 0)
            {
                return;
            }

            if (!InsideTriggerWithValidTag())
            {
                StartCoroutine(MoveTo_CR(pickupPos));
            }
        }

        private IEnumerator MoveTo_CR(Vector3 target)
        {
            var start = transform.position;

            float time = 0;
            // Example: with duration 0.25 at 60 frames per second, the loop runs about 15 times,
            // sampling curve at time/duration from 0 up to just under 1. The assignment after the
            // loop then places the object exactly on target.
            while (time < duration)
            {
                var t = curve.Evaluate(time / duration);
                transform.position = Vector3.Lerp(start, target, t);
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            transform.position = target;
        }

        public bool InsideTriggerWithValidTag()
        {
            return InsideTriggerWithTag(validTags);
        }

        public bool InsideTriggerWithTag(params string[] tags)
        {
            foreach(string tag in tags)
            {
                // A single collider with any one of the listed tags is enough, and an empty tags
                // array returns false.
                if (colliders.Where((Collider x) => x.CompareTag(tag)).Any())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
