/*
 * Runs the character creation screen. Opening plays the "on" animation and arms the confirm button
 * only after that state has exited. SetPawns fills a toggle group with one pawn toggle per sprite,
 * and picking a pawn enables confirmation. Confirming reports the chosen pawn's index through
 * OnCreateCharacter and closes the screen, whose "off" animation deactivates the object when it
 * ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using FenbeTra;

namespace Ratify.UI
{
    public class CharacterCreator : UIRoot
    {
        /// <summary>
        /// Raised with the chosen pawn's index, which is one less than its sibling position.
        /// </summary>
        public event Action<int> OnCreateCharacter;

        [SerializeField]
        private Animator animator = default;

        [SerializeField]
        private Pool pawnPool = default;

        [SerializeField]
        private Button confirmButton = default;

        protected override void HandleOpen()
        {
            // Reset on each open, so a pawn has to be picked again before confirming.
            confirmButton.interactable = false;
            gameObject.SetActive(true);

            var stateEvent = StateEvent.Find(animator, "On");
            Action<StateEvent.EventType> handler = null;
            // Runs once and detaches itself on the first Exit of the "On" state, so confirm clicks
            // are accepted only after the intro animation finishes.
            handler = (t) => {
                if (t == StateEvent.EventType.Exit)
                {
                    stateEvent.OnEvent -= handler;
                    confirmButton.onClick.AddListener(HandleConfirmClick);
                }
            };
            stateEvent.OnEvent += handler;

            animator.SetTrigger("on");
        }

        protected override void HandleClose()
        {
            // Every open adds this listener again, so removing it here keeps a reopened screen
            // from calling HandleConfirmClick more than once per click.
            confirmButton.onClick.RemoveListener(HandleConfirmClick);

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

        public void SetPawns(Sprite[] sprites)
        {
            foreach (var sprite in sprites)
            {
                var pawn = pawnPool.Create<Toggle>();
                pawn.onValueChanged.RemoveAllListeners();
                // Turned off before the listener is attached, so this reset does not call
                // HandlePawnClick.
                pawn.isOn = false;
                pawn.onValueChanged.AddListener(HandlePawnClick);
                pawn.transform.Find("Image").GetComponent<Image>().sprite = sprite;
            }

            pawnPool.GetComponent<ToggleGroup>().SetAllTogglesOff();
        }

        private void HandlePawnClick(bool value)
        {
            if (!value)
                return;

            TryEnableConfirmButton();
        }

        private void HandleNameClick(bool value)
        {
            if (!value)
                return;

            TryEnableConfirmButton();
        }

        private void TryEnableConfirmButton()
        {
            // Enables the button only when some toggle in the group is on; nothing here disables
            // it again.
            if (!pawnPool.GetComponent<ToggleGroup>().ActiveToggles().Any())
                return;
            
            confirmButton.interactable = true;
        }

        private void HandleConfirmClick()
        {
            var chosenPawn = pawnPool.GetComponent<ToggleGroup>().ActiveToggles().FirstOrDefault();
            // Example: a pawn at sibling index 3 yields index 2.
            var pawnIndex = chosenPawn.transform.GetSiblingIndex() - 1;

            OnCreateCharacter?.Invoke(pawnIndex);

            base.Close();
        }
    }
}
