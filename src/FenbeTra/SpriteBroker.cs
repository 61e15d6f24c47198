using System.Collections.Generic;
using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// Loads sprites by Resources path and keeps them until Unload.
	/// </summary>
	public class SpriteBroker : MonoBehaviour
	{
		private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

		public Sprite GetSprite(string path)
		{
			Sprite sprite;
			if (!sprites.TryGetValue(path, out sprite))
			{
				sprite = Resources.Load<Sprite>(path);
				// A path with no sprite is cached as null too, so it is not tried again until
				// Unload.
				sprites.Add(path, sprite);
			}
			return sprite;
		}

		public void Unload()
		{
			// Only forgets the references; the sprites stay in memory until Unity unloads unused
			// assets.
			sprites.Clear();
		}
	}
}
