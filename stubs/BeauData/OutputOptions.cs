// Replacement of BeauData (outside library): OutputOptions for Serializer.Write.
namespace BeauData
{
	public enum OutputOptions
	{
		None = 0
	}
}
