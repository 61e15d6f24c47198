/*
 * Shows and hides an object through two Animator triggers named in the inspector. On activates the
 * object and fires the on trigger, waiting frame by frame for the Animator to initialise if it has
 * not yet. Off fires the off trigger but leaves the object active.
 */
using UnityEngine;

namespace Ratify.UI {
	[RequireComponent(typeof(Animator))]
	public class OnOffAnimation : MonoBehaviour {
		[SerializeField] private string triggerOnName = string.Empty;
		[SerializeField] private string triggerOffName = string.Empty;
		
		public void On() {
			var animator = GetComponent<Animator>();
			gameObject.SetActive(true);
			if (animator.isInitialized) {
				animator.ResetTrigger(triggerOffName);
				animator.SetTrigger(triggerOnName);
			} else {
				// StartCoroutine can run here only because the object was activated just above.
				StartCoroutine(TriggerWhenInit_CR(animator, triggerOnName));
			}
		}

		public void Off() {
			var animator = GetComponent<Animator>();
			var offState = FenbeTra.StateEvent.Find(animator, "Off");
			System.Action<FenbeTra.StateEvent.EventType> handler = null;
			handler = t => {
				if (t == FenbeTra.StateEvent.EventType.Update) {
					offState.OnEvent -= handler;
				}
			};
			offState.OnEvent += handler;
			animator.ResetTrigger(triggerOnName);
			animator.SetTrigger(triggerOffName);
		}

		private System.Collections.IEnumerator TriggerWhenInit_CR(Animator animator, string triggerName) {
			while (!animator.isInitialized) {
				yield return new WaitForEndOfFrame();
			}
			animator.SetTrigger(triggerName);
		}
	}
}
