/*
 * Shows the help reference. Opening rebuilds a list of pooled entries, one per help entry in the
 * database, each with a title, a thumbnail and a toggle that shows the entry when turned on, and
 * then selects the first one. Closing waits for the animator's "Off" state to exit before
 * deactivating, or deactivates at once if that state cannot be found. Showing an entry refreshes
 * its glossary links and lays out the content again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Ratify.Data;
using System.Linq;
using System.Collections;
using FenbeTra;
using System;

namespace Ratify.UI
{
    public class HelpReference : UIRoot
    {
        [SerializeField]
        private Animator animator = default;

        [SerializeField]
        private ScrollRect scrollRect = default;

        [SerializeField]
        private LayoutGroup transcriptLayout = default;

        [SerializeField]
        private TextMeshProUGUI title = default;

        [SerializeField]
        private TextMeshProUGUI subtitle = default;

        [SerializeField]
        private TextMeshProUGUI content = default;

        [SerializeField]
        private Pool entryPool = default;

        [SerializeField]
        private Button closeButton = default;

        protected override void HandleInitialize()
        {
            closeButton.onClick.AddListener(base.Close);
        }

        protected override void HandleOpen()
        {
            var database = GameManager.Instance.Database.Get<HelpReferenceEntry>();

            // Recycled first, so each open rebuilds the list from scratch instead of adding to it.
            entryPool.RecycleAll(true);
            foreach (var entry in database)
            {
                var entryObject = entryPool.Create();
                // Keeps the list in the same order as the database.
                entryObject.transform.SetAsLastSibling();

                var text = entryObject.GetComponentInChildren<TextMeshProUGUI>(true);
                text.text = entry.Title;

                // Each entry object needs a child named "Thumbnail" that carries an Image.
                var thumbnail = entryObject.transform.Find("Thumbnail").GetComponent<Image>();
                thumbnail.sprite = entry.Icon;

                var toggle = entryObject.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
                toggle.onValueChanged.AddListener(b => { if (b) ShowEntry(entry); });
                // Set after the listener is attached, so a change to false is ignored by the if
                // (b) guard.
                toggle.isOn = false;
            }

            gameObject.SetActive(true);
            // Selects the first toggle under the pool, and the direct ShowEntry call then shows
            // the first database entry.
            entryPool.GetComponentInChildren<Toggle>().isOn = true;
            ShowEntry(database.First());
            
            // Starts the list scrolled to the top.
            scrollRect.verticalNormalizedPosition = 1f;

            animator.SetTrigger("on");
        }

        protected override void HandleClose()
        {
            var stateEvent = StateEvent.Find(animator, "Off");
            // Without an "Off" state there is no exit to wait for, so the object is hidden at
            // once.
            if (stateEvent == null)
            {
                gameObject.SetActive(false);
                return;
            }

            Action<StateEvent.EventType> handler = null;
            handler = (t) => {
                if (t == StateEvent.EventType.Exit)
                {
                    stateEvent.OnEvent -= handler;
                    gameObject.SetActive(false);
                }
            };
            stateEvent.OnEvent += handler;
            
            animator.SetTrigger("off");
        }

        private void ShowEntry(HelpReferenceEntry entry)
        {
            title.text = entry.Title;
            subtitle.text = entry.Subtitle;
            content.text = entry.Content;

            var glossaryLinker = content.GetComponent<GlossaryLinker>();
            // Called without a null check, so the content text must carry a GlossaryLinker.
            glossaryLinker.RefreshLinks();

            StartCoroutine(ResetLayout_CR());
        }

        private InterviewNode GetNode(Data.Interview interview, InterviewMemento.NodeLookup lookup)
        {
            if (interview.Id != lookup.InterviewId)
                interview = GameManager.Instance.Settings.DynamicNodes.Where(x => x.Id == lookup.InterviewId).FirstOrDefault();

            if (interview == null)
            {
                Debug.LogErrorFormat("Unable to find interview '{0}'", lookup.InterviewId);
                return null;
            }

            var node = interview.nodes.Where(x => x.Id == lookup.NodeId).FirstOrDefault();
            if (node == null)
            {
                Debug.LogErrorFormat("Unable to find action '{0}' in interview '{1}'", lookup.NodeId, lookup.InterviewId);
                return null;
            }

            return node;
        }

        private IEnumerator ResetLayout_CR()
        {
            // Disabling the layout group for one frame and then enabling it makes it lay out the
            // replaced content again.
            transcriptLayout.enabled = false;
            yield return new WaitForEndOfFrame();
            transcriptLayout.enabled = true;
        }
    }
}
