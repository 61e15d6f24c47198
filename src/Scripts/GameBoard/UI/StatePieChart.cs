/*
 * Shows a state's Federalist and Anti-Federalist shares on a four-slice PieChart, with two extra
 * slices marking the latest change. It keeps the chart hidden until it is revealed, animates the
 * shift between attitudes and locks a final stance through animator triggers. isRevealed and
 * hasShownReveal let OnEnable replay the reveal, playing the full animation the first time and the
 * immediate one after that. ShowFinalStance also runs on every enable, because triggers are
 * skipped while the animator is not initialized.
 */
using System.Collections;
using UnityEngine;
using Ratify.Data;

namespace Ratify.UI
{
    public class StatePieChart : MonoBehaviour
    {
        [SerializeField] private PieChart pieChart;
        [SerializeField] private Animator animator;

        /// <summary>
        /// The slices run in this order: federalist, federalist change, anti-federalist change,
        /// anti-federalist. PieChart lays them out in index order, so both change slices sit
        /// between the two sides.
        /// </summary>
        const int FEDERALIST_SLICE = 0;
        const int FEDERALIST_CHANGE_SLICE = 1;
        const int ANTI_FEDERALIST_SLICE = 3;
        const int ANTI_FEDERALIST_CHANGE_SLICE = 2;

        bool isRevealed;
        bool hasShownReveal;
        private Stance finalStance;

        private void OnEnable()
        {
            // If the chart was revealed while the animator could not take the trigger,
            // hasShownReveal is still false, and the full reveal animation plays here once.
            if (isRevealed)
            {
                if (!hasShownReveal)
                {
                    animator.SetTrigger("UnknownOff");
                    hasShownReveal = true;
                }
                else
                {
                    // Use the immediate animation version because the UI should already
                    // be revealed, so we don't want a delayed, triggering animation
                    animator.SetTrigger("UnknownOffImmediate");
                }
                pieChart.gameObject.SetActive(true);
            }
            else
            {
                pieChart.gameObject.SetActive(false);
            }

            ShowFinalStance();
        }

        public void SetAttitude(Attitude attitude)
        {
            pieChart.SetSlice(FEDERALIST_SLICE, attitude.FederalistValue);
            pieChart.SetSlice(ANTI_FEDERALIST_SLICE, attitude.AntiFederalistValue);
            pieChart.SetSlice(ANTI_FEDERALIST_CHANGE_SLICE, 0);
            pieChart.SetSlice(FEDERALIST_CHANGE_SLICE, 0);
            pieChart.Refresh();
        }

        public void SetAttitude(Attitude oldAttitude, Attitude newAttitude)
        {
            // The sign of the change in Value picks which side's change slice is shown; a zero
            // change shows no change slice.
            float delta = newAttitude.Value - oldAttitude.Value;
            if (delta < 0)
            {
                float antiChange = newAttitude.AntiFederalistValue - oldAttitude.AntiFederalistValue;
                pieChart.SetSlice(ANTI_FEDERALIST_CHANGE_SLICE, Mathf.Abs(antiChange));
                pieChart.SetSlice(FEDERALIST_CHANGE_SLICE, 0);
                pieChart.SetSlice(FEDERALIST_SLICE, newAttitude.FederalistValue);
                // The base slice keeps the old share and the change slice holds the difference.
                // For example, if the anti-federalist share goes from 0.4 to 0.5, the change slice
                // gets 0.1 and the anti-federalist slice stays at 0.4.
                pieChart.SetSlice(ANTI_FEDERALIST_SLICE, newAttitude.AntiFederalistValue - antiChange);
            }
            else if (delta > 0)
            {
                float fedChange = newAttitude.FederalistValue - oldAttitude.FederalistValue;
                pieChart.SetSlice(ANTI_FEDERALIST_CHANGE_SLICE, 0);
                pieChart.SetSlice(FEDERALIST_CHANGE_SLICE, Mathf.Abs(fedChange));
                pieChart.SetSlice(FEDERALIST_SLICE, newAttitude.FederalistValue - fedChange);
                pieChart.SetSlice(ANTI_FEDERALIST_SLICE, newAttitude.AntiFederalistValue);
            }
            else
            {
                pieChart.SetSlice(ANTI_FEDERALIST_CHANGE_SLICE, 0);
                pieChart.SetSlice(FEDERALIST_CHANGE_SLICE, 0);
                pieChart.SetSlice(FEDERALIST_SLICE, newAttitude.FederalistValue);
                pieChart.SetSlice(ANTI_FEDERALIST_SLICE, newAttitude.AntiFederalistValue);
            }

            pieChart.Refresh();
        }

        public IEnumerator AnimateAttitude_CR(Attitude start, Attitude end, float duration)
        {
            // A negative difference plays the anti-federalist animation; zero or a positive
            // difference plays the federalist one.
            if (end - start < 0)
            {
                animator.SetTrigger("IncreaseAntifed");
                if (isRevealed)
                {
                    // Slices start moving 2.8 seconds after the trigger. The other side's slice
                    // tweens in parallel over the same duration, while this coroutine waits on the
                    // change slice growing from 0 to the size of the change.
                    yield return new WaitForSeconds(2.8f);
                    float delta = Mathf.Abs(end.AntiFederalistValue - start.AntiFederalistValue);
                    StartCoroutine(AnimateSlice_CR(FEDERALIST_SLICE, start.FederalistValue, end.FederalistValue, duration));
                    yield return AnimateSlice_CR(ANTI_FEDERALIST_CHANGE_SLICE, 0, delta, duration);
                }
                else
                {
                    // A hidden chart just jumps to the end attitude and waits one second.
                    SetAttitude(end);
                    yield return new WaitForSeconds(1);
                }
            }
            else
            {
                animator.SetTrigger("IncreaseFed");
                if (isRevealed)
                {
                    yield return new WaitForSeconds(2.8f);
                    float delta = Mathf.Abs(end.FederalistValue - start.FederalistValue);
                    StartCoroutine(AnimateSlice_CR(ANTI_FEDERALIST_SLICE, start.AntiFederalistValue, end.AntiFederalistValue, duration));
                    yield return AnimateSlice_CR(FEDERALIST_CHANGE_SLICE, 0, delta, duration);
                }            
                else
                {
                    SetAttitude(end);
                    yield return new WaitForSeconds(1);
                }
            }
        }

        /// <summary>
        /// A linear tween by elapsed time that redraws once per frame; with a duration of 1, the
        /// slice sits halfway between start and end after half a second.
        /// </summary>
        IEnumerator AnimateSlice_CR(int slice, float start, float end, float duration)
        {
            float time = 0;
            while (time < duration)
            {
                float t = time / duration;
                pieChart.SetSlice(slice, Mathf.Lerp(start, end, t));
                pieChart.Refresh();

                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }

            // The loop stops before t reaches 1, so the exact end value is set here; a duration of
            // zero or less skips the loop entirely.
            pieChart.SetSlice(slice, end);
            pieChart.Refresh();
        }

        /// <summary>
        /// Switches the cover with the immediate triggers, skipping the reveal animation. It marks
        /// the reveal as shown, so a later enable also uses the immediate version.
        /// </summary>
        public void SetReveal(bool isRevealed)
        {
            this.isRevealed = isRevealed;
            if (isRevealed)
            {
                if (animator.isInitialized)
                {
                    animator.ResetTrigger("UnknownOnImmediate");
                    animator.SetTrigger("UnknownOffImmediate");
                }
                hasShownReveal = true;
            }
            else if (animator.isInitialized)
            {
                animator.ResetTrigger("UnknownOffImmediate");
                animator.SetTrigger("UnknownOnImmediate");
            }

            pieChart.gameObject.SetActive(isRevealed);
        }

        public void Reveal()
        {
            pieChart.gameObject.SetActive(true);
            // When the animator is not initialized the trigger cannot be set, so hasShownReveal
            // stays false and OnEnable plays the reveal later.
            if (animator.isInitialized)
            {
                animator.SetTrigger("UnknownOff");
                hasShownReveal = true;
            }
            else
            {
                hasShownReveal = false;
            }
            isRevealed = true;
            pieChart.gameObject.SetActive(true);
        }

        public void ShowFinalStance(Stance stance)
        {
            finalStance = stance;
            ShowFinalStance();
        }

        void ShowFinalStance()
        {
            // With a stance set, its Id picks the lock trigger; a stance matching neither constant
            // only clears FactionLockOff. Without a stance, both lock triggers are cleared and
            // FactionLockOff is set.
            if (animator.isInitialized && finalStance != null)
            {
                animator.ResetTrigger("FactionLockOff");
                if (finalStance.Id == Constants.Stances.FEDERALIST)
                {
                    animator.SetTrigger("LockFed");
                }
                else if (finalStance.Id == Constants.Stances.ANTIFEDERALIST)
                {
                    animator.SetTrigger("LockAntifed");
                }
            }
            else if (animator.isInitialized)
            {
                animator.ResetTrigger("LockFed");
                animator.ResetTrigger("LockAntifed");
                animator.SetTrigger("FactionLockOff");
            }
        }
    }
}
