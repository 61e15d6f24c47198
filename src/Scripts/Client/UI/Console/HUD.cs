/*
 * Provides the always-on overlay buttons: the mute and unmute buttons swap visibility and set the
 * global AudioListener volume to 0 or 1, and the help button opens the "HelpReference" UI from
 * UIDirectory. Listeners are attached once in HandleInitialize, which then opens the HUD itself.
 */
using UnityEngine;
using UnityEngine.UI;
using FenbeTra;

namespace Ratify.UI
{
    public class HUD : UIRoot
    {
        [SerializeField]
        private Button muteButton = default;
        [SerializeField]
        private Button unmuteButton = default;
        [SerializeField]
        private Button helpButton = default;

        protected override void HandleInitialize()
        {
            // Starts in the unmuted state, so only the mute button shows; exactly one of the pair
            // is visible after every click.
            muteButton.gameObject.SetActive(true);
            unmuteButton.gameObject.SetActive(false);

            muteButton.onClick.AddListener(() =>
            {
                muteButton.gameObject.SetActive(false);
                unmuteButton.gameObject.SetActive(true);
                AudioListener.volume = 0;
            });

            unmuteButton.onClick.AddListener(() =>
            {
                muteButton.gameObject.SetActive(true);
                unmuteButton.gameObject.SetActive(false);
                AudioListener.volume = 1;
            });

            helpButton.onClick.AddListener(() =>
            {
                // The help UI is looked up before the chat log is closed, and the chat log is
                // closed only when UIDirectory reports it exists.
                UIRoot helpUI = UIDirectory.Instance.Get("HelpReference");

                if (UIDirectory.Instance.Exists("ChatLog"))
                {
                    UIDirectory.Instance.Get("ChatLog").Close();
                }

                helpUI.Open();
            });

            Open();
        }

        /// <summary>
        /// Only blocks clicks on the help button; its visibility is left unchanged.
        /// </summary>
        public void ToggleHelpRef(bool enable)
        {
            helpButton.interactable = enable;
        }
    }
}
