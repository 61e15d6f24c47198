/*
 * Holds the static alias table that command parsing reads, plus the built-in framerate, alias and
 * unalias console commands, which are registered through the Command attribute. Preserve keeps
 * Unity's code stripping from removing these methods, which nothing in this code calls directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;
using UnityObject = UnityEngine.Object;

namespace Pelnono.Debugging.Internal
{
    public static class DefaultCommands
    {
        /// <summary>
        /// Keyed by the word typed first on a line; the value is the text that word expands to. The
        /// table is static, so it is shared by every console.
        /// </summary>
        private static Dictionary<string, string> s_Aliases = new Dictionary<string, string>();

        public static bool GetAlias(string inCommand, out string outCommand)
        {
            return s_Aliases.TryGetValue(inCommand, out outCommand);
        }

        public static void CreateAlias(string inCommand, string inAlias)
        {
            s_Aliases[inCommand] = inAlias;
        }

        public static void ClearAlias(string inCommand)
        {
            s_Aliases.Remove(inCommand);
        }

        [Command("framerate", "Sets the desired framerate")]
        [Preserve]
        private static void SetFramerate(int framerate = -1)
        {
            // The default of -1 asks Unity for the platform's default rate. FramerateCounter
            // treats any target of zero or below as 30.
            Application.targetFrameRate = framerate;
        }

        [Command("alias", "Sets an alias for the given command")]
        [Preserve]
        private static void SetAlias(string alias, string command)
        {
            CreateAlias(alias, command);
        }

        [Command("unalias", "Clears the alias.")]
        [Preserve]
        private static void SetAlias(string alias)
        {
            ClearAlias(alias);
        }
    }
}
