using System;
using System.Linq;
using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// The string table: text by key.
	/// </summary>
	public class StringLookup : ScriptableObject
	{
		[Serializable]
		public class Entry
		{
			public string Key;
			public string Value;
		}

		[SerializeField]
		private Entry[] entries = new Entry[0];

		/// <summary>
		/// The text for that key, or the key itself if there is none.
		/// </summary>
		public string Get(string key)
		{
			// Linear search; if keys repeat, the first entry wins.
			var entry = entries.Where(x => x.Key == key).FirstOrDefault();
			return entry == null ? key : entry.Value;
		}

		public string GetFormat(string key, params object[] args)
		{
			// A missing key is used as the format itself; braces that don't match args make
			// string.Format throw FormatException.
			return string.Format(Get(key), args);
		}
	}
}
