/*
 * Plays a random pickup or release clip through one audio source whenever the Grabbable on the
 * same object is grabbed or released; the two public methods can also be called directly.
 */
using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Adds grabbable sounds
    /// </summary>
    [RequireComponent(typeof(Grabbable))]
    public class GrabbableSounds : MonoBehaviour
    {
        [SerializeField]
        private AudioSource source = null;
        [SerializeField]
        private AudioClip[] pickupClips = null;
        [SerializeField]
        private AudioClip[] releaseClips = null;

        private void Awake()
        {
            var grabbable = GetComponent<Grabbable>();
            // The handlers ignore the grabbable argument and are never unsubscribed here.
            grabbable.OnGrab += g => PlayPickup();
            grabbable.OnRelease += g => PlayRelease();
        }

        /// <summary>
        /// Play the pickup sound
        /// </summary>
        public void PlayPickup()
        {
            if(pickupClips != null && pickupClips.Length > 0)
            {
                // With int arguments Random.Range excludes the maximum, so any index from 0 to
                // Length - 1 can be picked.
                source.clip = pickupClips[Random.Range(0, pickupClips.Length)];
                // Both sounds share this source, so a new clip cuts off one still playing.
                source.Play();
            }
        }

        /// <summary>
        /// Play the release sound
        /// </summary>
        public void PlayRelease()
        {
            if (releaseClips != null && releaseClips.Length > 0)
            {
                source.clip = releaseClips[Random.Range(0, releaseClips.Length)];
                source.Play();
            }
        }
    }
}
