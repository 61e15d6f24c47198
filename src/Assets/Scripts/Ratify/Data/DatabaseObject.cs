using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A data asset that the Database holds and DatabaseRef points to by its Id.
	/// </summary>
	public abstract class DatabaseObject : ScriptableObject
	{
		[SerializeField]
		private int id;

		public int Id
		{
			get { return id; }
		}
	}
}
