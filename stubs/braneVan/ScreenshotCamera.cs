// Stand-in of braneVan's ScreenshotCamera (renders the screen to an image and sends it to the printer; no renderer nor printer here): reports the print in the log.
using System.Collections;
using UnityEngine;

namespace braneVan
{
	public class ScreenshotCamera : MonoBehaviour
	{
		public IEnumerator PrintScreen_CR()
		{
			yield return new WaitForEndOfFrame();
			Debug.Log("[ScreenshotCamera] Screen sent to the printer");
		}
	}
}
