/*
 * Holds at most one token on a dropzone: a token dropped into an empty slot is parented to it at
 * its origin, and the slot then listens to that token's grab and release. Grabbing detaches it and
 * stops any return motion; releasing reparents it and eases it back to the origin. Listeners are
 * told of each token added or removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ratify {
    [RequireComponent(typeof(Dropzone))]
    public class TokenSlot : MonoBehaviour {
        private Token containedToken;
        private Coroutine returnCR;

        /// <summary>
        /// Duration in seconds of the return motion; returnCurve maps its elapsed fraction, 0 to 1,
        /// to how far along the path the token is.
        /// </summary>
        [SerializeField] private float returnSpeed = 0.3f;
        [SerializeField] private AnimationCurve returnCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField] private bool canAdd = true;

        public bool Interactable {
            get { return GetComponent<Dropzone>().enabled; }
            set { GetComponent<Dropzone>().enabled = value; }
        }

        public Token Token { get { return containedToken; } }

        public event Action<Token> OnTokenAdded;
        public event Action<Token> OnTokenRemoved;

        private void Awake() {
            GetComponent<Dropzone>().OnDrop += HandleDropInZone;
        }

        public void SetToken(Token token) {
            if (containedToken != null) {
                // Replacing a held token detaches it and raises OnTokenRemoved for it before
                // OnTokenAdded fires for the new one.
                ClearToken();
            }

            containedToken = token;
            containedToken.transform.SetParent(transform);
            containedToken.transform.localPosition = Vector3.zero;
            containedToken.GetComponent<Grabbable>().OnGrab += HandleContainedTokenGrab;
            containedToken.GetComponent<Grabbable>().OnRelease += HandleContainedTokenRelease;
            if (OnTokenAdded != null) {OnTokenAdded(containedToken);}
        }

        /// <summary>
        /// Requires a held token. The field is cleared before OnTokenRemoved fires, so handlers
        /// already see the slot as empty.
        /// </summary>
        public void ClearToken() {
            if (returnCR != null) {
                StopCoroutine(returnCR);
                returnCR = null;
            }
            containedToken.transform.SetParent(null);
            containedToken.GetComponent<Grabbable>().OnGrab -= HandleContainedTokenGrab;
            containedToken.GetComponent<Grabbable>().OnRelease -= HandleContainedTokenRelease;
            var tempToken = containedToken;
            containedToken = null;
            if (OnTokenRemoved != null) { OnTokenRemoved(tempToken); }
        }

        private void HandleDropInZone(Grabbable grabbable) {
            if (!canAdd) {
                return;
            }

            var token = grabbable.GetComponent<Token>();
            if (token == null) {
                return;
            }

            // A held token dropped back onto its own slot is ignored here; its release handler
            // brings it back.
            if (token == containedToken) {
                return;
            }

            // We already have a token.
            if (containedToken != null) {
                return;
            }

            SetToken(token);
        }


        private void HandleContainedTokenGrab(Grabbable grabbable) {
            grabbable.transform.SetParent(null);
            if (returnCR != null) {
                StopCoroutine(returnCR);
                returnCR = null;
            }
        }

        private void HandleContainedTokenRelease(Grabbable grabbable) {
            grabbable.transform.SetParent(this.transform);
            if (returnCR != null) {
                StopCoroutine(returnCR);
                returnCR = null;
            }
            var token = grabbable.GetComponent<Token>();
            returnCR = StartCoroutine(ReturnToken_CR(token));
        }

        private IEnumerator ReturnToken_CR(Token token) {
            var start = token.transform.localPosition;
            var end = Vector3.zero;
            float time = 0;
            while (time < returnSpeed) {
                // With the default linear curve and returnSpeed 0.3, a frame at 0.15 seconds puts
                // the token halfway; start is read after the release reparented it, so both ends
                // are in slot space.
                var t = returnCurve.Evaluate(time / returnSpeed);
                token.transform.localPosition = Vector3.Lerp(start, end, t);
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            token.transform.localPosition = end;
        }
    }
}
