using BeauData;

namespace Ratify.Data
{
	/// <summary>
	/// A saved reference to a Database entry: written as its Id (0 = none).
	/// </summary>
	public struct DatabaseRef<T> : ISerializedObject where T : DatabaseObject
	{
		private T value;

		public DatabaseRef(T value)
		{
			this.value = value;
		}

		public T Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public void Serialize(DataSerializer ioSerializer)
		{
			int current = value == null ? 0 : value.Id;
			int id = current;
			ioSerializer.Serialize("Id", ref id);
			if (id != current)
			{
				value = id == 0 ? null : GameManager.Instance.Database.Get<T>(id);
			}
		}
	}
}
