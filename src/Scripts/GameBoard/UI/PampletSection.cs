/*
 * Shows one token's copy text, title and tier sprite inside the pamphlet, and reports presses on
 * its remove button through OnRemove. The event passes the section itself, so a listener can tell
 * sections apart. Awake wires the button and starts the section fully transparent with its ink
 * effect off, and each enable turns the ink effect on after half a second.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Ratify.Data;

namespace Ratify.UI
{
    public class PampletSection : MonoBehaviour
    {
        public event System.Action<PampletSection> OnRemove;

        public Token Token { get { return token; } }
        public bool IsRemoving { get; set; }

        [SerializeField] private Token token;
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI content;
        [SerializeField] private Image tierImage;
        [SerializeField] private EventTrigger removeButton;
        [SerializeField] private GameObject inkEffect;

        private void Awake()
        {
            // The listener is added in code on PointerDown, so the remove fires on press rather
            // than on release.
            EventTrigger.Entry entry = new EventTrigger.Entry()
            {
                eventID = EventTriggerType.PointerDown
            };
            entry.callback.AddListener(HandleRemoveClick);
            removeButton.triggers.Add(entry);

            GetComponent<CanvasGroup>().alpha = 0;
            inkEffect.gameObject.SetActive(false);
        }

        void OnEnable()
        {
            StartCoroutine(DelayInk_CR());
        }

        IEnumerator DelayInk_CR()
        {
            yield return new WaitForSeconds(0.5f);
            inkEffect.gameObject.SetActive(true);
        }

        public Vector3 GetTokenSpawn()
        {
            return removeButton.transform.position;
        }

        public void SetToken(Token token, Sprite sprite)
        {
            this.token = token;
            // A null token clears both texts and the tier sprite, leaving the section blank.
            if (token == null)
            {
                content.text = string.Empty;
                title.text = string.Empty;
                // The tier image is optional; the sprite argument is ignored when it is not
                // assigned.
                if (tierImage != null)
                {
                    tierImage.sprite = null;
                }
                return;
            }

            // Both strings come from the token's data for the token's current tier.
            content.text = token.Data.GetCopy(token.Tier);
            title.text = token.Data.GetCopyTitle(token.Tier);

            if (tierImage != null)
            {
                tierImage.sprite = sprite;
            }
        }

        void HandleRemoveClick(BaseEventData data)
        {
            if (OnRemove != null)
            {
                OnRemove(this);
            }
        }
    }
}
