using System.Collections.Generic;

namespace Pelnono.Debugging
{
	/// <summary>
	/// Stats reported by the console modules, by name.
	/// </summary>
	public sealed class ConsoleStats : Dictionary<string, object>
	{
	}
}
