/*
 * Labels one state's overlay with its display name and passes attitude, reveal and final-stance
 * calls on to a StatePieChart. Show plays the on trigger and applies the reveal again when
 * IsRevealed is set. It also applies the last stance given to ShowFinalStance, so an overlay shown
 * again keeps those results.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Ratify.Data;

namespace Ratify.UI
{
    public class StateOverlay : MonoBehaviour
    {
        /// <summary>
        /// Used for matching overlays to an Attitude
        /// </summary>
        public Data.State State { get { return state;} }

        /// <summary>
        /// Read only by Show; setting it does not reveal the chart by itself.
        /// </summary>
        public bool IsRevealed { get; set; }

        [SerializeField] private Data.State state;
        [SerializeField] private TextMeshProUGUI label;
        [SerializeField] private Animator animator;
        [SerializeField] private StatePieChart statePieChart;

        /// <summary>
        /// Holds the last stance passed to ShowFinalStance so that Show can apply it again.
        /// </summary>
        private Stance finalStance;

        private void Awake()
        {
            label.text = state.DisplayName;
        }

        public void SetAttitude(Attitude attitude)
        {
            statePieChart.SetAttitude(attitude);
        }

        public void SetAttitude(Attitude oldAttitude, Attitude newAttitude)
        {
            statePieChart.SetAttitude(oldAttitude, newAttitude);
        }

        public IEnumerator AnimateAttitude_CR(Attitude start, Attitude end, float duration)
        {
            // Finishes when the chart's animation coroutine finishes, so callers can yield on
            // this.
            yield return statePieChart.AnimateAttitude_CR(start, end, duration);
        }

        public void Show()
        {
            animator.ResetTrigger("off");
            animator.SetTrigger("on");

            if (IsRevealed)
            {
                statePieChart.Reveal();
            }

            if (finalStance != null)
            {
                ShowFinalStance(finalStance);
            }
        }

        public void Hide()
        {
            animator.ResetTrigger("on");
            animator.SetTrigger("off");
        }

        /// <summary>
        /// Sets the IsReveal boolean for the pie chart.
        /// Same as calling state.Reveal(), just for animation states that
        /// need to force the reveal without the animation.
        /// </summary>
        public void SetReveal(bool isRevealed)
        {
            statePieChart.SetReveal(isRevealed);
        }

        /// <summary>
        /// Unlike SetReveal, this plays the reveal animation, and it does not change IsRevealed.
        /// </summary>
        public void Reveal()
        {
            statePieChart.Reveal();
        }

        public void ShowFinalStance(Stance stance)
        {
            statePieChart.ShowFinalStance(stance);
            finalStance = stance;
        }
    }
}
