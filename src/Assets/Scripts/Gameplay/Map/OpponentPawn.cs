/*
 * Rival pawn that travels between map states. Its StateLocation reports the state it occupies, and
 * each non-null report refreshes the attached popup. GetDesiredState scores states and returns the
 * next single hop toward the chosen one. MoveTo then lifts, slides and lands the pawn with
 * PawnLift while playing a laugh clip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Ratify.Data;

namespace Ratify
{
    public class OpponentPawn : MonoBehaviour
    {
        [SerializeField] private Stance stance;
        [SerializeField] private StateLocation stateLocation;
        [SerializeField] private Collider physicsCollider;
        [SerializeField] private StatePopup statePopup;
        [SerializeField] private Animator iconAnimator;
        [SerializeField] private AudioSource laughterSource;
        [SerializeField] private AudioClip[] laughterClips = new AudioClip[]{};

        public State Location => stateLocation.Location;

        private void Awake()
        {
            // A null location is ignored, so the popup keeps showing the last state.
            stateLocation.OnLocationChanged += (state) =>
            {
                if (state != null)
                {
                    statePopup.SetState(state);
                    statePopup.SetAttitude(state.Attitude);
                    statePopup.SetMode(StatePopup.ModeType.Location);
                    statePopup.SetReveal(state.IsAttitudeRevealed);
                }
            };
        }

        public void ToggleIcon(bool enable)
        {
            if (iconAnimator.isInitialized)
            {
                // Only the opposite trigger is reset, which stops a queued reverse transition from
                // undoing this one.
                iconAnimator.ResetTrigger(enable ? "off" : "on");
                iconAnimator.SetTrigger(enable ? "on" : "off");
            }
        }

        public void SetStance(Stance stance)
        {
            this.stance = stance;
            GetComponent<StanceSprite>().SetStance(stance);
        }

        /// <summary>
        /// First phase: each reachable state gets its hop count from start and a predecessor.
        /// Candidates are taken from the end of the list, and a state is pushed again whenever a
        /// shorter count turns up, so the final counts are shortest hops. Example: with links A–B
        /// and B–C starting at A, the scores are A 0, B 1, C 2, and C leads back through B to A.
        /// </summary>
        public State GetDesiredState()
        {
            var map = GetComponentInParent<Map>();
            var open = new List<State>();
            var fromMap = new Dictionary<State, State>();
            var score = new Dictionary<State, float>();
            var start = stateLocation.Location;

            open.Add(start);
            fromMap[start] = null;
            score[start] = 0;

            while (open.Count > 0)
            {
                var current = open.Last();
                open.RemoveAt(open.Count - 1);

                foreach (var neighbor in current.ConnectedStates)
                {
                    float newScore = score[current] + 1;
                    if (!score.ContainsKey(neighbor) || newScore < score[neighbor])
                    {
                        score[neighbor] = newScore;
                        open.Add(neighbor);
                        fromMap[neighbor] = current;
                    }
                }
            }

            // Second phase: a state with a FinalStance gets 14. Any other state keeps its hop
            // count unless its leaning matches this pawn's stance, in which case it gets 12. It
            // then loses 0.1 if a ConventionPawn is inside it and gains |attitude|.
            foreach (var state in map.States)
            {
                if (state.FinalStance != null)
                {
                    score[state] = 14;
                }
                else
                {
                    if (state.Attitude.IsLeaningAntiFederalist && stance.Id == Constants.Stances.ANTIFEDERALIST)
                    {
                        score[state] = 12;
                    }
                    else if (state.Attitude.IsLeaningFederalist && stance.Id == Constants.Stances.FEDERALIST)
                    {
                        score[state] = 12;
                    }

                    if (state.GetComponentInChildren<ConventionPawn>() != null)
                    {
                        score[state] -= 0.1f;
                    }
                    score[state] += Mathf.Abs(state.Attitude.Value);
                }
            }

            // Sorts ascending, so the lowest score is chosen. Example: start A with attitude 0.5
            // scores 0.5, and neighbor B with attitude 0.2 scores 1.2, so A wins and the pawn
            // stays.
            var highest = score.OrderBy(x => x.Value).Select(x => x.Key).FirstOrDefault();
            if (stateLocation.Location == highest)
            {
                return highest;
            }
            else
            {
                // The path is built from the target back toward start, so its last entry is the
                // state next to start. For C reached through B, this returns B.
                var recent = highest;
                var path = new List<State>();
                while (recent != start)
                {
                    path.Add(recent);
                    recent = fromMap[recent];
                }
                return path.LastOrDefault();
            }
        }

        public void MoveTo(Transform target, float duration)
        {
            StartCoroutine(MoveTo_CR(target, duration));
        }

        public IEnumerator MoveTo_CR(Transform target, float duration)
        {
            var pawnLift = GetComponent<PawnLift>();
            pawnLift.LiftHigh(null);
            yield return new WaitForSeconds(0.05f);
            // Picks a random clip other than the one just played.
            laughterSource.clip = laughterClips.Where(x => x != laughterSource.clip).OrderBy(x => Random.value).FirstOrDefault();
            laughterSource.Play();
            float time = 0;
            var start = transform.position;
            var end = target.position;
            // Set as a trigger during the slide so the pawn passes through other colliders without
            // being pushed, then restored on arrival.
            physicsCollider.isTrigger = true;
            while (time < duration)
            {
                // Straight-line interpolation; with duration 0 or less the loop is skipped and the
                // pawn snaps to the end.
                var t = time / (duration);
                transform.position = Vector3.Lerp(start, end, t);
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            transform.position = end;
            physicsCollider.isTrigger = false;
            pawnLift.Land(null);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
