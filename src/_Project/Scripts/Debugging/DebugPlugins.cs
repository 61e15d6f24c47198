using System;

namespace Pelnono.Debugging
{
    /// <summary>
    /// A collection of debug plugin calls.
    /// </summary>
    public static class DebugPlugins
    {
        /// <summary>
        /// Passing false reads the current estimate without forcing a collection first.
        /// </summary>
        private static int PelnonoDebugging_GetUsedMemorySize()
        {
            return (int) GC.GetTotalMemory(false);
        }

        /// <summary>
        /// Returns the memory reported to be used by the application.
        /// </summary>
        public static float GetUsedMemorySize()
        {
            // Converts bytes to megabytes (1048576 = 1024 * 1024), so 2097152 bytes reports 2.0.
            return (PelnonoDebugging_GetUsedMemorySize() / 1048576f);
        }
    }
}
