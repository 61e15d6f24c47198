// Replacement of BeauData (outside library): ISerializedVersion, a serialized object that stores its version (read back as DataSerializer.ObjectVersion).
namespace BeauData
{
	public interface ISerializedVersion : ISerializedObject
	{
		ushort Version { get; }
	}
}
