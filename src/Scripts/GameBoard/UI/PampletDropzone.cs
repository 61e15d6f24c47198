/*
 * Turns a Dropzone into the pamphlet's token slot. Awake subscribes to the dropzone's enter, exit
 * and drop events. A hovering grabbable switches the hover animation and plays the enter or exit
 * sound. A dropped grabbable that carries a Token is taken out of the dropzone, fires every ink
 * particle system and is passed on through OnAddToken.
 */
using UnityEngine;
using Ratify.Data;

namespace Ratify.UI
{
    public class PampletDropzone : MonoBehaviour
    {
        public event System.Action<Token> OnAddToken;

        [SerializeField] private Dropzone dropzone;
        [SerializeField] private Animator hoverAnimator;
        [SerializeField] private AudioSource tokenEnterSfx;
        [SerializeField] private AudioSource tokenExitSfx;
        [SerializeField] private ParticleSystem[] inkFx;

        private void Awake()
        {
            dropzone.OnEnter += HandleTokenEnter;
            dropzone.OnExit += HandleTokenExit;
            dropzone.OnDrop += HandleDropToken;
        }

        void HandleTokenEnter(Grabbable grabbable)
        {
            // The opposite trigger is reset first, so a trigger left pending by a quick exit
            // cannot fire after this one.
            hoverAnimator.ResetTrigger("TokenDrop");
            hoverAnimator.SetTrigger("TokenPickUp");
            tokenEnterSfx.Play();
        }

        void HandleTokenExit(Grabbable grabbable)
        {
            hoverAnimator.ResetTrigger("TokenPickUp");
            hoverAnimator.SetTrigger("TokenDrop");
            tokenExitSfx.Play();
        }

        void HandleDropToken(Grabbable grabbable)
        {
            // A dropped grabbable without a Token component is ignored.
            Token token = grabbable.GetComponent<Token>();
            if (token != null)
            {
                hoverAnimator.SetTrigger("TokenDrop");
                dropzone.Remove(grabbable);

                foreach(ParticleSystem ps in inkFx)
                {
                    ps.Play();
                }

                if (OnAddToken != null)
                {
                    OnAddToken(token);
                }
            }
        }
    }

}
