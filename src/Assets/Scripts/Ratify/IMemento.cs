using BeauData;

namespace Ratify
{
	/// <summary>
	/// Saved data of one part of the game.
	/// </summary>
	public interface IMemento : ISerializedObject
	{
	}

	/// <summary>
	/// An object that saves itself to, and restores itself from, a memento.
	/// </summary>
	public interface IMementoCreator<T> where T : IMemento
	{
		T CreateMemento();
		void RestoreMemento(T memento);
	}
}
