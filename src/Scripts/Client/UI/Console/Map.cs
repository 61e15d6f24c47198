/*
 * Runs the map screen's controls and readouts: the state-choice overlay, the zoom scrollbar, the
 * chat-log button, interview portraits, the date and the per-side state counts and pawns. Slider
 * movement and state-choice clicks are sent out through the OnZoomChanged and OnPressStateChosen
 * events. Opening fires each element animator's "on" trigger. Closing fires "off" and deactivates
 * the object only after every active animator's "Off" state has reported back.
 */
using Ratify.Data;
using FenbeTra;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI
{
    public class Map : UIRoot
    {
        public event Action<float> OnZoomChanged;
        public event Action OnPressStateChosen;

        [SerializeField]
        private Button chooseStateButton = default;
        [SerializeField]
        private Scrollbar zoomSlider = default;
        [SerializeField]
        private CanvasGroup canvasGroup = default;
        [SerializeField]
        private Button chatLogButton = default;
        [SerializeField]
        private Image[] interviewIcons = default;
        [SerializeField]
        private TextMeshProUGUI currentDate = default;
        [SerializeField]
        private TextMeshProUGUI federalistCount = default;
        [SerializeField]
        private TextMeshProUGUI federalistStateLabel = default;
        [SerializeField]
        private TextMeshProUGUI antifederalistCount = default;
        [SerializeField]
        private TextMeshProUGUI antifederalistStateLabel = default;
        [SerializeField]
        private Image federalistPawn = default;
        [SerializeField]
        private Image antifederalistPawn = default;
        [SerializeField]
        private GameObject interviewControlGroup = default;
        [SerializeField]
        private Animator[] elementAnimators = new Animator[] { };

        protected override void HandleInitialize()
        {
            // Listeners are attached once here; the state-choice button then stays hidden until
            // ShowPressLocationOverlay turns on its parent overlay.
            chooseStateButton.onClick.AddListener(HandleChooseStateClick);
            zoomSlider.onValueChanged.AddListener(HandleZoomChanged);
            chatLogButton.onClick.AddListener(HandleOpenChatLog);

            chooseStateButton.gameObject.SetActive(false);
        }

        protected override void HandleOpen()
        {
            gameObject.SetActive(true);

            //Show animations
            foreach (var anim in elementAnimators)
            {
                anim.SetTrigger("on");
            }
        }

        protected override void HandleClose()
        {
            // The remaining-animator count is shared by all handlers through the closure. Inactive
            // animators are subtracted at once because they would never report back.
            int count = elementAnimators.Length;

            //Hiding animations
            foreach (var anim in elementAnimators)
            {
                if (!anim.gameObject.activeInHierarchy)
                {
                    count--;
                    continue;
                }

                var se = StateEvent.Find(anim, "Off");

                Action<StateEvent.EventType> handler = null;
                // Each handler unsubscribes after the first event it gets from its "Off" state,
                // and the last one to bring the count to zero deactivates the map.
                handler = new Action<StateEvent.EventType>((t) => {
                    se.OnEvent -= handler;
                    count--;

                    if (count == 0)
                    {
                        this.gameObject.SetActive(false);
                    }
                });

                se.OnEvent += handler;
                anim.SetTrigger("off");
            }

            // Covers the case where every animator was inactive, so no handler will ever run.
            if (count == 0)
            {
                gameObject.SetActive(false);
            }
        }

        private void HandleOpenChatLog()
        {
            UIDirectory.Instance.Get("ChatLog").Open();
        }

        public void DisableInterviewGroup()
        {
            interviewControlGroup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Slots beyond the given characters, or holding null, are hidden and lose their sprite.
        /// Example: with four icons and two characters, icons 2 and 3 are hidden.
        /// </summary>
        public void SetInterviewedCharacters(params Character[] characters)
        {
            for (int i = 0; i < interviewIcons.Length; i++)
            {
                if (i < characters.Length && characters[i] != null)
                {
                    interviewIcons[i].gameObject.SetActive(true);
                    interviewIcons[i].sprite = characters[i].Thumbnail;
                }
                else
                {
                    interviewIcons[i].gameObject.SetActive(false);
                    interviewIcons[i].sprite = null;
                }
            }
        }

        public void SetDate(string date)
        {
            currentDate.text = date;
        }

        public void SetStanceCounts(int federalist, int antifederalist)
        {
            federalistCount.text = federalist.ToString();
            // Only exactly 1 takes the singular label, so a count of 0 reads "0 STATES".
            federalistStateLabel.text = federalist == 1 ? "STATE" : "STATES";
            antifederalistCount.text = antifederalist.ToString();
            antifederalistStateLabel.text = antifederalist == 1 ? "STATE" : "STATES";
        }

        public void SetAntifederalistPawn(Sprite antifederalist)
        {
            // A null sprite hides the pawn image as well as clearing it.
            antifederalistPawn.gameObject.SetActive(antifederalist != null);
            antifederalistPawn.sprite = antifederalist;
        }

        public void SetFederalistPawn(Sprite federalist)
        {
            federalistPawn.gameObject.SetActive(federalist != null);
            federalistPawn.sprite = federalist;
        }

        public void ToggleInteractable(bool interactable)
        {
            canvasGroup.interactable = interactable;
        }

        public void SetZoomSliderPosition(float value)
        {
            // Scrollbar.value raises onValueChanged when set, so this also fires OnZoomChanged.
            zoomSlider.value = value;
        }

        private void HandleZoomChanged(float amount)
        {
            OnZoomChanged?.Invoke(amount);
        }

        public void ToggleMapButtons(bool enable)
        {
            // Both controls get the same value from the chained assignment; the state-choice
            // button is left unchanged.
            chatLogButton.interactable = zoomSlider.interactable = enable;
        }

        public void ShowPressLocationOverlay(bool enable)
        {
            // The overlay is the button's parent, so the button must stay a direct child of it.
            // The button is made interactable again whether the overlay is being shown or hidden.
            Transform overlay = chooseStateButton.transform.parent;

            overlay.gameObject.SetActive(enable);
            if (enable)
            {
                overlay.GetComponent<Animator>().SetTrigger("on");
            }

            chooseStateButton.interactable = true;
        }

        public void EnableSetPressButton(bool enable)
        {
            chooseStateButton.interactable = enable;
        }

        private void HandleChooseStateClick()
        {
            OnPressStateChosen?.Invoke();
        }
    }
}
