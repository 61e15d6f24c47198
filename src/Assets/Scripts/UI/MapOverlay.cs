/*
 * Collects every StateOverlay under this object once, at initialization, and shows or hides them
 * all together when the overlay opens or closes. GetOverlay finds one by the Id of its State.
 */
using System.Linq;
using FenbeTra;
using UnityEngine;

namespace Ratify.UI
{
	public class MapOverlay : UIRoot
    {
        private StateOverlay[] stateOverlays;
        private Coroutine overlayFadeCR;

        // UIRoot
		// ------------
        protected override void HandleInitialize()
        {
            stateOverlays = GetComponentsInChildren<StateOverlay>();
        }

		protected override void HandleOpen()
		{
            gameObject.SetActive(true);
            ShowAll();
		}

		protected override void HandleClose()
		{
            HideAll();
        }
		// ------------

        public StateOverlay GetOverlay(Data.State state)
        {
			// Returns null when no overlay's State has the given Id; if several match, the first
			// one wins.
			return stateOverlays
                .Where(x => x.State.Id == state.Id)
                .FirstOrDefault();
        }

		public void HideAll()
        {
            foreach (var state in stateOverlays)
            {
                state.Hide();
            }
        }

        public void ShowAll()
        {
            foreach (var state in stateOverlays)
            {
                state.Show();
            }
        }
	}
}
