/*
 * Map pawn for a character the player can interview. Its availability icon and range ring are both
 * driven through Animator triggers. The range trigger listener only reacts to a collider named
 * "Triggerer" that sits under a PlayerPawn.
 */
using System.Collections;
using System.Collections.Generic;
using Ratify.Data;
using UnityEngine;

namespace Ratify
{
    public class NPCPawn : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer mainRenderer;
        [SerializeField] private SpriteRenderer shadowRenderer;
        [SerializeField] private InterviewContext context;
        [SerializeField] private FenbeTra.TriggerListener rangeTrigger;
        [SerializeField] private Animator rangeAnimator;
        [SerializeField] private Animator iconAnimator;
        [SerializeField] private bool interviewable = true;
        /// <summary>
        /// Both triggers are reset before one is set, so a stale queued trigger cannot fire after
        /// the new one. When the animator is not yet initialized, only the field changes and
        /// DelayIcon_CR applies it later.
        /// </summary>
        public bool Interviewable
        {
            get => interviewable;
            set
            {
                interviewable = value;
                // Can get called before "on" animation sets in
                if (iconAnimator.isInitialized)
                {
                    iconAnimator.ResetTrigger("on");
                    iconAnimator.ResetTrigger("off");
                    iconAnimator.SetTrigger(value ? "on" : "off");
                }
            }
        }
        public InterviewContext Context
        {
            get => context;
            set => context = value;
        }

        private void Awake()
        {
            rangeTrigger.OnEnter += HandleEnterRange;
            rangeTrigger.OnExit += HandleExitRange;
        }

        private void OnEnable()
        {
            StartCoroutine(DelayIcon_CR());
        }

        /// <summary>
        /// The field is read after the one-second wait, so a change to Interviewable during the
        /// wait is respected.
        /// </summary>
        private IEnumerator DelayIcon_CR()
        {
            yield return new WaitForSeconds(1);
            if (interviewable)
            {
                iconAnimator.ResetTrigger("off");
                iconAnimator.SetTrigger("on");
            }
        }

        private void HandleEnterRange(FenbeTra.TriggerListener trigger, Collider collider)
        {
            // The name check filters out the player's other colliders before the heavier parent
            // lookup runs.
            if (collider.gameObject.name != "Triggerer") return;
            if (collider.GetComponentInParent<PlayerPawn>())
            {
                rangeAnimator.SetTrigger("overOn");
            }
        }

        private void HandleExitRange(FenbeTra.TriggerListener trigger, Collider collider)
        {
            if (collider.gameObject.name != "Triggerer") return;
            if (collider.GetComponentInParent<PlayerPawn>())
            {
                rangeAnimator.SetTrigger("overOff");
            }
        }

        /// <summary>
        /// The shadow reuses the same sprite so its silhouette matches the pawn.
        /// </summary>
        public void SetSprite(Sprite sprite)
        {
            shadowRenderer.sprite = mainRenderer.sprite = sprite;
        }

        /// <summary>
        /// All four range triggers are cleared so that hover triggers still queued cannot override
        /// the new on or off state.
        /// </summary>
        public void ToggleInterviewRange(bool active)
        {
            rangeAnimator.ResetTrigger("off");
            rangeAnimator.ResetTrigger("on");
            rangeAnimator.ResetTrigger("overOn");
            rangeAnimator.ResetTrigger("overOff");
            rangeAnimator.SetTrigger(active ? "on" : "off");
        }
    }
}
