/*
 * Scene controller for the game-over screen. It logs a completion event if an Analytics object
 * exists, and fills the certificate and results panels from the Session along with the player's
 * pawn sprite. Closing the results goes back to the Frontend group. It then asks SaveManager to
 * mark the game complete, and if that fails it shows a disconnected popup whose reconnect option
 * retries.
 */
using braneVan;
using FenbeTra;
using FenbeTra.Utilities;
using Ratify.Data;
using Ratify.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ratify
{
	public class GameOverController : MonoBehaviour, ISceneController
	{
		[SerializeField]
		private SpriteBroker pawnBroker;
		private DisconnectedUploadUI disconnectedUpload;

		public IEnumerator Initialize(Session session)
		{
			// Analytics event for any completed game
			var analytics = FindObjectOfType<Analytics>();
			if (analytics != null)
			{
				analytics.LogEvent("game_complete");
			}

			var settings = GameManager.Instance.Settings;

			// FrontendController set PlayerPawnIndex from the character creator, and it indexes
			// this same PlayerPawns list.
			var playerPawnPath = settings.PlayerPawns[session.Customization.PlayerPawnIndex];
			var playerPawnSprite = pawnBroker.GetSprite(playerPawnPath);

			// UI
			disconnectedUpload = UIDirectory.Instance.Get("DisconnectedUpload").GetComponent<DisconnectedUploadUI>();

			var certUI = UIDirectory.Instance.Get("Certificate") as Certificate;
			certUI.SetContent(session);

			var gameOverUI = UIDirectory.Instance.Get("GameOver") as GameOver;
			gameOverUI.SetResults(session, playerPawnSprite);
			gameOverUI.OnClose += (ui) =>
			{
				GameManager.Instance.LoadSceneGroup("Frontend");
			};
			gameOverUI.OnOpenCertificate += () =>
			{
				certUI.Open();
			};
			gameOverUI.Open();

			// Initialize waits on the completion upload, so the transition's loader stays open
			// until it returns.
			yield return CompleteGame_CR();
		}

		private IEnumerator CompleteGame_CR()
		{
			// Mark the player's current game as complete on the server
			var save = FindObjectOfType<SaveManager>();
			var success = new Ref<bool>();

			yield return save.CompleteGame(success);

			if (!success)
			{
				// Open a popup to alert the player that they require an internet connection to complete their game
				Action reconnectHandler = null;
				Action logoutHandler = null;

				reconnectHandler = () =>
				{
					disconnectedUpload.OnReconnected -= reconnectHandler;
					disconnectedUpload.OnLogout -= logoutHandler;

					StartCoroutine(CompleteGame_CR());
				};
				// Logging out only removes both handlers, and the game is not marked complete.
				logoutHandler = () =>
				{
					disconnectedUpload.OnReconnected -= reconnectHandler;
					disconnectedUpload.OnLogout -= logoutHandler;
				};

				disconnectedUpload.OnReconnected += reconnectHandler;
				disconnectedUpload.OnLogout += logoutHandler;

				disconnectedUpload.gameObject.SetActive(true);
			}
		}

		public IEnumerator Deinitialize(Session session)
		{
			// Releases the pawn sprites, including the one passed to the results panel.
			pawnBroker.Unload();
			yield break;
		}
	}
}
