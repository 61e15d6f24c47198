using System;
using System.Collections;
using UnityEngine;

namespace braneVan
{
	/// <summary>
	/// Shows the logos one after another when enabled, then reports that it is complete.
	/// </summary>
	public class SplashSequence : MonoBehaviour
	{
		[SerializeField] private GameObject[] m_Logos = new GameObject[0];
		[SerializeField] private float m_LogoDuration = 2;

		public event Action OnComplete;

		private void OnEnable()
		{
			// Each enable replays from the first logo; disabling stops the coroutine midway.
			StartCoroutine(Play_CR());
		}

		private IEnumerator Play_CR()
		{
			// Hides every logo first so only one shows at a time. 3 logos at 2 seconds take 6
			// seconds.
			foreach (var logo in m_Logos)
			{
				logo.SetActive(false);
			}

			foreach (var logo in m_Logos)
			{
				logo.SetActive(true);
				yield return new WaitForSeconds(m_LogoDuration);
				logo.SetActive(false);
			}

			yield return null;

			// With no logos, OnComplete still fires a frame after enabling.
			if (OnComplete != null)
			{
				OnComplete();
			}
		}
	}
}
