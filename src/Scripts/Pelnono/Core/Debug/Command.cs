/*
 * Builds a registry of the static methods in this assembly that carry CommandAttribute, keyed by
 * command name, and runs one from string arguments by converting each to its parameter's type.
 * Parse must run before GetCommand can find anything. Parse clears the shared dictionary and
 * refills it, so a later method with the same command name replaces an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Pelnono.Debugging
{
	/// <summary>
	/// A console command: a static method marked with [Command].
	/// </summary>
	public sealed class Command
	{
		private static readonly Dictionary<string, Command> s_Commands = new Dictionary<string, Command>();

		private readonly string m_Name;
		private readonly MethodInfo m_Method;
		private readonly ParameterInfo[] m_Parameters;

		private Command(string inName, MethodInfo inMethod)
		{
			m_Name = inName;
			m_Method = inMethod;
			m_Parameters = inMethod.GetParameters();
		}

		/// <summary>
		/// Finds the commands of the game's code.
		/// </summary>
		public static void Parse()
		{
			s_Commands.Clear();

			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (Type type in typeof(Command).Assembly.GetTypes())
			{
				foreach (MethodInfo method in type.GetMethods(flags))
				{
					var attribute = method.GetCustomAttribute<CommandAttribute>();
					if (attribute != null)
					{
						s_Commands[attribute.Name] = new Command(attribute.Name, method);
					}
				}
			}
		}

		public static Command GetCommand(string inName)
		{
			Command command;
			// An unknown name returns null, because TryGetValue leaves the out value at its
			// default.
			s_Commands.TryGetValue(inName, out command);
			return command;
		}

		/// <summary>
		/// Runs the command with the typed arguments; missing trailing arguments take their defaults.
		/// </summary>
		public void Execute(List<string> inArgs)
		{
			int required = 0;
			foreach (ParameterInfo parameter in m_Parameters)
			{
				if (!parameter.HasDefaultValue)
					required++;
			}

			// With parameters (int a, int b = 2), one or two arguments are accepted, and the
			// warning reads "takes 1 to 2 arguments".
			if (inArgs.Count < required || inArgs.Count > m_Parameters.Length)
			{
				Debug.LogWarning("[Command] " + m_Name + " takes " + (required == m_Parameters.Length ? required.ToString() : required + " to " + m_Parameters.Length) + " arguments, got " + inArgs.Count + ".");
				return;
			}

			object[] values = new object[m_Parameters.Length];
			for (int i = 0; i < m_Parameters.Length; ++i)
			{
				ParameterInfo parameter = m_Parameters[i];
				if (i >= inArgs.Count)
				{
					values[i] = parameter.DefaultValue;
					continue;
				}

				try
				{
					// Enum names match regardless of case. Other types go through
					// Convert.ChangeType with the invariant culture, so "1.5" reads as a double
					// whatever the machine's locale.
					values[i] = parameter.ParameterType.IsEnum
						? Enum.Parse(parameter.ParameterType, inArgs[i], true)
						: Convert.ChangeType(inArgs[i], parameter.ParameterType, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					Debug.LogWarning("[Command] " + m_Name + ": cannot read '" + inArgs[i] + "' as " + parameter.ParameterType.Name + " for " + parameter.Name + ".");
					return;
				}
			}

			// A null target works because Parse collects only static methods.
			m_Method.Invoke(null, values);
		}
	}
}
