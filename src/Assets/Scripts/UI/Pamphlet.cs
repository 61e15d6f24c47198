/*
 * Builds a pamphlet from dropped tokens. The dropzone reports a token, Pamplet plays a sound and
 * raises OnTokenAdded, and a listener may then call AddSection to animate a new section into the
 * scroll view. A section's remove button raises OnSectionRemoved, and RemoveSection animates that
 * section out and destroys it. Comparing sectionCount with maxSectionCount sets the article-count
 * text and decides whether the dropzone is shown. While a Hand holds a Token, vertical scrolling
 * is off.
 */
using System;
using System.Collections;
using FenbeTra;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Ratify.UI
{
    public class Pamplet : UIRoot
    {
        public event Action<Token> OnTokenAdded;
        public event Action<PampletSection> OnSectionRemoved;
        public event Action<PampletSection> OnSectionAdded;

        [SerializeField] private GameObject footer;
        [SerializeField] private PampletDropzone pampletDropzone;
        [SerializeField] private PampletSection[] tokenSectionPrefabs;

        [Space]
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private TextMeshProUGUI pamphletStance; 
        [SerializeField] private TextMeshProUGUI pampletHeader; 
        [SerializeField] private TextMeshProUGUI pampletAuthor; 
        [SerializeField] private TextMeshProUGUI pampletDate; 
        [SerializeField] private TextMeshProUGUI pampletVolume;
        [SerializeField] private RectTransform dropzoneSection;
        [SerializeField] private TextMeshProUGUI articleCountText;

        private Hand hand;

        [Space]
        [SerializeField] private AudioSource addTokenSfx;
        [SerializeField] private AudioSource removeTokenSfx;

        private string authorFormat = string.Empty;

        /// <summary>
        /// Number of sections allowed before the dropzone is hidden; SetMaxSections replaces it and
        /// refreshes the count text.
        /// </summary>
        private int maxSectionCount = 3;
        /// <summary>
        /// Changed at the start of each add or remove coroutine, before its animation runs.
        /// </summary>
        private int sectionCount;

        /// <summary>
        /// Dropzone height as laid out at Start. A section added at the maximum grows from this
        /// height, and a section removed from a full pamphlet shrinks to it, so the dropzone's
        /// space is handed over instead of the content jumping.
        /// </summary>
        private float dropzoneHeight;

		[Space]
		[SerializeField] private float sectionOnDuration = 0.75f;
		[SerializeField] private float sectionOffDuration = 0.5f;
        [SerializeField] private AnimationCurve sectionAlphaCurve = AnimationCurve.Linear(0,0,1,1);
        [SerializeField] private AnimationCurve sectionSizeCurve = AnimationCurve.Linear(0,0,1,1);

		private void Start()
		{
			dropzoneHeight = dropzoneSection.sizeDelta.y;
		}

		// UI Root
		// -------
		protected override void HandleInitialize()
        {
            // The label's initial text is kept as a format string that SetContent fills with
            // author and location. Calling SetContent before initialization formats an empty
            // string, which leaves the author label empty.
            authorFormat = pampletAuthor.text;

            hand = FindObjectOfType<Hand>();
            // Without a Hand in the scene, the scroll lock on grab is not set up.
            if (hand != null)
            {
                hand.OnGrab += HandleGrabToken;
                hand.OnRelease += HandleReleaseToken;
            }

            pampletDropzone.OnAddToken += HandleAddToken;
        }
		// -------

        public void SetContent(string title, string author, string location, string date, string volume, string headerStance)
        {
            pampletHeader.text = title;
            pampletAuthor.text = string.Format(authorFormat, author, location);
            pampletDate.text = date;
            pampletVolume.text = volume;
            pamphletStance.text = headerStance;
        }

        public void SetMaxSections(int count)
        {
            maxSectionCount = count;
            UpdateArticleCount();
        }

        private void UpdateArticleCount()
        {
            var key = string.Empty;
            // With maxSectionCount 3: no sections gives ".../New/3", two sections give
            // ".../More/1", and three give Max(1, 0) = 1, so ".../More/1" again; the number never
            // drops to 0.
            if (sectionCount == 0)
            {
                key = "Pamphlet/ArticleCount/New/" + maxSectionCount;
            }
            else
            {
                key = "Pamphlet/ArticleCount/More/" + Mathf.Max(1, (maxSectionCount - sectionCount));
            }
            var content = GameManager.Instance.Strings.Get(key);
            articleCountText.text = content;
        }

        // Add and Remove tokens
        // ---------------------
        private void HandleAddToken(Token token)
        {
            addTokenSfx.Play();

            if (OnTokenAdded != null)
            {
                OnTokenAdded(token);
            }
        }

        public void AddSection(Token token, Sprite sprite)
        {
            StartCoroutine(HandleAddToken_CR(token, sprite));
        }

        private IEnumerator HandleAddToken_CR(Token token, Sprite sprite)
        {
            sectionCount++;

            // The prefab is chosen by token.Tier, which must be a valid index into
            // tokenSectionPrefabs.
            var section = Instantiate(tokenSectionPrefabs[token.Tier]);
            section.GetComponent<CanvasGroup>().alpha = 0;
            section.OnRemove += HandleRemoveButtonClick;
            section.SetToken(token, sprite);
            section.transform.SetParent(scrollRect.content, false);
            // The scroll content is ordered sections, then dropzone, then footer, so a new section
            // always sits above the dropzone.
            section.transform.SetAsLastSibling();
            pampletDropzone.transform.SetAsLastSibling();
            footer.transform.SetAsLastSibling();
            // Toggling the section active and waiting a frame lets the layout size it to its
            // content. It is then hidden again until the dropzone step finishes;
            // AnimateSectionOn_CR reads that measured size.
            section.gameObject.SetActive(false);
            section.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            section.gameObject.SetActive(false);
            UpdateArticleCount();

            float startHeight = 0;
            // At the maximum, the dropzone fades out over half of sectionOffDuration and is
            // hidden, and the section starts at the dropzone's height, so the total height stays
            // the same at the swap.
            if (sectionCount >= maxSectionCount)
            {
                var alpha = dropzoneSection.GetComponent<CanvasGroup>();
                alpha.alpha = 1;
                yield return AnimateAlphaGroup_CR(alpha, 1, 0, sectionOffDuration * 0.5f);

                dropzoneSection.gameObject.SetActive(false);
                startHeight = dropzoneHeight;
            }

            section.gameObject.SetActive(true);

            yield return AnimateSectionOn_CR(section, startHeight);

            scrollRect.verticalNormalizedPosition = 0;

            // Listeners are told only after the section has fully animated in.
            if (OnSectionAdded != null)
            {
                OnSectionAdded(section);
            }
        }

        private IEnumerator HandleRemoveSection_CR(PampletSection section)
        {
            int oldSectionCount = sectionCount;
            sectionCount--;
            UpdateArticleCount();

            // If the pamphlet was full, the dropzone comes back. The section therefore collapses
            // to the dropzone's height instead of 0, and the dropzone then fades in over that
            // space.
            var height = (oldSectionCount >= maxSectionCount) ? dropzoneHeight : 0;
            yield return AnimateSectionOff_CR(section, height);
            section.gameObject.SetActive(false);

            if (oldSectionCount >= maxSectionCount)
            {
                dropzoneSection.gameObject.SetActive(true);
                var alpha = dropzoneSection.GetComponent<CanvasGroup>();
                alpha.alpha = 1;
                yield return AnimateAlphaGroup_CR(alpha, 0, 1, sectionOffDuration * 0.5f);
            }

            Destroy(section.gameObject);
            scrollRect.verticalNormalizedPosition = 0;
        }

        public IEnumerator AnimateSectionOn_CR(PampletSection section, float startHeight)
        {
            // Switching off the section's own LayoutGroup and ContentSizeFitter stops them
            // resizing it while its LayoutElement.minHeight is animated.
            var layout = section.GetComponent<LayoutGroup>();
            var fitter = section.GetComponent<ContentSizeFitter>();

            layout.enabled = false;
            fitter.enabled = false;

            var alpha = section.GetComponent<CanvasGroup>();
            alpha.alpha = 0;

            float height = (section.transform as RectTransform).sizeDelta.y;

            // Grows over half of sectionOnDuration, pauses 1.3 s, then fades in over the other
            // half; with the default 0.75 that is 0.375 s of growth and 0.375 s of fade.
            yield return AnimateSectionSize_CR(section, startHeight, height, sectionOnDuration * 0.5f);

            yield return new WaitForSeconds(1.3f);

            layout.enabled = true;
            fitter.enabled = true;

            yield return AnimateAlphaGroup_CR(alpha, 0, 1, sectionOnDuration * 0.5f);
        }

        public IEnumerator AnimateSectionOff_CR(PampletSection section, float endHeight)
        {
            var layout = section.GetComponent<LayoutGroup>();
            var fitter = section.GetComponent<ContentSizeFitter>();

            layout.enabled = false;
            fitter.enabled = false;

            var alpha = section.GetComponent<CanvasGroup>();
            alpha.alpha = 1;
            // Removal reverses the order: fade out first, then shrink from the current height to
            // endHeight.
            yield return AnimateAlphaGroup_CR(alpha, 1, 0, sectionOffDuration * 0.5f);

            float height = (section.transform as RectTransform).sizeDelta.y;
            yield return AnimateSectionSize_CR(section, height, endHeight, sectionOffDuration * 0.5f);

            layout.enabled = true;
            fitter.enabled = true;
        }

        /// <summary>
        /// Eases alpha through sectionAlphaCurve, with elapsed time over duration as the curve
        /// input, and sets end exactly once time reaches duration. A duration of 0 or less skips
        /// the loop and sets only end.
        /// </summary>
        private IEnumerator AnimateAlphaGroup_CR(CanvasGroup alpha, float start, float end, float duration)
        {
            var time = 0f;
            while (time < duration)
            {
                var t = time/duration;
                alpha.alpha = Mathf.Lerp(start, end, sectionAlphaCurve.Evaluate(t));
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            alpha.alpha = end;
        }

        private IEnumerator AnimateDropzoneSize_CR(float start, float end, float duration)
        {
            var contentFitter = dropzoneSection.GetComponentInParent<ContentSizeFitter>();

            float time = 0f;
            while (time < duration)
            {
                float t = time/duration;

                var v = (Vector3)dropzoneSection.sizeDelta;
                v.y = Mathf.Lerp(start, end, sectionSizeCurve.Evaluate(t));
                dropzoneSection.sizeDelta = v;
                contentFitter.SetLayoutVertical();
                
                scrollRect.verticalNormalizedPosition = 0;

                time += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator AnimateSectionSize_CR(PampletSection section, float start, float end, float duration)
        {
            var element = section.GetComponent<LayoutElement>();
            var contentFitter = section.GetComponentInParent<ContentSizeFitter>();

            float time = 0f;
            while (time < duration)
            {
                float t = time/duration;

                // minHeight follows sectionSizeCurve. Calling SetLayoutVertical on the parent
                // fitter and pinning the scroll to the bottom on each frame keep the growing or
                // shrinking section at the bottom of the view.
                element.minHeight = Mathf.Lerp(start, end, sectionSizeCurve.Evaluate(t));
                contentFitter.SetLayoutVertical();

                scrollRect.verticalNormalizedPosition = 0;

                time += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Only reports the click; the section stays until a listener calls RemoveSection.
        /// </summary>
        private void HandleRemoveButtonClick(PampletSection section)
        {
            if (OnSectionRemoved != null)
            {
                OnSectionRemoved(section);
            }
        }

        public void RemoveSection(PampletSection section)
        {
            removeTokenSfx.Play();

            StartCoroutine(HandleRemoveSection_CR(section));
        }
        // ------------------

        private void HandleGrabToken(Grabbable grababble)
        {
            var token = grababble.GetComponent<Token>();
            if (token == null)
            {
                return;
            }

            // Vertical scrolling is off while a Token is dragged, so the drag does not scroll the
            // pamphlet; other grabbables are ignored.
            scrollRect.vertical = false;
        }

        private void HandleReleaseToken(Grabbable grababble)
        {
            var token = grababble.GetComponent<Token>();
            if (token == null)
            {
                return;
            }

            scrollRect.vertical = true;
        }
	}
}
