/*
 * Runs the title-screen flow as a scene controller. Initialize finds the managers and UI panels,
 * wires the title buttons, gives the character creator the pawn sprites and shows the splash,
 * which opens the title when it closes. It then checks for a save so the Continue button can be
 * turned on. Continue loads the save and passes it to GameManager, or shows a disconnected popup.
 * New Game may ask for confirmation first, then goes through mode select and character creation,
 * and ends with a save NewGame call before the Map group loads. The session field carries the new
 * game from mode select to StartNewGame_CR.
 */
using braneVan;
using FenbeTra;
using FenbeTra.Utilities;
using Ratify.Data;
using Ratify.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify
{
	public class FrontendController : MonoBehaviour, ISceneController
	{
		/// <summary>
		/// Gives out the player pawn sprites and is released in Deinitialize when the scene group
		/// changes.
		/// </summary>
		[SerializeField]
		private SpriteBroker pawnBroker;
		private Titlescreen titleUI;
		private Credits creditsUI;
		private ModeSelect modeUI;
		private CharacterCreator characterUI;
		private Loader loader;
		private NewGamePopup newGamePopupUI;
		private WebManager web;
		private SaveManager save;
		private DisconnectedNewUI disconnectedNew;
		private DisconnectedLoadUI disconnectedLoad;
		/// <summary>
		/// Created by GameManager.GenerateNewGame when a mode is picked. HandleCreateCharacter
		/// writes the pawn choice into it and StartNewGame_CR saves it.
		/// </summary>
		private Session session;

		public IEnumerator Initialize(Session session)
		{
			// Managers
			web = FindObjectOfType<WebManager>();
			save = FindObjectOfType<SaveManager>();

			// UI
			disconnectedNew = UIDirectory.Instance.Get("DisconnectedNew").GetComponent<DisconnectedNewUI>();
			disconnectedLoad = UIDirectory.Instance.Get("DisconnectedLoad").GetComponent<DisconnectedLoadUI>();
			creditsUI = UIDirectory.Instance.Get("Credits") as Credits;

			newGamePopupUI = UIDirectory.Instance.Get("NewGameConfirmPopup") as NewGamePopup;
			// Confirming the overwrite popup follows the same path as a new game with no existing
			// save.
			newGamePopupUI.OnConfirm += () => { GotoModeSelect(); };

			modeUI = UIDirectory.Instance.Get("ModeSelect") as ModeSelect;
			titleUI = UIDirectory.Instance.Get("Titlescreen") as Titlescreen;
			titleUI.OnNewClick += HandleNewGameClick;
			titleUI.OnContinueClick += HandleContinueClick;
			titleUI.OnCreditsClick += HandleCreditsClick;

			// Setup character selection
			var database = GameManager.Instance.Database;
			var settings = GameManager.Instance.Settings;

			characterUI = UIDirectory.Instance.Get("CharacterCreator") as CharacterCreator;

			// Builds the sprites in the same order as Settings.PlayerPawns, so the index the
			// creator reports matches that list. GameOverController looks up the pawn by that same
			// index.
			var pawns = settings.PlayerPawns.Select(x => pawnBroker.GetSprite(x)).ToArray();
			characterUI.SetPawns(pawns);

			loader = UIDirectory.Instance.Get("Loading") as Loader;

			var splash = UIDirectory.Instance.Get("Splash") as Splash;
			// The title opens only after the splash closes, and RetrieveSaves_CR runs in the
			// meantime.
			splash.OnClose += (ui) =>
			{
				titleUI.Open();
			};
			splash.Open();

			// Initialize does not finish until the save lookup is done, so the scene transition
			// waits for it before closing the loader.
			yield return RetrieveSaves_CR();
		}

		public IEnumerator Deinitialize(Session session)
		{
			pawnBroker.Unload();
			yield break;
		}

		private IEnumerator RetrieveSaves_CR()
		{
			// Attempt to load a previous save
			var success = new Ref<bool>(false);
			// The success result is not checked here. Continue is turned on only if a cached save
			// exists after the load attempt.
			yield return save.LoadGame(success);

			titleUI.ToggleContinue(save.CachedSave != null);
		}

		private void HandleContinueClick()
		{
			StartCoroutine(ContinueGame_CR());
		}

		private IEnumerator ContinueGame_CR()
		{
			// On success the loader stays open until the scene transition takes over. On failure
			// it stays open under the popup, and only logging out closes it.
			loader.Open();
			loader.SetProgress("Loading game...", 0);

			var success = new Ref<bool>();
			yield return save.LoadGame(success);
			if (success)
			{
				// Continue game
				GameManager.Instance.ContinueGame((Session)save.CachedSave);
			}
			else
			{
				// Open a popup to alert the player that they require an internet connection to continue
				Action reconnectHandler = null;
				// The handlers start as null so each lambda can refer to all three. Each one
				// removes all three, so only the first choice on the popup acts and later showings
				// carry no old handlers.
				Action logoutHandler = null;
				Action continueLocalHandler = null;

				reconnectHandler = () =>
				{
					disconnectedLoad.OnReconnected -= reconnectHandler;
					disconnectedLoad.OnLogout -= logoutHandler;
					disconnectedLoad.OnContinueLocal -= continueLocalHandler;

					// Retrying starts a fresh attempt, which subscribes again if it also fails.
					StartCoroutine(ContinueGame_CR());
				};
				logoutHandler = () =>
				{
					disconnectedLoad.OnReconnected -= reconnectHandler;
					disconnectedLoad.OnLogout -= logoutHandler;
					disconnectedLoad.OnContinueLocal -= continueLocalHandler;

					// Continue stays hidden until RetrieveSaves_CR checks for a save again.
					titleUI.ToggleContinue(false);
					StartCoroutine(RetrieveSaves_CR());

					loader.Close();
				};
				continueLocalHandler = () =>
				{
					disconnectedLoad.OnReconnected -= reconnectHandler;
					disconnectedLoad.OnLogout -= logoutHandler;
					disconnectedLoad.OnContinueLocal -= continueLocalHandler;

					// Uses CachedSave as it stands, even though LoadGame reported failure.
					GameManager.Instance.ContinueGame((Session)save.CachedSave);
				};

				disconnectedLoad.OnReconnected += reconnectHandler;
				disconnectedLoad.OnLogout += logoutHandler;
				disconnectedLoad.OnContinueLocal += continueLocalHandler;

				disconnectedLoad.gameObject.SetActive(true);
			}

			// The heartbeat starts on both the success and failure paths, and again on every
			// retry.
			web.StartHeartbeat();
		}

		private void HandleNewGameClick()
		{
			// If a cached save exists, the confirm popup shows first, and its OnConfirm leads on
			// to GotoModeSelect.
			if (save.CachedSave == null)
			{
				GotoModeSelect();
			}
			else
			{
				newGamePopupUI.Open();
			}
		}

		private void HandleCreditsClick()
		{
			creditsUI.Open();
		}

		/// <summary>
		/// The title handlers are removed before the title closes, so its buttons do nothing during
		/// mode and character selection.
		/// </summary>
		private void GotoModeSelect()
		{
			titleUI.OnContinueClick -= HandleContinueClick;
			titleUI.OnCreditsClick -= HandleCreditsClick;
			titleUI.OnNewClick -= HandleNewGameClick;
			titleUI.Close();

			modeUI.OnSelectMode += HandleSelectMode;
			modeUI.Open();
		}

		private void HandleSelectMode(Mode mode)
		{
			// Removed first, so a later selection event does not make a second session.
			modeUI.OnSelectMode -= HandleSelectMode;

			session = GameManager.Instance.GenerateNewGame(mode);

			characterUI.Open();
			characterUI.OnCreateCharacter += HandleCreateCharacter;
			characterUI.OnClose += HandleCharacterClose;
		}

		private void HandleCreateCharacter(int pawn)
		{
			characterUI.OnCreateCharacter -= HandleCreateCharacter;

			// This is an index into Settings.PlayerPawns. If the creator closes without raising
			// this event, the index keeps whatever value the new Session holds.
			session.Customization.PlayerPawnIndex = pawn;
		}

		private void HandleCharacterClose(UIRoot ui)
		{
			// Removing it here also covers the case where the creator closes without a create
			// event.
			characterUI.OnCreateCharacter -= HandleCreateCharacter;

			StartCoroutine(StartNewGame_CR());
		}

		private IEnumerator StartNewGame_CR()
		{
			loader.Open();
			loader.SetProgress("Starting new game...", 0);

			var success = new Ref<bool>();
			yield return save.NewGame(session, success);

			if (success)
			{
				// reloadShared is false, so any scenes shared with the current group stay loaded.
				GameManager.Instance.LoadSceneGroup("Map", false);
			}
			else
			{
				// Open a popup to alert the player that they require an internet connection to start a game
				Action reconnectHandler = null;
				Action logoutHandler = null;

				reconnectHandler = () =>
				{
					disconnectedNew.OnReconnected -= reconnectHandler;
					disconnectedNew.OnLogout -= logoutHandler;

					StartCoroutine(StartNewGame_CR());
				};
				// Unlike the continue path, logging out here also retries saving the new game
				// instead of going back to the title.
				logoutHandler = () =>
				{
					disconnectedNew.OnReconnected -= reconnectHandler;
					disconnectedNew.OnLogout -= logoutHandler;

					StartCoroutine(StartNewGame_CR());
				};

				disconnectedNew.OnReconnected += reconnectHandler;
				disconnectedNew.OnLogout += logoutHandler;

				disconnectedNew.gameObject.SetActive(true);
			}

			web.StartHeartbeat();
		}
	}
}
