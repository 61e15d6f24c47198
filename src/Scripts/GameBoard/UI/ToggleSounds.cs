/*
 * Plays a Toggle's UI sounds on one AudioSource. A click plays the on, off or disabled clip,
 * chosen by the toggle's isOn and interactable values when the click is handled. Hovering an
 * interactable toggle plays the hover clip, and any clip left unset is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Ratify.UI
{
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(Toggle))]
    public class ToggleSounds : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
    {
        [SerializeField] private AudioClip clickOnSfx;
        [SerializeField] private AudioClip clickOffSfx;
        [SerializeField] private AudioClip disabledClickSfx;
        [SerializeField] private AudioClip hoverSfx;

        public void OnPointerClick(PointerEventData eventData)
        {
            // RequireComponent guarantees that the Toggle and the AudioSource are present.
            Toggle toggle = GetComponent<Toggle>();
            if (toggle.interactable)
            {
                if (toggle.isOn)
                {
                    if (clickOnSfx != null)
                    {
                        Play(clickOnSfx);
                    }
                }
                else if (clickOffSfx != null)
                {
                    Play(clickOffSfx);
                }
            }
            else if (disabledClickSfx != null)
            {
                Play(disabledClickSfx);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Toggle toggle = GetComponent<Toggle>();
            if (hoverSfx != null && toggle.interactable)
            {
                Play(hoverSfx);
            }
        }

        void Play(AudioClip clip)
        {
            AudioSource source = GetComponent<AudioSource>();
            // Stopping first lets a new clip cut off one still playing, since all clips share the
            // one source.
            source.Stop();
            source.clip = clip;
            source.Play();
        }
    }
}
