using FenbeTra;
using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// The scene's handle on a screen of the <see cref="UIDirectory"/>, so that a <see cref="UIRemoteTrack"/> can open and close it.
	/// </summary>
	public class UIRemote : MonoBehaviour
	{
		[SerializeField]
		private string uiName = string.Empty;

		public void Open()
		{
			UIDirectory.Instance.Get(uiName).Open();
		}

		public void Close()
		{
			UIDirectory.Instance.Get(uiName).Close();
		}
	}
}
