using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A list of strings (player names, public responses).
	/// </summary>
	public class StringCollection : DatabaseObject
	{
		[SerializeField]
		private string[] strings = new string[0];

		public string[] Strings
		{
			get { return strings; }
		}

		public string this[int index]
		{
			get { return strings[index]; }
		}
	}
}
