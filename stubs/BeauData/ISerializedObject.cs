// Replacement of BeauData (outside library): ISerializedObject, an object that names its fields to a DataSerializer.
namespace BeauData
{
	public interface ISerializedObject
	{
		void Serialize(DataSerializer ioSerializer);
	}
}
