using UnityEngine;

namespace FenbeTra.Utilities
{
	/// <summary>
	/// Scenes loaded together; the asset's name is the group's id.
	/// </summary>
	public class SceneGroup : ScriptableObject
	{
		[SerializeField]
		[SceneAssetPath]
		private string[] scenes = new string[0];

		/// <summary>
		/// The stored array, not a copy: writing into it changes the group.
		/// </summary>
		public string[] Scenes
		{
			get { return scenes; }
		}
	}
}
