// Stand-in of the Brainpop sign-in service's client (outside service): never enabled nor signed in; each call reports failure.
using System;
using UnityEngine;

namespace braneVan
{
	public class BrainpopConnector : MonoBehaviour
	{
		public bool isEnabled { get { return false; } }
		public bool isLoggedIn { get { return false; } }
		public bool hasSave { get { return false; } }
		public string uid { get { return null; } }
		public string loadedSaveData { get { return null; } }

		public void Init(Action inSuccess, Action inFailure)
		{
			inFailure();
		}

		public void Login(Action inSuccess, Action inFailure)
		{
			inFailure();
		}

		public void Logout()
		{
		}

		public void EnableSnapthought()
		{
		}

		public void NewGame(string inData, Action inSuccess, Action inFailure)
		{
			inFailure();
		}

		public void Save(string inData, Action inSuccess, Action inFailure)
		{
			inFailure();
		}

		public void GetSaves(Action inSuccess, Action inFailure)
		{
			inFailure();
		}
	}
}
