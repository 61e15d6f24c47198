using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// The game's data registry.
	/// </summary>
	public class Database : ScriptableObject
	{
		[SerializeField]
		private List<DatabaseObject> entries = new List<DatabaseObject>();

		/// <summary>
		/// Every entry of type T, in authoring order.
		/// </summary>
		public IEnumerable<T> Get<T>() where T : DatabaseObject
		{
			return entries.OfType<T>();
		}

		/// <summary>
		/// The entry of type T with that id, or null.
		/// </summary>
		public T Get<T>(int id) where T : DatabaseObject
		{
			return entries.OfType<T>().Where(x => x.Id == id).FirstOrDefault();
		}
	}
}
