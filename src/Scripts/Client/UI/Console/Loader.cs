/*
 * Drives the loading screen: a fill-amount progress bar, a random flavour message picked whenever
 * the object is enabled, and a CanvasGroup alpha fade of half a second on open and on close. The
 * close fade deactivates the object when it finishes, which is why opening first stops any running
 * fade.
 */
using FenbeTra;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI
{
    public class Loader : UIRoot
    {
        [SerializeField]
        private Image progressBar = default;
        [SerializeField]
        private TextMeshProUGUI message = default;
        [SerializeField]
        private CanvasGroup group = default;

        private readonly string[] loadingMessages = new string[] {
            "Rigging the conventions...",
            "Rewriting history...",
            "Locating Kraken...",
            "Ordering the printing ink...",
            "Feeding the horses...",
            "Designing the pamphlets...",
            "Mapping the route...",
            "Convincing the public...",
            "Changing the course of history...",
            "Tri-Cornering Hats...",
            "Powdering wigs..."
        };

        /// <summary>
        /// Only the numeric progress is shown; it is expected in the Image fill range 0 to 1.
        /// </summary>
        public void SetProgress(string str, float progress)
        {
            progressBar.fillAmount = progress;
        }

        private void OnEnable()
        {
            // Drops the message currently shown, shuffles the rest by random keys and takes the
            // first, so the same message never appears twice in a row.
            message.text = loadingMessages.Where(x => !x.Equals(message.text)).OrderBy(x => Random.value).FirstOrDefault();
        }

        protected override void HandleOpen()
        {
            // A close fade still running would hide the loader once it ends
            StopAllCoroutines();
            group.alpha = 0;
            gameObject.SetActive(true);

            StartCoroutine(Fade_CR(0, 1, 0.5f));
        }

        protected override void HandleClose()
        {
            StartCoroutine(Fade_CR(1, 0, 0.5f, () =>
            {
                gameObject.SetActive(false);
            }));
        }

        private IEnumerator Fade_CR(float start, float end, float duration, System.Action onComplete = null)
        {
            // Example: start 0, end 1 and duration 0.5 give an alpha of about 0.5 after 0.25
            // seconds. The last step rarely lands on end, so alpha is set to end after the loop
            // before the callback runs.
            float time = 0f;
            group.alpha = start;

            while (time < duration)
            {
                var t = time / duration;
                group.alpha = Mathf.Lerp(start, end, t);

                // Time advances by the frame delta, so the fade lasts the same real time at any
                // frame rate.
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            group.alpha = end;
            onComplete?.Invoke();
        }
    }
}
