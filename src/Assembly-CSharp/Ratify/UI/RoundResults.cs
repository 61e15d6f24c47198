/*
 * Shows the end-of-round tally as a timed coroutine. SetResults (and SetPawns, for the pawn
 * images) must be called before Open, because Open_CR reads the stored result. The coroutine first
 * lays out every state with a convention result. States decided in earlier rounds are shown at
 * once. States decided this round appear one at a time, and a bonus state also adds to the score.
 * Next it counts up the tokens, then fills and counts the stars. A local running score carries
 * each counter's end value into the next animation. At the end the total snaps to the result's
 * NewTotalScore.
 */
using System.Collections;
using System.Linq;
using Ratify.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI {

    public class RoundResults : FenbeTra.UIRoot {

        [SerializeField]
        StateResults[] stateResults = new StateResults[0];

        [SerializeField]
        TextMeshProUGUI title = default;

        [SerializeField]
        Button continueButton = default;

        [SerializeField]
        TextMeshProUGUI totalScorePoints = default;

        [SerializeField]
        TextMeshProUGUI tokenWorth = default;

        [SerializeField]
        TextMeshProUGUI totalTokenPoints = default;

        [SerializeField]
        TextMeshProUGUI starWorth = default;

        [SerializeField]
        TextMeshProUGUI totalStarPoints = default;

        [SerializeField]
        Image federalistPawn = default;

        [SerializeField]
        Image antifederalistPawn = default;

        [SerializeField]
        AudioSource stateVotedSfx = default;

        [SerializeField]
        AudioSource stateVotedBonusSfx = default;

        [SerializeField]
        TextMeshProUGUI tokenCount = default;

        [SerializeField]
        Image[] starSlots = new Image[0];

        [SerializeField]
        AnimationCurve starCurve = default;

        [SerializeField]
        float starDuration = 0.5f;

        [SerializeField]
        AnimationCurve numberCurve = default;

        [SerializeField]
        float numberDuration = 0.75f;

        [SerializeField]
        AudioSource starSfx = default;

        [SerializeField]
        AudioSource tokenSfx = default;

        RoundResult result;

        /// <summary>
        /// Base pitch captured at initialization; each star raises the pitch, so it is restored
        /// before every star sequence.
        /// </summary>
        float starPitch;

        //----------

        protected override void HandleInitialize() {
            this.continueButton.onClick.AddListener(this.HandleContinueClick);
            this.starPitch = this.starSfx.pitch;
        }

        protected override void HandleOpen() {
            this.gameObject.SetActive(true);
            StartCoroutine(Open_CR());
        }

        protected override void HandleClose() {
            this.gameObject.SetActive(false);
        }

        //----------

        IEnumerator Open_CR() {
            var settings = GameManager.Instance.Settings;
            var session = GameManager.Instance.Session;

            var stance = session.Customization.Stance.Value;
            var threshold = settings.RatificationThreshold;
            // The per-state bonus depends on which stance the player chose.
            int stateBonus = stance.Id == Constants.Stances.FEDERALIST ? settings.StatePointWorthFed : settings.StatePointWorthAntiFed;

            // Starts from the previous total; each animation below begins from this running value.
            var score = this.result.PrevTotalScore;

            // previous holds states decided in earlier rounds and conventions holds this round's;
            // the Union puts earlier ones first and drops duplicates.
            var previous = this.result.States.Where(x => x.ConventionResult != null && x.HeldConventionThisRound == false).ToArray();
            var conventions = this.result.States.Where(x => x.HeldConventionThisRound == true).ToArray();
            var states = previous.Union(conventions).ToArray();

            // Federalist results are packed from the front of the layout and the others from the
            // back, using these two moving sibling indices.
            int federalistIndex = 0;
            int antifederalistIndex = this.stateResults.Length - 1;

            int ratifyCount = 0;
            int rejectCount = 0;

            // Reset some text
            this.totalTokenPoints.text = "0";
            this.totalStarPoints.text = "0";
            this.totalScorePoints.text = score.ToString("N0");
            this.tokenCount.text = "0";

            // Reset the star progress slots
            for (int i = 0; i < this.starSlots.Length; i++) {
                // Child 0 of each slot is the star image; hiding it lets the stars fill in again
                // on each open.
                this.starSlots[i].transform.GetChild(0).gameObject.SetActive(false);
            }

            // Setup and show states
            // store any new states so we can animate after everything, and any imporant states that previously had conventions
            var newResults = new System.Collections.Generic.List<StateResults>();
            var bonus = new System.Collections.Generic.List<bool>();
            for (int i = 0; i < this.stateResults.Length; i++) {
                // Slots beyond the number of decided states are hidden; if there are more states
                // than slots, the extra states are not shown.
                if (i < states.Count()) {
                    var state = states.ElementAt(i);

                    // This round's states are not shown yet; they are queued with their bonus flag
                    // for the Appear step below.
                    if (state.HeldConventionThisRound) {
                        newResults.Add(this.stateResults[i]);
                        bonus.Add(state.VictoryThresholdBonus);
                    }
                    else {
                        this.stateResults[i].Show();
                    }

                    if (state.ConventionResult.Id == Constants.Stances.FEDERALIST) {
                        // The flag is computed before the increment: with a threshold of 9, the
                        // tenth ratifying state sees ratifyCount 9 and gets true.
                        this.stateResults[i].SetContent(state.State, state.ConventionResult, ratifyCount >= threshold);
                        this.stateResults[i].transform.SetSiblingIndex(federalistIndex);
                        federalistIndex++;
                        ratifyCount++;
                    }
                    else {
                        // With 13 states and a threshold of 9 the limit is 4, so the sixth
                        // rejection (rejectCount 5) is the first to get true.
                        this.stateResults[i].SetContent(state.State, state.ConventionResult, rejectCount > (this.result.States.Count - threshold));
                        this.stateResults[i].transform.SetSiblingIndex(antifederalistIndex);
                        antifederalistIndex--;
                        rejectCount++;
                    }
                }
                else {
                    this.stateResults[i].Hide();
                }
            }

            // hover animation of new results, add bonus if states vote with
            for (int i = 0; i < newResults.Count; i++) {
                // Each new state waits 2.5 seconds. A bonus score animation is started but not
                // awaited, so it overlaps the next appearance, and score is advanced at once so
                // later animations start from the new total.
                newResults[i].Appear(bonus[i]);

                if (bonus[i]) {
                    this.stateVotedBonusSfx.Play();
                    yield return new WaitForSeconds(2.5f);

                    StartCoroutine(AnimateNumber_CR(this.totalScorePoints, score, score + stateBonus, "N0"));
                    score += stateBonus;
                }
                else {
                    this.stateVotedSfx.Play();
                    yield return new WaitForSeconds(2.5f);
                }
            }

            // enable mouseover for states now that we're done animating
            foreach (var state in this.stateResults) {
                // Mouseover is switched on only after every appearance has finished.
                state.CanMouseOver = true;
            }

            // Show tokens
            this.tokenSfx.Play();
            // Yielding a nested IEnumerator makes Unity run it to completion first, so the token
            // counters play one after another.
            yield return AnimateNumber_CR(this.tokenCount, 0, result.TokensEarned, string.Empty);
            yield return AnimateNumber_CR(this.totalTokenPoints, 0, result.TokenPoints, "N0");
            yield return AnimateNumber_CR(this.totalScorePoints, score, score + result.TokenPoints, "N0");
            score += result.TokenPoints;

            // Show stars
            this.starSfx.pitch = this.starPitch;
            // Needs at least Persuasiveness star slots. Pitch rises after each one-shot, so the
            // first star plays at the base pitch and the third at base + 0.10.
            for (int i = 0; i < result.Persuasiveness; i++) {
                var star = this.starSlots[i].transform.GetChild(0).GetComponent<Image>();
                star.gameObject.SetActive(true);
                this.starSfx.PlayOneShot(this.starSfx.clip);
                this.starSfx.pitch += 0.05f;
                yield return AnimateStar_CR(star);
            }
            yield return AnimateNumber_CR(this.totalStarPoints, 0, this.result.StarPoints, "N0");
            yield return AnimateNumber_CR(this.totalScorePoints, score, score + result.StarPoints, "N0");
            score += result.StarPoints;

            // Snap to final score
            this.totalScorePoints.text = result.NewTotalScore.ToString("N0");
        }

        /// <summary>
        /// Eases from start to end through numberCurve over numberDuration, showing a rounded
        /// integer each frame. For example, start 100, end 200 and a curve value of 0.5 display
        /// 150. The loop ends on elapsed time, so the exact end value is written afterwards; a
        /// duration of 0 or less skips straight to it.
        /// </summary>
        IEnumerator AnimateNumber_CR(TextMeshProUGUI text, float start, float end, string format) {
            float time = 0.0f;
            while (time < this.numberDuration) {
                var t = this.numberCurve.Evaluate(time / this.numberDuration);
                text.text = Mathf.RoundToInt(Mathf.Lerp(start, end, t)).ToString(format);
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            text.text = end.ToString(format);
        }

        IEnumerator AnimateStar_CR(Image star) {
            float time = 0.0f;
            while (time < this.starDuration) {
                var t = this.starCurve.Evaluate(time / this.starDuration);
                // The scale follows the curve's value directly, from zero upward, on all three
                // axes.
                star.transform.localScale = Vector3.zero + (Vector3.one * t);
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // Sets the final scale exactly, since the last curve sample may not reach 1.
            star.transform.localScale = Vector3.one;
        }

        //----------

        void HandleContinueClick() {
            this.Close();
        }

        //----------

        public void SetPawns(Sprite federalist, Sprite antifederalist) {
            this.federalistPawn.sprite = federalist;
            // A null sprite hides that pawn instead of showing an empty image.
            this.federalistPawn.gameObject.SetActive(federalist != null);

            this.antifederalistPawn.sprite = antifederalist;
            this.antifederalistPawn.gameObject.SetActive(antifederalist != null);
        }

        //----------

        public void SetResults(RoundResult result) {
            this.result = result;

            var settings = GameManager.Instance.Settings;
            var mode = GameManager.Instance.Session.Customization.Mode.Value;

            // In randomized mode the title uses a 1-based round number (RoundIndex 0 shows "Round
            // 1"); otherwise it shows that round's completion date string from the result's mode.
            this.title.text = mode.Randomize ? $"Round {result.RoundIndex + 1} Convention Results" : result.Mode.Rounds[result.RoundIndex].RoundCompleteDate;
            this.tokenWorth.text = settings.TokenPointWorth.ToString();
            this.starWorth.text = settings.StarPointWorth.ToString();

            for (int i = 0; i < this.starSlots.Length; i++) {
                // Only as many slots as MaxPersuasiveness are visible: a value of 3 shows slots 0
                // to 2.
                this.starSlots[i].gameObject.SetActive(i < result.MaxPersuasiveness);
            }
        }

    }

}
