using System;

namespace Pelnono.Debugging
{
	/// <summary>
	/// Makes a static method a console command under the given name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandAttribute : Attribute
	{
		public CommandAttribute(string name, string description)
		{
			Name = name;
			Description = description;
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
	}
}
