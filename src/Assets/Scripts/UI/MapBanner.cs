/*
 * Shows a text banner through an animator: opening plays "on", and closing plays "off" and
 * deactivates the object only when the Off state reports Exit. Reopening during the closing
 * animation drops the pending Exit handler, so the banner stays visible.
 */
using FenbeTra;
using UnityEngine;
using TMPro;

namespace Ratify.UI
{
    public class MapBanner : UIRoot
    {
        [SerializeField] private Animator animator;
        [SerializeField] private TextMeshProUGUI content;

        StateEvent closeEvent;

        // UIRoot
		// ------------
		protected override void HandleOpen()
		{
            if (closeEvent != null) closeEvent.OnEvent -= HandleClose;
            gameObject.SetActive(true);
            // Clears an "off" trigger still queued from a close, so it cannot fire after "on".
            animator.ResetTrigger("off");
            animator.SetTrigger("on");
        }

		protected override void HandleClose()
		{
            closeEvent = StateEvent.Find(animator, "Off");
            closeEvent.OnEvent += HandleClose;
            animator.SetTrigger("off");
		}

		private void HandleClose(StateEvent.EventType type)
		{
			if (type == StateEvent.EventType.Exit)
			{
				closeEvent.OnEvent -= HandleClose;
				closeEvent = null;
                gameObject.SetActive(false);
			}
		}
        // ------------

        public void SetContent(string content)
        {
            this.content.text = content;
        }
	}
}
