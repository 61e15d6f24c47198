/*
 * Shows one state's final result card. SetContent fills in the name, abbreviation and thumbnail,
 * the Ratified or Rejected wording with its point value, and the background sprites and firework
 * colors for the stance. Appear, Show and Hide switch the card's visibility. A press on the card
 * opens its hover view when CanMouseOver is set, and any left click made while the pointer is off
 * the card closes it again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Ratify.Data;

namespace Ratify.UI
{
    public class StateResults : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [SerializeField] private Animator animator;
        [SerializeField] private Image[] stanceBackgrounds = new Image[0];
        [SerializeField] private Image thumbnail;
        [SerializeField] private TextMeshProUGUI stateName;
        [SerializeField] private TextMeshProUGUI abbreviation;
        [SerializeField] private TextMeshProUGUI finalStance;
        [SerializeField] private TextMeshProUGUI bonusMessage;
        [SerializeField] private GameObject bonusContainer;
        [SerializeField] private Sprite federalistBgSprite;
        [SerializeField] private Sprite antifederalistBgSprite;
        [SerializeField] private Color federalistStateColor = Color.blue;
        [SerializeField] private Color antiFederalistStateColor = Color.red;
        [SerializeField] private ParticleSystem firework;
        [SerializeField] private Gradient federalistFireworkColor = new Gradient();
        [SerializeField] private Gradient antifederalistFireworkColor = new Gradient();

        public bool CanMouseOver { get; set; }

        bool isMouseOver;

        /// <summary>
        /// Ignored unless CanMouseOver is true; otherwise the bonus message is hidden and the hover
        /// view opens.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!CanMouseOver)
            {
                return;
            }
            bonusContainer.gameObject.SetActive(false);

            animator.ResetTrigger("hoverOff");
            animator.SetTrigger("hoverOn");
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isMouseOver = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isMouseOver = false;
        }

        void Update()
        {
            // Runs on every card each frame, so a click anywhere outside a card sends that card
            // the close trigger, even when its hover view was not open.
            if (Input.GetMouseButtonDown(0) && !isMouseOver)
            {
                animator.ResetTrigger("hoverOn");
                animator.SetTrigger("hoverOff");
            }
        }

        public void SetContent(Data.State state, Stance result, bool isBonus)
        {
            thumbnail.sprite = state.Thumbnail;
            stateName.text = state.DisplayName;
            abbreviation.text = state.Abbreviation;

            // Any stance other than Federalist, not only Anti-Federalist, takes the rejected
            // branch.
            if (result.Id == Constants.Stances.FEDERALIST)
            {
                finalStance.text = "Ratified";

                string message = isBonus ?
                    "Extra Support!\n+{0} Points" :
                    "Constituion ratified!\n+{0} Points";
                // The points come from the game settings, using the Federalist or Anti-Federalist
                // worth by branch; isBonus only changes the message wording.
                bonusMessage.text = string.Format(message, GameManager.Instance.Settings.StatePointWorthFed);

                thumbnail.color = federalistStateColor;
                foreach(Image i in stanceBackgrounds)
                {
                    i.sprite = federalistBgSprite;
                }

                // MinMaxGradient is a struct, so the copy is edited and assigned back. The first
                // and last color keys of the chosen Gradient become the random start-color range.
                ParticleSystem.MainModule main = firework.main;
                ParticleSystem.MinMaxGradient gradient = main.startColor;
                gradient.colorMin = federalistFireworkColor.colorKeys.First().color;
                gradient.colorMax = federalistFireworkColor.colorKeys.Last().color;
                main.startColor = gradient;
            }
            else
            {
                finalStance.text = "Rejected";

                string message = isBonus ?
                    "Extra Support!\n+{0} Points" :
                    "Constituion rejected!\n+{0} Points";
                bonusMessage.text = string.Format(message, GameManager.Instance.Settings.StatePointWorthAntiFed);

                thumbnail.color = antiFederalistStateColor;
                foreach (Image i in stanceBackgrounds)
                {
                    i.sprite = antifederalistBgSprite;
                }

                ParticleSystem.MainModule main = firework.main;
                ParticleSystem.MinMaxGradient gradient = main.startColor;
                gradient.colorMin = antifederalistFireworkColor.colorKeys.First().color;
                gradient.colorMax = antifederalistFireworkColor.colorKeys.Last().color;
                main.startColor = gradient;
            }
        }

        /// <summary>
        /// Appear uses the appear trigger and may show the bonus message; Show uses the on trigger
        /// and always hides it.
        /// </summary>
        public void Appear(bool showVictoryBonus = false)
        {
            bonusContainer.gameObject.SetActive(showVictoryBonus);
            thumbnail.gameObject.SetActive(true);
            animator.SetTrigger("appear");
        }

        public void Show()
        {
            thumbnail.gameObject.SetActive(true);
            bonusContainer.gameObject.SetActive(false);
            animator.SetTrigger("on");
        }

        /// <summary>
        /// Only hides the thumbnail; no animator trigger is set.
        /// </summary>
        public void Hide()
        {
            thumbnail.gameObject.SetActive(false);
        }
    }
}
