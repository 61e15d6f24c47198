/*
 * Offers a retry for a lost connection, or a way to continue without voice-over. A retry sends one
 * request to the stored URL and counts any response without an error as reconnected. Results go
 * out through serialized UnityEvents wired in the Inspector.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace braneVan
{
    public class DisconnectedVoiceOverUI : MonoBehaviour
    {
        [SerializeField]
        UnityEvent onReconnected = new UnityEvent();

        /// <summary>
        /// This event has no public accessor, so only listeners wired in the Inspector hear about
        /// failures; the prompt stays active after one.
        /// </summary>
        [SerializeField]
        UnityEvent onReconnectFailed = new UnityEvent();

        [SerializeField]
        UnityEvent onCancel = new UnityEvent();

        public UnityEvent OnReconnected
        {
            get
            {
                return onReconnected;
            }
        }

        public UnityEvent OnCancel
        {
            get
            {
                return onCancel;
            }
        }

        string url = "https://www.google.com/";

        /// <summary>
        /// Replaces the address used by later retries; a request already running keeps the address
        /// it started with.
        /// </summary>
        public void SetRetryURL( string url )
        {
            this.url = url;
        }

        public void RetryConnection()
        {
            StartCoroutine( RetryConnection_CR() );
        }

        IEnumerator RetryConnection_CR()
        {
            WWW request = new WWW( url );

            yield return request;

            if ( string.IsNullOrEmpty( request.error ) )
            {
                gameObject.SetActive( false );
                onReconnected.Invoke();
            }
            else
            {
                onReconnectFailed.Invoke();
            }

            request.Dispose();
        }

        public void ContinueWithoutVO()
        {
            gameObject.SetActive( false );
            onCancel.Invoke();
        }
    }
}
