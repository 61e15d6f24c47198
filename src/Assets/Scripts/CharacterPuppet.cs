using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// The character on screen in an interview: the root of the prefab at <see cref="Data.Character.Prefab"/>.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class CharacterPuppet : MonoBehaviour
	{
		public void PlayTalk()
		{
			GetComponent<Animator>().SetTrigger("Talk");
		}

		public void SetExpression(Data.Character.Expression expression)
		{
			GetComponent<Animator>().SetTrigger(expression.ToString());
		}
	}
}
