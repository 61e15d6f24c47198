/*
 * Presents a token being newly awarded or upgraded, driven by Timelines. Callers first call
 * AwardNewToken or UpgradeToken to store the token, the callback and the mode, and then open the
 * panel. HandleOpen fills the labels and plays a timeline, hooking one-shot handlers to its
 * labels. An upgrade spawns a copy from the TokenFactory and animates both tokens into the slot,
 * while a new award places the token in the slot directly. The flow ends when the player removes
 * the token from the slot, which runs the callback once and closes the panel, recycling any
 * spawned copy.
 */
using System;
using System.Collections;
using Pelnono.TimelineLabel;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;

namespace Ratify.UI {
	public class TokenAward : FenbeTra.UIRoot {
		/// <summary>
		/// Read and cleared by the next open, so the tutorial shows at most once for each time this
		/// is set.
		/// </summary>
		public bool ShowTutorial { get; set; }
		
		[SerializeField] private TokenSlot tokenSlot;
		[SerializeField] private TextMeshProUGUI tokenName;
		[SerializeField] private TextMeshProUGUI tokenCategory;
		[SerializeField] private TextMeshProUGUI tokenDescription;
		[SerializeField] private ParticleSystem upgradeParticles;
		[SerializeField] private GameObject tokenCombine1;
		[SerializeField] private GameObject tokenCombine2;
		[SerializeField] private TutorialWidget tutorial;

		[SerializeField] private PlayableDirector onMaxUpgradeTimeline;
		[SerializeField] private PlayableDirector onUpgradeTimeline;
		[SerializeField] private PlayableDirector onNewTimeline;
		[SerializeField] private PlayableDirector offTimeline;
		
		[SerializeField] private TimelineLabelObserver labelObserver;

		private Token token;
		private Token newToken;
		private bool upgradeToken;

		private System.Action callback;

		private TokenFactory factory;

		protected override void HandleInitialize() {
			var strings = GameManager.Instance.Strings;
			tutorial.SetContent(new[] {
				new TutorialWidget.MessageData(strings.Get("FriendTutorial/Interview1"), -1, -1, Attitude.Neutral),
				new TutorialWidget.MessageData(strings.Get("FriendTutorial/Interview2"), -1, -1, Attitude.Neutral),
				new TutorialWidget.MessageData(strings.Get("FriendTutorial/Interview3"), -1, -1, Attitude.Neutral),
			});
		}

		protected override void HandleOpen() {
			factory = FindObjectOfType<TokenFactory>();
			upgradeParticles.gameObject.SetActive(false);
			tokenSlot.OnTokenRemoved += HandleTokenRemoved;
			tokenSlot.Interactable = true;
			
			tokenName.text = token.Data.DisplayName;
			tokenCategory.text = token.Data.Category.DisplayName;
			tokenDescription.text = token.Data.Description;
			gameObject.SetActive(true);

			if (upgradeToken) {
				// The copy serves only the combine animation: it is made non-grabbable, hidden in
				// Combine_CR and recycled in HandleClose.
				newToken = factory.Create(token.Data);
				newToken.transform.SetParent(tokenCombine2.transform);
				newToken.GetComponent<Grabbable>().enabled = false;
				newToken.transform.localPosition = Vector3.zero;
				newToken.transform.localScale = Vector3.one;

				System.Action<TimelineLabel> handler = null;
				// Every label handler here removes itself, so it fires once per open even if the
				// timeline passes the label again.
				handler = l => {
					labelObserver.OnEnter.RemoveListener("Upgrade", handler);
					StartCoroutine(UpgradeToken_CR());
				};
				
				labelObserver.OnEnter.AddListener("Upgrade", handler);

				// Tier 2 is treated as the top tier here and in Upgrade_CR, which only spins such
				// a token without upgrading it.
				if (token.Tier == 2) {
					onMaxUpgradeTimeline.Play();
				} else {
					onUpgradeTimeline.Play();
				}
			} else {
				tokenSlot.SetToken(token);
				token.GetComponent<Grabbable>().enabled = false;
				
				System.Action<TimelineLabel> handler = null;
				handler = l => {
					labelObserver.OnEnter.RemoveListener("TokenSparkle", handler);
					token.ToggleSparkle(true);
				};
				
				labelObserver.OnEnter.AddListener("TokenSparkle", handler);

				System.Action<PlayableDirector> completeHandler = null;
				// When the new-token timeline stops, the slot and token are shown and placed
				// again, and the token's Grabbable is enabled so it can be taken out of the slot.
				completeHandler = l => {
					onNewTimeline.stopped -= completeHandler;
					tokenSlot.transform.localScale = Vector3.one * 100;
					tokenSlot.gameObject.SetActive(true);
					token.GetComponent<Grabbable>().enabled = true;
					token.gameObject.SetActive(true);
					token.transform.localPosition = Vector3.zero;
					token.transform.localScale = Vector3.one * (230.4f / 300f);
				};
				onNewTimeline.stopped += completeHandler;

				onNewTimeline.Play();
			}

			if (ShowTutorial) {
				tutorial.gameObject.SetActive(true);
				ShowTutorial = false;
				// The token stays ungrabbable during the tutorial. At the TutorialWait label, the
				// new-token timeline is paused by setting its root playable speed to 0, and
				// tutorial completion resumes it at speed 1.
				token.GetComponent<Grabbable>().enabled = false;
				System.Action tutorialCompleteHandler = null;
				tutorialCompleteHandler = () => {
					tutorial.OnComplete -= tutorialCompleteHandler;
					onNewTimeline.playableGraph.GetRootPlayable(0).SetSpeed(1);
				};
				tutorial.OnComplete += tutorialCompleteHandler;
				
				System.Action<TimelineLabel> waitHandler = null;
				waitHandler = l => {
					labelObserver.OnEnter.RemoveListener("TutorialWait", waitHandler);
					onNewTimeline.playableGraph.GetRootPlayable(0).SetSpeed(0);
				};
				
				labelObserver.OnEnter.AddListener("TutorialWait", waitHandler);
			} else {
				tutorial.gameObject.SetActive(false);
			}
		}

		protected override void HandleClose() {
			// Only the upgrade path creates newToken; it is returned to the factory and cleared so
			// a later open starts without it.
			if (newToken != null) {
				FindObjectOfType<TokenFactory>().Recycle(newToken);
				newToken = null;
			}
			tokenSlot.OnTokenRemoved -= HandleTokenRemoved;
			gameObject.SetActive(false);
		}

		public void UpgradeToken(Token token, System.Action callback) {
			this.token = token;
			this.callback = callback;
			upgradeToken = true;
		}

		public void AwardNewToken(Token token, System.Action callback) {
			this.token = token;
			this.callback = callback;
			upgradeToken = false;
		}

		private void HandleTokenRemoved(Token token) {
			tokenSlot.OnTokenRemoved -= HandleTokenRemoved;
			// Vector3.back is (0, 0, -1), so the token moves 3 world units along negative z.
			token.transform.position += Vector3.back * 3;
			token.ToggleSparkle(false);
			tokenSlot.Interactable = false;
			// The callback is nulled after use so it runs only once per award.
			if (callback != null) {
				callback();
				callback = null;
			}
			Close();
		}

		private IEnumerator UpgradeToken_CR() {
			token.GetComponent<Grabbable>().enabled = false;
			// Order matters: the existing token moves to its combine spot, there is a half-second
			// pause, both tokens merge into the slot, and the token spins and upgrades. Only then
			// is the token handed back to the slot and made grabbable.
			yield return MoveExisting_CR();
			yield return new WaitForSeconds(0.5f);
			yield return Combine_CR();
			yield return Upgrade_CR();
			tokenSlot.SetToken(token);
			token.GetComponent<Grabbable>().enabled = true;
		}

		private IEnumerator MoveExisting_CR() {
			token.transform.SetParent(tokenCombine1.transform, true);
			float time = 0;
			float duration = 0.5f;
			Vector3 start = token.transform.position;
			Quaternion startRot = token.transform.rotation;
			Vector3 startScale = token.transform.localScale;
			while (time < duration) {
				var t = time / duration;
				token.transform.position = Vector3.Lerp(start, tokenCombine1.transform.position, t);
				token.transform.rotation = Quaternion.Lerp(startRot, Quaternion.identity, t);
				token.transform.localScale = Vector3.Lerp(startScale, Vector3.one, t);
				time += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			// The loop stops with t just under 1, so the final position is set exactly; rotation
			// and scale keep their last lerped values.
			token.transform.position = tokenCombine1.transform.position;
		}

		private IEnumerator Combine_CR() {
			Vector3 tokenStart = token.transform.position;
			Vector3 newTokenStart = newToken.transform.position;
			Vector3 end = tokenSlot.transform.position;
			float time = 0;
			float duration = 0.25f;
			while (time < duration) {
				var t = time / duration;
				token.transform.position = Vector3.Lerp(tokenStart, end, t);
				newToken.transform.position = Vector3.Lerp(newTokenStart, end, t);
				time += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			token.transform.position = end;
			newToken.gameObject.SetActive(false);
		}

		private IEnumerator Upgrade_CR() {
			float spinDuration = 0.5f;
			// Each spin takes 0.75 of the previous one: 0.5, 0.375, 0.281 and so on, six spins in
			// all, about 1.64 seconds.
			const float spinIncrease = 0.75f;
			yield return token.Spin_CR(1, spinDuration);
			spinDuration *= spinIncrease;

			if (token.Tier + 1 <= 2) {

				// The icon fade and tint run alongside the five faster spins rather than before
				// them.
				StartCoroutine(token.FadeIcon_CR(1, 0, 0.5f));
				StartCoroutine(token.Tint_CR(Color.black, Color.white, 0.5f));

				for (int i = 0; i < 5; i++) {
					yield return token.Spin_CR(1, spinDuration);
					spinDuration *= spinIncrease;
				}
				
				var oldScale = token.transform.localScale;
				// The token pops to 1.2 times its scale in 0.1 s and is upgraded at that peak. It
				// then shrinks back over 0.2 s while the icon fades in, and the step ends when the
				// 0.3 s tint finishes.
				var newScale = oldScale * 1.2f;
				yield return ScaleToken_CR(token, oldScale, newScale, 0.1f);
				token.Upgrade();
				
				upgradeParticles.gameObject.SetActive(true);
				StartCoroutine(ScaleToken_CR(token, newScale, oldScale, 0.2f));
				StartCoroutine(token.FadeIcon_CR(0, 1, 0.3f));
				yield return token.Tint_CR(Color.white, Color.black, 0.3f);
			} else {
				for (int i = 0; i < 5; i++) {
					yield return token.Spin_CR(1, spinDuration);
					spinDuration *= spinIncrease;
				}
			}

			token.ToggleSparkle(true);
		}

		/// <summary>
		/// Lerps local scale from start to end over the given number of seconds and then sets end
		/// exactly.
		/// </summary>
		private IEnumerator ScaleToken_CR(Token token, Vector3 start, Vector3 end, float duration) {
			float time = 0;
			while (time < duration) {
				var t = time / duration;
				token.transform.localScale = Vector3.Lerp(start, end, t);
				time += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			token.transform.localScale = end;
		}
	}
}
