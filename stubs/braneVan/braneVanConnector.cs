// Stand-in of the braneVan teacher-tool server and its client (outside service): keeps each account's save and stats in a folder on this machine, and reads at each call from <Folder>/settings.json which user is signed in and whether the server can be reached. It never opens a network connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BeauData;
using UnityEngine;

namespace braneVan
{
	public class braneVanConnector : MonoBehaviour
	{
		public enum CallResult
		{
			Success,
			Error_Network,
			Error_NotLoggedIn,
			Error_UnverifiedUser,
			Error_NoSave
		}

		private static string s_Folder;

		// The server's folder: set here, else the environment variable RATIFY_SERVER_DIR, else ".server" in the current directory.
		public static string Folder
		{
			get
			{
				if (s_Folder != null)
					return s_Folder;
				string env = Environment.GetEnvironmentVariable("RATIFY_SERVER_DIR");
				if (!string.IsNullOrEmpty(env))
					return env;
				return Path.Combine(Directory.GetCurrentDirectory(), ".server");
			}
			set { s_Folder = value; }
		}

		[SerializeField] private float m_HeartbeatInterval = 10;

		private string m_User;
		private bool m_Connected;
		private bool m_HasSave;
		private bool m_HasLoadedSaveData;
		private string m_LoadedSaveData;
		private Dictionary<string, JSON> m_PendingStats = new Dictionary<string, JSON>();
		private Coroutine m_Heartbeat;

		public bool isConnected { get { return m_Connected; } }
		public bool isLoggedIn { get { return m_User != null; } }
		public bool hasSave { get { return m_HasSave; } }
		public bool hasLoadedSaveData { get { return m_HasLoadedSaveData; } }
		public string loadedSaveData { get { return m_LoadedSaveData; } }
		public string uid { get { return m_User; } }
		public string displayUserName { get { return m_User; } }

		#region Calls

		public void LoadConfig(Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			Reply(CallResult.Success, inSuccess, inFailure);
		}

		// Signs in the user of the settings file (none: anonymous).
		public void Connect(Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			Settings settings = ReadSettings();
			m_Connected = settings.Online;
			m_User = settings.Online ? settings.User : null;
			Log("Connect: " + (settings.Online ? (m_User ?? "no user signed in") : "server unreachable"));
			Reply(settings.Online ? CallResult.Success : CallResult.Error_Network, inSuccess, inFailure);
		}

		// Succeeds for the user of the settings file (the password is not checked).
		public void Login(string inUsername, string inPassword, Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			Settings settings = ReadSettings();
			m_Connected = settings.Online;
			CallResult result = !settings.Online ? CallResult.Error_Network : (inUsername == settings.User ? CallResult.Success : CallResult.Error_NotLoggedIn);
			if (result == CallResult.Success)
			{
				m_User = inUsername;
			}
			Log("Login " + inUsername + ": " + result);
			Reply(result, inSuccess, inFailure);
		}

		public void Logout()
		{
			Log("Logout " + m_User);
			StopHeartbeat();
			m_User = null;
			m_HasSave = false;
			m_HasLoadedSaveData = false;
			m_LoadedSaveData = null;
			m_PendingStats.Clear();
		}

		public void Heartbeat(Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			CallResult result = Reach();
			Log("Heartbeat: " + result);
			Reply(result, inSuccess, inFailure);
		}

		public void RegisterStats(Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			Reply(Reach(), inSuccess, inFailure);
		}

		public void SetStat(string inStatName, JSON inValue)
		{
			m_PendingStats[inStatName] = inValue;
		}

		// Writes the stats set since the last commit into <Folder>/<user>/stats.json.
		public void CommitStats(Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			CallResult result = Reach();
			if (result == CallResult.Success && m_PendingStats.Count > 0)
			{
				string path = UserFile("stats.json");
				JSON stats = File.Exists(path) ? JSON.Parse(File.ReadAllText(path)) : JSON.CreateObject();
				foreach (KeyValuePair<string, JSON> stat in m_PendingStats)
				{
					stats.Set(stat.Key, stat.Value);
				}
				File.WriteAllText(path, stats.ToString());
				Log("Stats committed: " + string.Join(", ", m_PendingStats.Keys));
				m_PendingStats.Clear();
			}
			Reply(result, inSuccess, inFailure);
		}

		// Starts a new game on the server: the account's previous save is dropped.
		public void StartNewGame(Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			CallResult result = Reach();
			if (result == CallResult.Success)
			{
				File.Delete(UserFile("save.txt"));
				m_HasSave = false;
				m_HasLoadedSaveData = true;
				m_LoadedSaveData = null;
				Log("New game started for " + m_User);
			}
			Reply(result, inSuccess, inFailure);
		}

		public void SaveGame(string inData, Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			CallResult result = Reach();
			if (result == CallResult.Success)
			{
				File.WriteAllText(UserFile("save.txt"), inData);
				m_HasSave = true;
				m_HasLoadedSaveData = true;
				Log("Game saved for " + m_User);
			}
			Reply(result, inSuccess, inFailure);
		}

		public void CheckForSaves(Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			CallResult result = Reach();
			if (result == CallResult.Success)
			{
				m_HasSave = File.Exists(UserFile("save.txt"));
			}
			Reply(result, inSuccess, inFailure);
		}

		public void ResumeGame(Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			CallResult result = Reach();
			if (result == CallResult.Success)
			{
				string path = UserFile("save.txt");
				if (File.Exists(path))
				{
					m_LoadedSaveData = File.ReadAllText(path);
					m_HasLoadedSaveData = true;
					Log("Game resumed for " + m_User);
				}
				else
				{
					result = CallResult.Error_NoSave;
				}
			}
			Reply(result, inSuccess, inFailure);
		}

		// Ends the game on the server: the save is dropped and the score is added to <Folder>/<user>/completed.txt.
		public void CompleteGame(float inScore, Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			CallResult result = Reach();
			if (result == CallResult.Success)
			{
				File.Delete(UserFile("save.txt"));
				File.AppendAllText(UserFile("completed.txt"), DateTime.UtcNow.ToString("o") + "\t" + inScore.ToString(CultureInfo.InvariantCulture) + "\n");
				m_HasSave = false;
				m_HasLoadedSaveData = false;
				m_LoadedSaveData = null;
				Log("Game completed for " + m_User + " with score " + inScore);
			}
			Reply(result, inSuccess, inFailure);
		}

		#endregion // Calls

		#region Heartbeat

		public void StartHeartbeat()
		{
			StopHeartbeat();
			m_Heartbeat = StartCoroutine(Heartbeat_CR());
		}

		public void StopHeartbeat()
		{
			if (m_Heartbeat != null)
			{
				StopCoroutine(m_Heartbeat);
				m_Heartbeat = null;
			}
		}

		private IEnumerator Heartbeat_CR()
		{
			while (isLoggedIn)
			{
				float wait = m_HeartbeatInterval;
				while (wait > 0)
				{
					wait -= Time.unscaledDeltaTime;
					yield return null;
				}
				Log("Heartbeat: " + Reach());
			}
			m_Heartbeat = null;
		}

		#endregion // Heartbeat

		#region Server

		private struct Settings
		{
			public string User;
			public bool Online;
		}

		// <Folder>/settings.json, e.g. {"user": "alice", "online": true}; a missing file or field: no user, online.
		private static Settings ReadSettings()
		{
			Settings settings = new Settings() { User = null, Online = true };
			string path = Path.Combine(Folder, "settings.json");
			if (!File.Exists(path))
				return settings;

			JSON json = JSON.Parse(File.ReadAllText(path));
			JSON user = json.Get("user");
			JSON online = json.Get("online");
			if (user != null && !string.IsNullOrEmpty(user.AsText()))
			{
				settings.User = user.AsText();
			}
			if (online != null)
			{
				settings.Online = online.AsBool();
			}
			return settings;
		}

		// Whether a call reaches the server for the signed-in user now.
		private CallResult Reach()
		{
			Settings settings = ReadSettings();
			m_Connected = settings.Online;
			if (!settings.Online)
				return CallResult.Error_Network;
			if (m_User == null || settings.User != m_User)
				return CallResult.Error_NotLoggedIn;
			return CallResult.Success;
		}

		private string UserFile(string inName)
		{
			string folder = Path.Combine(Folder, m_User);
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, inName);
		}

		// Answers on a later frame, as the server's reply would.
		private void Reply(CallResult inResult, Action<CallResult> inSuccess, Action<CallResult> inFailure)
		{
			StartCoroutine(Reply_CR(inResult, inResult == CallResult.Success ? inSuccess : inFailure));
		}

		private IEnumerator Reply_CR(CallResult inResult, Action<CallResult> inCallback)
		{
			yield return null;
			if (inCallback != null)
			{
				inCallback(inResult);
			}
		}

		private static void Log(string inMessage)
		{
			Debug.Log("[braneVanConnector] " + inMessage);
		}

		#endregion // Server
	}
}
