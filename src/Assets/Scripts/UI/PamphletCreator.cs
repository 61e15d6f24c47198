/*
 * Two-step pamphlet setup. Picking a stance fills a pooled list of name toggles from that stance's
 * PlayerNames and swaps the stance panel for the name panel. Picking a name then enables confirm.
 * Confirm raises OnCreatePamphlet with the stance and the chosen name's index and then closes. The
 * object is deactivated when the name panel's Off state exits.
 */
using System;
using FenbeTra;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Ratify.Data;

namespace Ratify.UI
{
    public class PamphletCreator : UIRoot
    {
        public event Action<Stance, int> OnCreatePamphlet;

        [SerializeField] private Pool namePool;
		[SerializeField] private Button federalistButton;
        [SerializeField] private Button antifederalistButton;
        [SerializeField] private Animator stanceContainer;
		[SerializeField] private Animator nameContainer;
        [SerializeField] private Button confirmButton;
        [SerializeField] private TextMeshProUGUI federalistDescription;
        [SerializeField] private TextMeshProUGUI antifederalistDescription;

        private Stance chosenStance;
        /// <summary>
        /// -1 until a name toggle turns on. Confirm is disabled on each open and is enabled only
        /// when a name is turned on.
        /// </summary>
        private int chosenName = -1;

		// UIRoot
		// ------------
		protected override void HandleInitialize()
		{
			// The stance buttons capture the Stance objects looked up here, once, at
			// initialization.
			confirmButton.onClick.AddListener(HandleConfirmClick);
            confirmButton.interactable = false;

            var database = GameManager.Instance.Database;
            var federalist = database.Get<Stance>(Constants.Stances.FEDERALIST);
            var antifederalist = database.Get<Stance>(Constants.Stances.ANTIFEDERALIST);
            federalistButton.onClick.AddListener(() => HandleStanceClick(federalist));
			antifederalistButton.onClick.AddListener(() => HandleStanceClick(antifederalist));

            federalistDescription.text = federalist.Description;
            antifederalistDescription.text = antifederalist.Description;
		}

        protected override void HandleOpen()
        {
            // Every CanvasGroup under both panels is reset to transparent before the stance
            // panel's "on" trigger.
            foreach (var group in stanceContainer.GetComponentsInChildren<CanvasGroup>())
            {
                group.alpha = 0;
            }
            foreach (var group in nameContainer.GetComponentsInChildren<CanvasGroup>())
            {
                group.alpha = 0;
            }
            confirmButton.interactable = false;
			gameObject.SetActive(true);
			stanceContainer.SetTrigger("on");
        }

        protected override void HandleClose()
        {
			var stateEvent = StateEvent.Find(nameContainer, "Off");
			System.Action<StateEvent.EventType> handler = null;
			handler = (t) =>
			{
				if (t == StateEvent.EventType.Exit)
				{
					stateEvent.OnEvent -= handler;
					gameObject.SetActive(false);
				}
			};
			stateEvent.OnEvent += handler;
            nameContainer.SetTrigger("off");
		}
		// ------------

		private void HandleNameClick(bool value, int index)
        {
            // Only a toggle turning on counts. Turning off, which happens to the previous toggle
            // when another in the group is chosen, leaves chosenName unchanged.
            if (value)
            {
                chosenName = index;
                confirmButton.interactable = true;
            }
		}

        private void HandleStanceClick(Stance stance)
        {
            chosenStance = stance;

            // Toggles are switched off before the pool recycles them, so an old selection does not
            // carry into the new list; the resulting false values are ignored by HandleNameClick.
            namePool.GetComponent<ToggleGroup>().SetAllTogglesOff();
            namePool.RecycleAll(true);
            var names = chosenStance.PlayerNames.Strings;
            for (int i = 0; i < names.Length; i++)
            {
                var instance = namePool.Create<Toggle>();
                // Pooled toggles keep listeners from earlier use. Clearing them before isOn is
                // reset means the reset calls no old handler.
                instance.onValueChanged.RemoveAllListeners();
                instance.isOn = false;
                // A copy of i, so each listener reports its own index; the loop variable itself is
                // shared by all iterations.
                var index = i;
                instance.onValueChanged.AddListener((b) => HandleNameClick(b, index));
                var text = instance.GetComponentInChildren<TextMeshProUGUI>();
                text.text = names[i];
                instance.transform.SetAsLastSibling();
            }
        
            stanceContainer.SetTrigger("off");
            nameContainer.SetTrigger("on");
        }

        private void HandleConfirmClick()
        {
            if (OnCreatePamphlet != null)
            {
                OnCreatePamphlet(chosenStance, chosenName);
			}
            Close();
        }
    }
}
