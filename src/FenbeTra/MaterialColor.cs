using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// The colour of its renderer's material.
	/// </summary>
	[RequireComponent(typeof(Renderer))]
	public class MaterialColor : MonoBehaviour
	{
		public Color Color
		{
			get { return GetComponent<Renderer>().material.color; }
			set { GetComponent<Renderer>().material.color = value; }
		}
	}
}
