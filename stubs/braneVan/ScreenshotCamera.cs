// Stand-in of braneVan's ScreenshotCamera (renders the screen for the printer): the certificate hides its print button, so only what Certificate.Print_CR needs to compile.
using System.Collections;
using UnityEngine;

namespace braneVan
{
	public class ScreenshotCamera : MonoBehaviour
	{
		public IEnumerator PrintScreen_CR()
		{
			yield break;
		}
	}
}
