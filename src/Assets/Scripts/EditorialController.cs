/*
 * Runs the pamphlet-building scene. Initialize loads the saved tokens into the tray in SortOrder
 * and subscribes to the UI events. It then either opens the stance and name creator or, if a
 * stance is already stored, goes straight to StartPamphlet. Tokens move between the tray and
 * pamphlet sections through the pamphlet's add and remove events, while the incoming counter gates
 * the publish button. Publishing checks the stance, then a confirmed publish writes the pamphlet
 * and category stats into the session and loads the Map scene group. Deinitialize writes all held
 * tokens back and saves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ratify.Data;
using Ratify.UI;
using FenbeTra;
using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// The editorial: the player chooses a stance and a pen name, builds the pamphlet from tokens and publishes it.
	/// </summary>
	public class EditorialController : MonoBehaviour, ISceneController
	{
		[SerializeField]
		private TokenFactory tokenFactory = null;
		[SerializeField]
		private TokenTray tray = null;
		[SerializeField]
		private Hand hand = null;
		[SerializeField]
		private int maxSections = 3;

		private Session session;
		private PamphletCreator creatorUI;
		private Pamplet pampletUI;
		private Editorial editorialUI;
		private TokenInspector tokenInspectorUI;
		private List<PampletSection> sections = new List<PampletSection>();
		/// <summary>
		/// Number of tokens passed to pampletUI.AddSection whose OnSectionAdded has not fired yet;
		/// publishing stays off while this is above zero.
		/// </summary>
		private int incoming;

		public IEnumerator Initialize(Session session)
		{
			this.session = session;

			// The tray stays disabled while it is filled and until StartPamphlet enables it, so
			// tokens cannot be handled before a stance exists.
			tray.Disable();
			foreach (var memento in session.Tokens.OrderBy(x => x.SortOrder))
			{
				tray.Add(tokenFactory.Create(memento));
			}

			tokenInspectorUI = UIDirectory.Instance.Get("TokenInspector").GetComponent<TokenInspector>();
			editorialUI = UIDirectory.Instance.Get("Editorial").GetComponent<Editorial>();
			editorialUI.OnPublish += HandlePublish;
			editorialUI.OnFinalizePublish += HandleFinalizePublish;

			pampletUI = UIDirectory.Instance.Get("Pamplet").GetComponent<Pamplet>();
			pampletUI.OnTokenAdded += HandleTokenAdded;
			pampletUI.OnSectionAdded += HandleSectionAdded;
			pampletUI.OnSectionRemoved += HandleSectionRemoved;

			hand.OnGrab += g =>
			{
				tokenInspectorUI.ShowPamphletTutorial(false);
				editorialUI.InspectToken(g.GetComponent<Token>());
			};

			// A null stance means the creator has not finished in this game; once
			// HandleCreatePamphlet stores it, later loads of this scene skip the creator.
			if (session.Customization.Stance.Value == null)
			{
				creatorUI = UIDirectory.Instance.Get("PamphletCreator").GetComponent<PamphletCreator>();
				creatorUI.OnCreatePamphlet += HandleCreatePamphlet;
				creatorUI.Open();
			}
			else
			{
				StartPamphlet();
			}
			yield break;
		}

		/// <summary>
		/// Replaces session.Tokens wholesale, tray tokens first and then section tokens in section
		/// order, each turned into a memento; the save runs inside this coroutine.
		/// </summary>
		public IEnumerator Deinitialize(Session session)
		{
			// Published tokens stay with the player
			session.Tokens = tray.GetTokens()
				.Concat(sections.Select(x => x.Token))
				.Select(x => x.CreateMemento()).ToList();

			yield return GameManager.Instance.SaveGame();
		}

		private void StartPamphlet()
		{
			var stance = session.Customization.Stance.Value;
			var mode = session.Customization.Mode.Value;

			// The date index is the number of conventions held in earlier rounds: with
			// ConventionCount 3 then 4, round 1 sums Take(1) = 3 and uses TimelineDates[3]. Round
			// 0 uses index 0, and the issue number shown is Round + 1.
			pampletUI.SetContent(
				GameManager.Instance.Strings.Get("Pamphlet/Title"),
				stance.PlayerNames[session.Customization.PlayerNameIndex],
				session.Pamplet.Location.Value.DisplayName,
				mode.TimelineDates[mode.Rounds.Take(session.Round).Sum(x => x.ConventionCount)],
				(session.Round + 1).ToString(),
				stance.DisplayName);
			pampletUI.SetMaxSections(maxSections);
			pampletUI.Open();
			editorialUI.Open();

			tokenInspectorUI.Open();
			tokenInspectorUI.SetTutorialStance(stance);
			tokenInspectorUI.ShowPamphletTutorial(true);

			tray.Enable();
			tray.Show();
		}

		private void HandleCreatePamphlet(Stance stance, int nameIndex)
		{
			session.Customization.Stance.Value = stance;
			session.Customization.PlayerNameIndex = nameIndex;
			StartPamphlet();
		}

		/// <summary>
		/// The token leaves the tray, is parented under this controller with its local transform
		/// kept, and is hidden; the pamphlet shows its category icon for the token's tier instead.
		/// </summary>
		private void HandleTokenAdded(Token token)
		{
			tray.Remove(token);
			incoming++;
			editorialUI.SetPublishButton(false);
			token.transform.SetParent(transform, false);
			token.gameObject.SetActive(false);

			var category = token.Data.Category;
			pampletUI.AddSection(token, category.TokenIcons[token.Tier]);
		}

		/// <summary>
		/// Publish turns back on only once every pending addition has arrived.
		/// </summary>
		private void HandleSectionAdded(PampletSection section)
		{
			sections.Add(section);
			incoming--;
			editorialUI.SetPublishButton(incoming == 0);
		}

		/// <summary>
		/// Publish needs at least one section left and no pending additions; the token reappears at
		/// the section's spawn point and rejoins the tray.
		/// </summary>
		private void HandleSectionRemoved(PampletSection section)
		{
			sections.Remove(section);
			pampletUI.RemoveSection(section);
			editorialUI.SetPublishButton(sections.Count > 0 && incoming == 0);

			var token = section.Token;
			token.gameObject.SetActive(true);
			token.transform.position = section.GetTokenSpawn();
			tray.Add(token);
		}

		private void HandlePublish()
		{
			var stance = session.Customization.Stance.Value;
			// Publishing is allowed when any section matches the player's stance, or when the tray
			// holds no token of that stance at all. For example, three off-stance sections while
			// the tray still has an on-stance token gives the bad-pamphlet popup.
			if (sections.Any(x => x.Token.Data.Stance == stance) || !tray.GetTokens().Any(x => x.Data.Stance == stance))
			{
				editorialUI.ShowConfirmPopup();
			}
			else
			{
				editorialUI.ShowBadPamphletPopup();
			}
		}

		private void HandleFinalizePublish()
		{
			var stance = session.Customization.Stance.Value;
			var tokens = sections.Select(x => x.Token.Data).ToList();

			session.Pamplet.Tokens = tokens.Select(x => new DatabaseRef<Data.Token>(x)).ToList();
			// Persuasiveness counts the on-stance sections out of maxSections: with 3 sections, 2
			// of them on-stance, the result is 2 of 3. Each published token also adds to its
			// category's correct or incorrect count.
			session.Pamplet.Persuasiveness = tokens.Count(x => x.Stance == stance);
			session.Pamplet.MaxPersuasiveness = maxSections;

			foreach (var token in tokens)
			{
				var stats = session.GetTokenCategoryStats(token.Category);
				if (token.Stance == stance)
				{
					stats.PublishedCorrectly++;
				}
				else
				{
					stats.PublishedIncorrectly++;
				}
			}

			// The phase is set before the load so that the Map scene sees the distribute step.
			session.Phase = GamePhase.DistributePamplet;
			GameManager.Instance.LoadSceneGroup("Map");
		}
	}
}
