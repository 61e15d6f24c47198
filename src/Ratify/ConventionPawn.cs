/*
 * Drives a convention pawn's visuals from the State found among its parents. Awake binds the popup
 * to that state, and OnEnable puts the popup in location mode, shows the state's attitude and
 * tints the fireworks by the state's final stance. OpenPopup refreshes and shows the popup,
 * ClosePopup hides it, and ToggleWiggle switches the animator between its two wiggle triggers.
 */
using System.Linq;
using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Represents convention status in <see cref="Pawn"/>.
    /// It is instantiated for each convention pawn.
    /// </summary>
    public class ConventionPawn : MonoBehaviour
    {
        [SerializeField]
        private Animator animator = null;
        [SerializeField]
        private ParticleSystem fireworkRocket = null;
        [SerializeField]
        private ParticleSystem fireworkBurst = null;

        [SerializeField]
        private Gradient federalistFireworkColor = new Gradient();
        [SerializeField]
        private Gradient antifederalistFireworkColor = new Gradient();

        [SerializeField]
        private StatePopup popup = null;

        private State state;

        private void Awake()
        {
            state = GetComponentInParent<State>();
            // The state is looked up once here, and OnEnable and OpenPopup both read it
            // afterwards.
            popup.SetState(state);
        }

        private void OnEnable()
        {
            popup.SetMode(StatePopup.ModeType.Location);
            popup.SetAttitude(state.Attitude);

            SetFireworkColor(state.FinalStance);
        }

        public void SetFireworkColor(Data.Stance stance)
        {
            // A null stance leaves the firework colors as they were.
            if (stance != null)
            {
                var main = fireworkBurst.main;
                var trails = fireworkRocket.trails;
                // Only the federalist id picks the federalist gradient; any other stance id gets
                // the antifederalist colors.
                if (stance.Id == Constants.Stances.FEDERALIST)
                {
                    var startColor = main.startColor;
                    // The burst's start color ranges between the gradient's first and last color
                    // keys, while the rocket trails use the whole gradient; startColor is a struct
                    // copy, so it is written back to main after editing.
                    startColor.colorMin = federalistFireworkColor.colorKeys.First().color;
                    startColor.colorMax = federalistFireworkColor.colorKeys.Last().color;
                    main.startColor = startColor;
                    trails.colorOverLifetime = federalistFireworkColor;
                }
                else
                {
                    var startColor = main.startColor;
                    startColor.colorMin = antifederalistFireworkColor.colorKeys.First().color;
                    startColor.colorMax = antifederalistFireworkColor.colorKeys.Last().color;
                    main.startColor = startColor;
                    trails.colorOverLifetime = antifederalistFireworkColor;
                }
            }
        }

        public void ToggleWiggle(bool enable)
        {
            // The opposite trigger is reset first, so one still pending from an earlier call
            // cannot fire after this one.
            animator.ResetTrigger(enable ? "wiggleOff" : "wiggleOn");
            animator.SetTrigger(enable ? "wiggleOn" : "wiggleOff");
        }

        public void OpenPopup()
        {
            // Attitude and reveal flag are read again on each open, so changes since OnEnable show
            // up.
            popup.SetAttitude(state.Attitude);
            popup.SetReveal(state.IsAttitudeRevealed);
            popup.Show();
        }

        public void ClosePopup()
        {
            popup.Hide();
        }
    }
}
