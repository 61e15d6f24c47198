/*
 * Shows a disconnection prompt that offers retrying the connection, logging out, or continuing
 * from a locally cached save. Retry runs a coroutine that first reconnects through WebManager and
 * only then reloads the game through SaveManager. One Ref<bool> carries both outcomes, and either
 * failure switches to the failed panel. Each choice that leaves the prompt hides it before raising
 * its event, and OnEnable resets the panels and buttons so every showing starts from the first
 * view.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace braneVan
{
    public class DisconnectedLoadUI : MonoBehaviour
    {
        [SerializeField]
        Text timestampText;

        [SerializeField]
        GameObject content;

        [SerializeField]
        GameObject failedContent;

        [SerializeField]
        GameObject reconnecting;

        [SerializeField]
        Button retryButton;

        [SerializeField]
        Button logoutButton;

        [SerializeField]
        Button localSaveButton;

        public event Action OnReconnected;
        public event Action OnContinueLocal;
        public event Action OnLogout;

        WebManager web;
        SaveManager save;

        /// <summary>
        /// Listeners are added here rather than in OnEnable, so showing the prompt again does not
        /// register duplicate click handlers.
        /// </summary>
        void Awake()
        {
            retryButton.onClick.AddListener( HandleRetry );
            logoutButton.onClick.AddListener( HandleLogout );
            localSaveButton.onClick.AddListener( HandleContinueLocal );
        }

        void OnEnable()
        {
            if ( web == null )
            {
                web = FindObjectOfType<WebManager>();
            }
            if ( save == null )
            {
                save = FindObjectOfType<SaveManager>();
            }

            content.SetActive( true );
            failedContent.SetActive( false );
            reconnecting.SetActive( false );
            retryButton.interactable = true;
            logoutButton.interactable = true;
            localSaveButton.interactable = true;

            // Without a cached save the local option is hidden. Otherwise its Timestamp is read as
            // Windows file time, so a value of 0 shows 1 January 1601 UTC, formatted by the
            // current culture.
            if ( save.CachedSave == null )
            {
                localSaveButton.gameObject.SetActive( false );
            }
            else
            {
                localSaveButton.gameObject.SetActive( true );
                DateTime dt = DateTime.FromFileTimeUtc( save.CachedSave.Timestamp );
                timestampText.text = dt.ToString();
            }

            gameObject.SetActive( true );
        }

        void HandleRetry()
        {
            // All three buttons stay disabled while the coroutine runs, so a second retry or a
            // logout cannot overlap it; ReconnectFailure turns them back on.
            retryButton.interactable = false;
            logoutButton.interactable = false;
            localSaveButton.interactable = false;

            content.SetActive( false );
            failedContent.SetActive( false );
            reconnecting.SetActive( true );

            StartCoroutine( HandleRetry_CR() );
        }

        IEnumerator HandleRetry_CR()
        {
            Ref<bool> success = new Ref<bool>();

            yield return web.AttemptReconnect( success );
            if ( !success )
            {
                ReconnectFailure();
                yield break;
            }

            // The same Ref<bool> is reused, so from here on its value reflects the load rather
            // than the reconnect.
            yield return save.LoadGame( success );

            if ( success )
            {
                // Deactivating stops this component's coroutines, but the event below still fires
                // because no yield comes between them.
                gameObject.SetActive( false );
                OnReconnected?.Invoke();
            }
            else
            {
                ReconnectFailure();
            }
        }

        void ReconnectFailure()
        {
            retryButton.interactable = true;
            logoutButton.interactable = true;
            localSaveButton.interactable = true;
            content.SetActive( false );
            failedContent.SetActive( true );
            reconnecting.SetActive( false );
        }

        void HandleContinueLocal()
        {
            gameObject.SetActive( false );
            OnContinueLocal?.Invoke();
        }

        void HandleLogout()
        {
            web.LogOut();
            gameObject.SetActive( false );
            OnLogout?.Invoke();
        }
    }
}
