using braneVan;
using System.Collections;
using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// Starts the game from the boot scene: connects the web manager, confirms the user and loads the front end.
	/// </summary>
	public class Boot : MonoBehaviour
	{
		private void Start()
		{
			StartCoroutine(Boot_CR());
		}

		private IEnumerator Boot_CR()
		{
			var web = FindObjectOfType<WebManager>();
			yield return web.Boot();
			yield return web.ConfirmUser();

			GameManager.Instance.Init();
			GameManager.Instance.LoadSceneGroup("Frontend");
		}
	}
}
