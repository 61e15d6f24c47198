/*
 * The player's map pawn, moved either by dragging through Grabbable or by a scripted MoveTo. Its
 * Rigidbody is kinematic except while held, so physics only moves it during a drag. Its trigger
 * listener tracks which NPC interview range it is standing in and exposes that NPC as NearbyNPC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FenbeTra;

namespace Ratify
{
    public class PlayerPawn : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer mainRenderer;
        [SerializeField] private SpriteRenderer shadowRenderer;
        [SerializeField] private TriggerListener trigger;
        [SerializeField] private Collider physicsCollider;
        [SerializeField] private Animator ringAnimator;
        [SerializeField] private StateLocation stateLocation;
        [SerializeField] private StatePopup statePopup;


        /// <summary>
        /// Holds the NPC whose range was entered most recently. Leaving a different NPC's range
        /// leaves it unchanged.
        /// </summary>
        public NPCPawn NearbyNPC { get; private set; }
        public State Location => stateLocation.Location;

        private void Awake()
        {
            trigger.OnEnter += HandleTriggerEnter;
            trigger.OnExit += HandleTriggerExit;
            var grabbable = GetComponent<Grabbable>();
            grabbable.OnGrab += HandleGrab;
            grabbable.OnRelease += HandleRelease;
            // Starts kinematic so physics cannot move the pawn until it is grabbed.
            GetComponent<Rigidbody>().isKinematic = true;
        }

        public void SetSprite(Sprite sprite)
        {
            shadowRenderer.sprite = mainRenderer.sprite = sprite;
        }

        private void HandleGrab(Grabbable grabbable)
        {
            GetComponent<Rigidbody>().isKinematic = false;
        }

        private void HandleRelease(Grabbable grabbable)
        {
            GetComponent<Rigidbody>().isKinematic = true;
        }

        public void ToggleRing(bool enable)
        {
            if (ringAnimator.isInitialized)
            {
                // Only the opposite trigger is reset, so a queued reverse transition cannot undo
                // this one.
                ringAnimator.ResetTrigger(enable ? "off" : "on");
                ringAnimator.SetTrigger(enable ? "on" : "off");
            }
        }

        private void HandleTriggerEnter(TriggerListener listener, Collider other)
        {
            // Only colliders tagged InterviewRange count; other overlaps are ignored.
            if (!other.gameObject.CompareTag("InterviewRange")) return;
            var npc = other.GetComponentInParent<NPCPawn>();
            if (npc == null) return;
            NearbyNPC = npc;
        }

        private void HandleTriggerExit(TriggerListener listener, Collider other)
        {
            if (!other.gameObject.CompareTag("InterviewRange")) return;
            var npc = other.GetComponentInParent<NPCPawn>();
            if (npc == null) return;
            // Cleared only when leaving the range currently stored, so overlapping ranges do not
            // wipe each other.
            if (NearbyNPC == npc) NearbyNPC = null;
        }

        public void MoveTo(Transform target)
        {
            StartCoroutine(MoveTo_CR(target));
        }

        /// <summary>
        /// The slide takes a fixed 0.25 s and stops 0.1 units short of the target, on the side the
        /// pawn approached from. Example: start (1,0,0) and target (0,0,0) give dir (1,0,0) and end
        /// (0.1,0,0).
        /// </summary>
        public IEnumerator MoveTo_CR(Transform target)
        {
            var grabSounds = GetComponent<GrabbableSounds>();
            grabSounds.PlayPickup();
            var pawnLift = GetComponent<PawnLift>();
            pawnLift.LiftHigh();
            yield return new WaitForSeconds(0.05f);
            float duration = 0.25f;
            float time = 0;
            var start = transform.position;
            var dir = (start - target.position).normalized;
            var end = target.position + dir * 0.1f;
            // The collider is made a trigger during the slide so the pawn does not shove other
            // bodies, then it is restored.
            physicsCollider.isTrigger = true;
            while (time < duration)
            {
                var t = time / (duration);
                transform.position = Vector3.Lerp(start, end, t);
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            transform.position = end;
            physicsCollider.isTrigger = false;
            pawnLift.Land();
            // The short pause after landing puts the release sound after the landing begins.
            yield return new WaitForSeconds(0.1f);
            grabSounds.PlayRelease();
        }
    }
}
