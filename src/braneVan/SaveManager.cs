/*
 * SaveManager holds the one save in play and runs each web call as a routine on m_Routine. Replace
 * stops the routine m_Routine held, so only the latest of NewGame, SaveGame, LoadGame and
 * CompleteGame keeps running, and callers yield the returned wait. NewGame and SaveGame stamp the
 * save with the current UTC file time before sending it. LoadGame adopts the loaded save only on
 * success, and CompleteGame reports the session's score and then drops the cached save on success.
 */
using System;
using System.Collections;
using UnityEngine;
using BeauRoutine;

namespace braneVan
{
	/// <summary>
	/// Keeps the save being played and saves it through the WebManager.
	/// </summary>
	public class SaveManager : MonoBehaviour
	{
		private WebManager m_Web;
		private SaveState m_CachedSave;
		private Routine m_Routine;

		// The save being played, or the last one loaded (null: none)
		public SaveState CachedSave { get { return m_CachedSave; } }

		private WebManager Web
		{
			get
			{
				// The search runs again whenever the cached reference is null, which includes
				// after that WebManager has been destroyed.
				if (m_Web == null)
				{
					m_Web = FindObjectOfType<WebManager>();
				}
				return m_Web;
			}
		}

		public IEnumerator NewGame(SaveState inState, Ref<bool> ioSuccess)
		{
			return m_Routine.Replace(this, NewGame_Root(inState, ioSuccess)).Wait();
		}

		private IEnumerator NewGame_Root(SaveState inState, Ref<bool> ioSuccess)
		{
			inState.Timestamp = DateTime.UtcNow.ToFileTimeUtc();
			// The save is cached before the upload, so it stays the cached save even if NewData
			// fails.
			m_CachedSave = inState;
			yield return Web.NewData(inState, ioSuccess);
		}

		public IEnumerator SaveGame(Ref<bool> ioSuccess)
		{
			return m_Routine.Replace(this, SaveGame_Root(ioSuccess)).Wait();
		}

		private IEnumerator SaveGame_Root(Ref<bool> ioSuccess)
		{
			// Needs a cached save from NewGame or a successful LoadGame, because m_CachedSave is
			// null after a successful CompleteGame.
			m_CachedSave.Timestamp = DateTime.UtcNow.ToFileTimeUtc();
			yield return Web.SaveData(m_CachedSave, ioSuccess);
		}

		public IEnumerator LoadGame(Ref<bool> ioSuccess)
		{
			return m_Routine.Replace(this, LoadGame_Root(ioSuccess)).Wait();
		}

		private IEnumerator LoadGame_Root(Ref<bool> ioSuccess)
		{
			// LoadData fills this Ref; the test below reads ioSuccess through Ref's implicit
			// conversion to bool.
			var state = new Ref<SaveState>();
			yield return Web.LoadData(state, ioSuccess);

			// When the server cannot be reached, the save in hand stays
			if (ioSuccess)
			{
				m_CachedSave = state.Value;
			}
		}

		public IEnumerator CompleteGame(Ref<bool> ioSuccess = null)
		{
			// A null ioSuccess is replaced with a fresh Ref so the root can test it; the caller
			// then cannot see the outcome.
			return m_Routine.Replace(this, CompleteGame_Root(ioSuccess ?? new Ref<bool>())).Wait();
		}

		private IEnumerator CompleteGame_Root(Ref<bool> ioSuccess)
		{
			var session = m_CachedSave as Ratify.Session;
			// A cached save that is not a Ratify.Session, or no save at all, reports a score of 0.
			float score = session != null ? session.Score : 0;
			yield return Web.CompleteData(score, ioSuccess);

			if (ioSuccess)
			{
				m_CachedSave = null;
			}
		}
	}
}
