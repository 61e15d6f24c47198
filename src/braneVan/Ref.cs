namespace braneVan
{
	/// <summary>
	/// A value that a routine fills in for its caller.
	/// </summary>
	public class Ref<T>
	{
		public T Value;

		public Ref()
		{
		}

		public Ref(T inValue)
		{
			Value = inValue;
		}

		/// <summary>
		/// Lets a Ref&lt;bool&gt; be tested with if directly; a null Ref throws here.
		/// </summary>
		public static implicit operator T(Ref<T> inRef)
		{
			return inRef.Value;
		}
	}
}
