using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// Shows a tag picker for a string field in the editor.
	/// </summary>
	public class TagSelectorAttribute : PropertyAttribute
	{
	}
}
