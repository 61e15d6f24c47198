/*
 * Fills a results certificate screen from a finished Session and runs its popup through animator
 * triggers. Initialization hides the print button and wires the popup close button to the "off"
 * trigger and the back button to Close; opening activates the object and fires "on". SetContent
 * then writes the date, playtime, chosen stance, federalist and antifederalist state counts, the
 * threshold-based outcome, stars, score, token total and one row per configured category. Print_CR
 * hides both buttons while the screenshot camera captures, then restores them and closes.
 */
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Ratify.Data;
using braneVan;

namespace Ratify.UI
{
	public class Certificate : FenbeTra.UIRoot
    {
        /// <summary>
        /// One category row: the category passed to Session.GetTokenCategoryStats and the three
        /// labels SetContent fills from the result.
        /// </summary>
        [Serializable]
        public class CategoryStats
        {
            public TokenCategory Category;
            public TextMeshProUGUI Acquired, Correct, Incorrect;
        }

        [SerializeField]
		private ScreenshotCamera screenshotCam;
        [SerializeField]
        private Button printButton;
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private Button popupClose;
        [SerializeField]
        private Animator popupAnimator;

        [SerializeField]
        private TextMeshProUGUI dateField;
        [SerializeField]
        private TextMeshProUGUI playtimeField;
        [SerializeField]
        private TextMeshProUGUI stanceField;
        [SerializeField]
        private TextMeshProUGUI resultField;
        [SerializeField]
        private TextMeshProUGUI federalistCountField;
        [SerializeField]
        private TextMeshProUGUI antifederalistCountField;
        [SerializeField]
        private TextMeshProUGUI tokenCountField;
        [SerializeField]
        private TextMeshProUGUI persuasivenessField;
        [SerializeField]
        private TextMeshProUGUI scoreField;

        /// <summary>
        /// Empty by default, so SetContent's category loop writes nothing until rows are assigned.
        /// </summary>
        [SerializeField]
        private CategoryStats[] categories = new CategoryStats[0];

        protected override void HandleInitialize()
        {
            printButton.gameObject.SetActive(false);

            popupClose.onClick.AddListener(() =>
            {
                popupAnimator.SetTrigger("off");
            });

            backButton.onClick.AddListener(() =>
            {
                Close();
            });
        }

        protected override void HandleOpen()
        {
            gameObject.SetActive(true);
            popupAnimator.SetTrigger("on");
        }

		public void SetContent (Session session)
		{
            // The date is the moment SetContent runs, not a value stored in the session.
            dateField.text = DateTime.Now.ToString("MM/dd/yyyy");
            // Playtime is read as seconds and split into whole minutes and zero-padded seconds:
            // 125.7 gives Floor(2.095) = 2 and Floor(5.7) = 5, shown as "2:05".
            playtimeField.text = string.Format ("{0:0}:{1:00}", Mathf.Floor(session.Playtime / 60f), Mathf.Floor(session.Playtime % 60f));
            stanceField.text = session.Customization.Stance.Value.DisplayName;
            // Each state is counted by the id of its final stance; a state with neither id adds to
            // neither count.
            int numAntiFederalists = session.States.Where(x => x.FinalStance.Value.Id == Constants.Stances.ANTIFEDERALIST).Count();
            int numFederalists = session.States.Where(x => x.FinalStance.Value.Id == Constants.Stances.FEDERALIST).Count();
            federalistCountField.text = numFederalists.ToString();
            antifederalistCountField.text = numAntiFederalists.ToString();

            int threshold = GameManager.Instance.Settings.RatificationThreshold;
            // The threshold is inclusive: with a threshold of 9, exactly 9 federalist states picks
            // the federalist result, and 8 falls back to the antifederalist one.
            Stance resultStance = numFederalists >= threshold 
                ? GameManager.Instance.Database.Get<Stance>(Constants.Stances.FEDERALIST) 
                : GameManager.Instance.Database.Get<Stance>(Constants.Stances.ANTIFEDERALIST);
            resultField.text = resultStance.ResultDescription;
            persuasivenessField.text = session.StarsEarned + "/" + session.StarsMax;
            scoreField.text = session.Score.ToString("N0");
            tokenCountField.text = session.GetTotalTokensAquired().ToString();

            foreach (CategoryStats categoryStat in categories)
            {
                TokenCategoryStats tokenCategoryStat = session.GetTokenCategoryStats(categoryStat.Category);
                // Acquired is the total of the per-round counts.
                categoryStat.Acquired.text = tokenCategoryStat.Rounds.Sum(x => x).ToString();
                categoryStat.Correct.text = tokenCategoryStat.PublishedCorrectly.ToString();
                categoryStat.Incorrect.text = tokenCategoryStat.PublishedIncorrectly.ToString();
            }
        }

        private IEnumerator Print_CR()
        {
            printButton.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);
            yield return screenshotCam.PrintScreen_CR();
            printButton.gameObject.SetActive(true);
            backButton.gameObject.SetActive(true);
            Close();
        }
    }
}
