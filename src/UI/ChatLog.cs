/*
 * Shows a log of past interviews. Opening rebuilds a list of pooled entries from the session's
 * interviews in reverse of the session's order, and each entry's toggle shows that interview's
 * transcript when turned on. ShowTranscript fills the header and rebuilds the transcript from two
 * text pools, one for player action lines and one for all other lines, resolving each recorded
 * node through GetNode. Closing waits for the animator's "Off" state to exit before deactivating,
 * or deactivates at once when that state event cannot be found.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Ratify.Data;
using System.Linq;
using System.Collections;
using System;
using FenbeTra;

namespace Ratify.UI
{
    public class ChatLog : UIRoot
    {
        [SerializeField]
        private Animator animator = default;

        [SerializeField]
        private ScrollRect scrollRect = default;

        [SerializeField]
        private LayoutGroup transcriptLayout = default;

        [SerializeField]
        private TextMeshProUGUI headerName = default;

        [SerializeField]
        private TextMeshProUGUI headerLocation = default;

        [SerializeField]
        private TextMeshProUGUI headerOccupation = default;

        [SerializeField]
        private Pool characterPool = default;
        
        [SerializeField]
        private Pool npcTextPool = default;

        [SerializeField]
        private Pool playerTextPool = default;

        [SerializeField]
        private Button closeButton = default;

        protected override void HandleInitialize()
        {
            closeButton.onClick.AddListener(base.Close);
        }

        protected override void HandleOpen()
        {
            // All entries are recycled first, so repeated opens do not stack duplicates.
            characterPool.RecycleAll(true);
            var interviews = GameManager.Instance.Session.Interviews.AsEnumerable().Reverse();

            // With no interviews the list stays empty and no transcript is shown, but the object
            // is still activated.
            if (interviews.Count() > 0)
            {
                foreach (var interview in interviews)
                {
                    var entry = characterPool.Create<ChatLogEntry>();
                    // Keeps the entries in the same order as the reversed interview sequence.
                    entry.transform.SetAsLastSibling();
                    entry.SetContent(interview.Context.Value.Character, interview.Location.Value);

                    var toggle = entry.GetComponent<Toggle>();
                    toggle.onValueChanged.RemoveAllListeners();
                    // Each lambda captures its own foreach variable, so every toggle shows its own
                    // interview.
                    toggle.onValueChanged.AddListener(b => { if (b) ShowTranscript(interview); });
                    // This is set after the listener is attached, so the listener runs at most
                    // with false, which the if (b) guard ignores.
                    toggle.isOn = false;
                }

                gameObject.SetActive(true);
                // Turns on the first toggle under the pool, and the direct ShowTranscript call
                // then shows the first interview of the reversed list.
                characterPool.GetComponentInChildren<Toggle>().isOn = true;
                ShowTranscript(interviews.First());
            }
            else
            {
                gameObject.SetActive(true);
            }
            
            // A value of 1 is the top of a ScrollRect's vertical range, so the list opens scrolled
            // to the top.
            scrollRect.verticalNormalizedPosition = 1f;

            animator.SetTrigger("on");
        }

        protected override void HandleClose()
        {
            var stateEvent = StateEvent.Find(animator, "Off");
            // Without an "Off" state there is no exit event to wait for, so the object is hidden
            // immediately.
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

        private void ShowTranscript(InterviewMemento memento)
        {
            headerName.text = memento.Context.Value.Character.DisplayName;
            headerOccupation.text = memento.Context.Value.Character.Occupation;
            headerLocation.text = memento.Location.Value.GetLocationName(memento.Context.Value.Character.LocationType, true);

            // Transcript
            npcTextPool.RecycleAll(true);
            // Both pools are cleared before rebuilding, so only this interview's lines remain.
            playerTextPool.RecycleAll(true);
            foreach(var action in memento.Nodes)
            {
                var node = GetNode(memento.Context.Value.Interview, action);

                // ActionNode entries become player lines, and every other node type uses the NPC
                // pool.
                var text = node is ActionNode
                    ? playerTextPool.Create().GetComponentInChildren<TextMeshProUGUI>()
                    : npcTextPool.Create().GetComponentInChildren<TextMeshProUGUI>();

                text.text = node.Content;
                var glossaryLinker = text.GetComponent<GlossaryLinker>();
                if (glossaryLinker != null)
                    glossaryLinker.RefreshLinks();
                // Moving each text to the end keeps the lines in memento order even though two
                // pools supply them.
                text.transform.SetAsLastSibling();
            }

            StartCoroutine(ResetLayout_CR());
        }

        /// <summary>
        /// Looks up the node in the context interview when the ids match, and otherwise in the
        /// settings' dynamic node sets by id. Logs an error and returns null when either the
        /// interview or the node is missing.
        /// </summary>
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
            // newly added lines.
            transcriptLayout.enabled = false;
            yield return new WaitForEndOfFrame();
            transcriptLayout.enabled = true;
        }
    }
}
