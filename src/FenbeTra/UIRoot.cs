using System;
using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// A screen of the UI. The directory registers it under its GameObject name when its scene loads.
	/// Open and Close show and hide the GameObject unless a screen overrides HandleOpen/HandleClose.
	/// </summary>
	public class UIRoot : MonoBehaviour
	{
		public event Action<UIRoot> OnOpen;
		public event Action<UIRoot> OnClose;

		public bool IsOpen { get; private set; }

		private bool initialized = false;

		internal void Initialize()
		{
			// Runs once per screen, however often its scene is registered.
			if (initialized)
			{
				return;
			}
			initialized = true;

			// Needs UIDirectory.Instance set, which holds when this is called from the directory's
			// RegisterScene.
			UIDirectory.Instance.Register(this);
			HandleInitialize();
		}

		public void Open()
		{
			// IsOpen starts false even for a screen left active in the scene, so Close does
			// nothing until Open has run once.
			if (IsOpen)
			{
				return;
			}

			// Set before HandleOpen and OnOpen, so an Open made from inside them returns at once.
			IsOpen = true;
			HandleOpen();
			OnOpen?.Invoke(this);
		}

		public void Close()
		{
			if (!IsOpen)
			{
				return;
			}

			IsOpen = false;
			HandleClose();
			OnClose?.Invoke(this);
		}

		protected virtual void HandleInitialize()
		{
		}

		protected virtual void HandleOpen()
		{
			gameObject.SetActive(true);
		}

		protected virtual void HandleClose()
		{
			gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			// The directory may already be gone when scenes unload or the game quits.
			if (UIDirectory.Instance != null)
			{
				UIDirectory.Instance.Unregister(this);
			}
		}
	}
}
