/*
 * Picks one sprite and gives it to every listed renderer: the neutral sprite for a null stance,
 * the Federalist sprite when the Id equals FEDERALIST, and the Anti-Federalist sprite for any
 * other stance.
 */
using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// Shows a pawn's sprite for a stance (none = neutral).
	/// </summary>
	public class StanceSprite : MonoBehaviour
	{
		[SerializeField]
		private SpriteRenderer[] renderers = new SpriteRenderer[0];
		[SerializeField]
		private Sprite neutralSprite = null;
		[SerializeField]
		private Sprite federalistSprite = null;
		[SerializeField]
		private Sprite antifederalistSprite = null;

		public void SetStance(Data.Stance stance)
		{
			var sprite = neutralSprite;
			if (stance != null)
			{
				sprite = stance.Id == Constants.Stances.FEDERALIST ? federalistSprite : antifederalistSprite;
			}

			foreach (var spriteRenderer in renderers)
			{
				spriteRenderer.sprite = sprite;
			}
		}
	}
}
