/*
 * Credits screen whose only behaviour is closing itself when the back button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FenbeTra;

namespace Ratify.UI
{
    public class Credits : UIRoot
    {
        [SerializeField]
        private Button backButton = default;

        protected override void HandleInitialize()
        {
            backButton.onClick.AddListener(HandleBackClick);
        }

        private void HandleBackClick()
        {
            Close();
        }
    }
}
