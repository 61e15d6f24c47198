/*
 * Thin logging wrappers over Unity's Debug class. Each method is marked Conditional on
 * DEVELOPMENT, so its calls, including the evaluation of their arguments, are removed from code
 * compiled without that symbol. DebuggerHidden and DebuggerStepThrough keep the debugger from
 * stopping inside these methods.
 */
using System.Diagnostics;
using System.Text;

using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Pelnono.Debugging
{
    public static class Log
    {
        /// <summary>
        /// Shared by every formatted overload and reset to length 0 before each use, so one buffer
        /// serves all messages.
        /// </summary>
        private static StringBuilder s_CachedStringBuilder = new StringBuilder(1024);

        [Conditional("DEVELOPMENT"), DebuggerHidden, DebuggerStepThrough]
        public static void Msg(string inMessage)
        {
            Debug.Log(inMessage);
        }

        [Conditional("DEVELOPMENT"), DebuggerHidden, DebuggerStepThrough]
        public static void Msg(string inMessage, params object[] inMessageParams)
        {
            s_CachedStringBuilder.Length = 0;
            // Uses composite format placeholders: Msg("{0}: {1}ms", "Load", 12) logs Load: 12ms.
            s_CachedStringBuilder.AppendFormat(inMessage, inMessageParams);
            Debug.Log(s_CachedStringBuilder.ToString());
        }

        [Conditional("DEVELOPMENT"), DebuggerHidden, DebuggerStepThrough]
        public static void Warn(string inMessage)
        {
            Debug.LogWarning(inMessage);
        }

        [Conditional("DEVELOPMENT"), DebuggerHidden, DebuggerStepThrough]
        public static void Warn(string inMessage, params object[] inMessageParams)
        {
            s_CachedStringBuilder.Length = 0;
            s_CachedStringBuilder.AppendFormat(inMessage, inMessageParams);
            Debug.LogWarning(s_CachedStringBuilder.ToString());
        }

        [Conditional("DEVELOPMENT"), DebuggerHidden, DebuggerStepThrough]
        public static void Error(string inMessage)
        {
            Debug.LogError(inMessage);
        }

        [Conditional("DEVELOPMENT"), DebuggerHidden, DebuggerStepThrough]
        public static void Error(string inMessage, params object[] inMessageParams)
        {
            s_CachedStringBuilder.Length = 0;
            s_CachedStringBuilder.AppendFormat(inMessage, inMessageParams);
            Debug.LogError(s_CachedStringBuilder.ToString());
        }
    }
}
