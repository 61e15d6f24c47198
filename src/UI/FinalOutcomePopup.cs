/*
 * Shows the final result of the vote. SetContent fills the text and icon, records whether the
 * player's stance matches the outcome, and tints the firework particle systems for the winning
 * side. HandleOpen reads that record, so SetContent must run first. A win plays the winner sound
 * and starts a repeating firework loop, while a loss plays the loser sound. Closing removes the
 * close-button listener added on open and deactivates the object after the "Off" state exits.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Ratify.Data;
using System.Linq;
using System;
using System.Collections;
using FenbeTra;

namespace Ratify.UI
{
    public class FinalOutcomePopup : UIRoot
    {
        [SerializeField]
        private TextMeshProUGUI header = default;

        [SerializeField]
        private TextMeshProUGUI body = default;

        [SerializeField]
        private Animator animator = default;

        [SerializeField]
        private Button closeButton = default;
        
        [SerializeField]
        private AudioSource winnerSfx = default;

        [SerializeField]
        private AudioSource loserSfx = default;

        [SerializeField]
        private AudioSource fireworksSfx = default;

        [SerializeField]
        private Image outcomeIcon = default;

        [SerializeField]
        private GameObject outcomeIconBackgroundFed = default;

        [SerializeField]
        private GameObject outcomeIconBackgroundAntiFed = default;
        /// <summary>
        /// Set by SetContent and read by HandleOpen; it is false until SetContent runs.
        /// </summary>
        private bool isWinner;

        [SerializeField]
        private Gradient federalistFireworkColor = new Gradient();

        [SerializeField]
        private Gradient antifederalistFireworkColor = new Gradient();

        [SerializeField]
        private ParticleSystem[] fireworkRockets = {};

        [SerializeField]
        private ParticleSystem[] fireworkBursts = {};

        protected override void HandleOpen()
        {
            // Added on every open and removed in HandleClose, so one click closes the popup once.
            closeButton.onClick.AddListener(HandleCloseClick);
            gameObject.SetActive(true);
            animator.SetTrigger("on");

            if (isWinner)
            {
                winnerSfx.Play();
                StartCoroutine(LaunchFireworks_CR());
            }
            else
            {
                loserSfx.Play();
            }
        }

        protected override void HandleClose()
        {
            closeButton.onClick.RemoveListener(HandleCloseClick);
            var stateEvent = StateEvent.Find(animator, "Off");
            Action<StateEvent.EventType> handler = null;
            handler = (t) => {
                if (t == StateEvent.EventType.Exit)
                {
                    stateEvent.OnEvent -= handler;
                    gameObject.SetActive(false);
                }
            };
            stateEvent.OnEvent += handler;

            animator.SetTrigger("off");
        }

        private void HandleCloseClick()
        {
            base.Close();
        }

        public void SetContent(Stance playerChoice, Stance outcome)
        {
            outcomeIcon.sprite = outcome.Icon;
            header.text = outcome.ResultSlug;
            body.text = outcome.ResultMessage;

            // Compared by stance id, so the player wins only when their stance is the outcome.
            isWinner = playerChoice.Id == outcome.Id;

            // At most one background is shown, and an outcome matching neither id shows none.
            outcomeIconBackgroundFed.SetActive(outcome.Id == Constants.Stances.FEDERALIST);
            outcomeIconBackgroundAntiFed.SetActive(outcome.Id == Constants.Stances.ANTIFEDERALIST);

            if (isWinner)
            {
                // And fireworks
                if (outcome.Id == Constants.Stances.FEDERALIST)
                {
                    foreach (var firework in fireworkRockets)
                    {
                        // Particle module structs write through to their system, so setting this
                        // copy changes the rocket's trails.
                        var trailColor = firework.trails;
                        trailColor.colorOverLifetime = federalistFireworkColor;
                        firework.gameObject.SetActive(true);
                    }

                    foreach (var burst in fireworkBursts)
                    {
                        var burstMain = burst.main;
                        // startColor is a struct, so the changed copy has to be assigned back to
                        // the main module below.
                        var burstColor = burstMain.startColor;
                        // The burst range runs from the gradient's first key colour to its last.
                        // For example, keys blue then white give colorMin blue and colorMax white.
                        burstColor.colorMin = federalistFireworkColor.colorKeys.First().color;
                        burstColor.colorMax = federalistFireworkColor.colorKeys.Last().color;
                        burstMain.startColor = burstColor;
                    }
                }
                else
                {
                    foreach (var firework in fireworkRockets)
                    {
                        var trailColor = firework.trails;
                        trailColor.colorOverLifetime = antifederalistFireworkColor;
                        firework.gameObject.SetActive(true);
                    }

                    foreach (var burst in fireworkBursts)
                    {
                        var burstMain = burst.main;
                        var burstColor = burstMain.startColor;
                        burstColor.colorMin = antifederalistFireworkColor.colorKeys.First().color;
                        burstColor.colorMax = antifederalistFireworkColor.colorKeys.Last().color;
                        burstMain.startColor = burstColor;
                    }
                }
            }
            else
            {
                // On a loss the rockets are hidden and their trail colours are left as they were.
                foreach (var firework in fireworkRockets)
                    firework.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Waits three seconds, toggles each rocket off and on to relaunch it, plays the fireworks
        /// sound, then starts itself again. The chain ends when the object is deactivated, because
        /// Unity stops a behaviour's coroutines then.
        /// </summary>
        private IEnumerator LaunchFireworks_CR()
        {
            yield return new WaitForSeconds(3);

            foreach (var firework in fireworkRockets)
            {
                firework.gameObject.SetActive(false);
                firework.gameObject.SetActive(true);
            }

            fireworksSfx.Play();
            // Starts a new coroutine for the next round, and the current one ends after this call.
            StartCoroutine(LaunchFireworks_CR());
        }
    }
}
