/*
 * Shows a disconnection prompt whose retry reconnects through WebManager and, on success, calls
 * SaveManager.CompleteGame before raising OnReconnected. Listeners are registered once in Awake,
 * and the managers are found on the first enable. Each enable restores the first panel with both
 * buttons usable.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace braneVan
{
    public class DisconnectedUploadUI : MonoBehaviour
    {
        [SerializeField]
        GameObject content;

        [SerializeField]
        GameObject failedContent;

        [SerializeField]
        GameObject reconnecting;

        [SerializeField]
        Button logoutButton;

        [SerializeField]
        Button retryButton;

        public event Action OnReconnected;
        public event Action OnLogout;

        WebManager web;
        SaveManager save;

        void Awake()
        {
            retryButton.onClick.AddListener( HandleRetry );
            logoutButton.onClick.AddListener( HandleLogout );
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

            retryButton.interactable = true;
            logoutButton.interactable = true;

            content.SetActive( true );
            failedContent.SetActive( false );
            reconnecting.SetActive( false );
        }

        public void HandleRetry()
        {
            // Disabling both buttons keeps a retry or a logout from starting while an attempt is
            // in flight.
            retryButton.interactable = false;
            logoutButton.interactable = false;

            content.SetActive( false );
            failedContent.SetActive( false );
            reconnecting.SetActive( true );

            StartCoroutine( HandleRetry_CR() );
        }

        IEnumerator HandleRetry_CR()
        {
            Ref<bool> success = new Ref<bool>();
            yield return web.AttemptReconnect( success );

            if ( success )
            {
                // CompleteGame runs after the reconnect succeeds and before OnReconnected, so the
                // event's listeners run after it. It is not called when the reconnect fails.
                gameObject.SetActive( false );
                save.CompleteGame();
                OnReconnected?.Invoke();
            }
            else
            {
                content.SetActive( false );
                failedContent.SetActive( true );
                reconnecting.SetActive( false );
            }

            // Reached on both branches, so a failed attempt leaves the failed panel showing with
            // retry and logout enabled again.
            retryButton.interactable = true;
            logoutButton.interactable = true;
        }

        public void HandleLogout()
        {
            web.LogOut();
            gameObject.SetActive( false );
            OnLogout?.Invoke();
        }
    }
}
