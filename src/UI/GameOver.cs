/*
 * Fills and shows the end-of-game summary. SetResults writes the player's name, stance, score,
 * stars and token count, counts states by final stance, and picks the overall outcome by comparing
 * the federalist count with the settings' ratification threshold. The title-screen button closes
 * the screen, and the certificate button raises OnOpenCertificate for a listener to handle.
 */
using System;
using System.Linq;
using Ratify.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI
{
    public class GameOver : FenbeTra.UIRoot
    {
        public event Action OnOpenCertificate;

        [SerializeField]
        private Button titlescreenButton = default;

        [SerializeField]
        private Button certificateButton = default;

        [SerializeField]
        private TextMeshProUGUI playerName = default;

        [SerializeField]
        private TextMeshProUGUI finalResult = default;

        [SerializeField]
        private TextMeshProUGUI perspective = default;

        [SerializeField]
        private TextMeshProUGUI score = default;

        [SerializeField]
        private TextMeshProUGUI tokenCount = default;

        [SerializeField]
        private TextMeshProUGUI starsEarned = default;

        [SerializeField]
        private TextMeshProUGUI starsMax = default;

        [SerializeField]
        private TextMeshProUGUI federalistCount = default;

        [SerializeField]
        private TextMeshProUGUI antifederalistCount = default;

        [SerializeField]
        private TextMeshProUGUI bannerHeader = default;

        [SerializeField]
        private TextMeshProUGUI bannerContent = default;

        [SerializeField]
        private Image bannerIcon = default;

        [SerializeField]
        private Image playerPiece = default;
        
        [SerializeField]
        private Animator animator = default;

        protected override void HandleInitialize()
        {
            titlescreenButton.onClick.AddListener(() => Close());
            certificateButton.onClick.AddListener(() => OnOpenCertificate?.Invoke());
        }

        protected override void HandleOpen()
        {
            gameObject.SetActive(true);
            animator.SetTrigger("on");
        }

        /// <summary>
        /// Closing plays no animation and leaves the object active.
        /// </summary>
        protected override void HandleClose()
        {
        }

        public void SetResults(Session session, Sprite playerPawnSprite)
        {
            var playerStance = session.Customization.Stance.Value;
            // The customization's name index picks an entry from the chosen stance's name list.
            playerName.text = playerStance.PlayerNames[session.Customization.PlayerNameIndex];
            perspective.text = playerStance.DisplayName;
            // "N0" formats with group separators and no decimals; for example, 12345 becomes
            // "12,345" under an English culture.
            score.text = session.Score.ToString("N0");
            playerPiece.sprite = playerPawnSprite;
            starsEarned.text = session.StarsEarned.ToString();
            starsMax.text = session.StarsMax.ToString();
            tokenCount.text = session.GetTotalTokensAquired().ToString();

            // Counts states whose final stance has the given id, so states with any other id fall
            // into neither count.
            var antifedCount = session.States.Where(x => x.FinalStance.Value.Id == Constants.Stances.ANTIFEDERALIST).Count();
            var fedCount = session.States.Where(x => x.FinalStance.Value.Id == Constants.Stances.FEDERALIST).Count();
            federalistCount.text = fedCount.ToString();
            antifederalistCount.text = antifedCount.ToString();

            var threshold = GameManager.Instance.Settings.RatificationThreshold;
            // A count equal to the threshold selects the federalist stance. With a threshold of 9,
            // nine federalist states give the federalist outcome and eight give the
            // anti-federalist one.
            Stance finalOutcome = fedCount >= threshold
                ? GameManager.Instance.Database.Get<Stance>(Constants.Stances.FEDERALIST)
                : GameManager.Instance.Database.Get<Stance>(Constants.Stances.ANTIFEDERALIST);

            // All banner and result text comes from the chosen outcome stance, not from the
            // player's own stance.
            finalResult.text = finalOutcome.ResultDescription;

            bannerIcon.sprite = finalOutcome.Icon;
            bannerHeader.text = finalOutcome.ResultSlug;
            bannerContent.text = finalOutcome.ResultMessage;
        }
    }
}
