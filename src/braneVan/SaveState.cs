using BeauData;

namespace braneVan
{
	/// <summary>
	/// Base of a game's save. The game's save overrides Serialize and calls this one.
	/// </summary>
	public abstract class SaveState : ISerializedObject
	{
		// When the save was last written (UTC file time)
		public long Timestamp;

		/// <summary>
		/// Overrides must call this so Timestamp is written and read; keep the key unchanged or
		/// older saves lose it.
		/// </summary>
		public virtual void Serialize(DataSerializer ioSerializer)
		{
			ioSerializer.Serialize("Timestamp", ref Timestamp);
		}
	}
}
