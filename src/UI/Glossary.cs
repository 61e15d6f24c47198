/*
 * Shows a glossary entry: SetTerm loads a term and its definition from the string table by id, and
 * the overlay's close button closes the view.
 */
using FenbeTra;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI
{
    public class Glossary : UIRoot
    {
        [SerializeField]
        private TextMeshProUGUI term = default;

        [SerializeField]
        private TextMeshProUGUI definition = default;

        [SerializeField]
        private Button overlayCloseButton = default;

        protected override void HandleInitialize()
        {
            overlayCloseButton.onClick.AddListener(HandleCloseClick);
        }

        public void SetTerm(int termId)
        {
            // Keys are built from the id; for example, 7 reads "Glossary/7/Term" and
            // "Glossary/7/Definition".
            term.text = GameManager.Instance.Strings.Get($"Glossary/{termId}/Term");
            definition.text = GameManager.Instance.Strings.Get($"Glossary/{termId}/Definition");
        }

        private void HandleCloseClick()
        {
            base.Close();
        }
    }
}
