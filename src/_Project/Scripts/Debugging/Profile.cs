/*
 * Times a block of code: using (Profile.Time("Load")) { ... } starts a stopwatch and, on dispose,
 * logs the whole milliseconds elapsed.
 */
using System;
using System.Diagnostics;

namespace Pelnono.Debugging
{
    public static class Profile
    {
        private class Timer : IDisposable
        {
            Stopwatch m_Stopwatch;
            string m_Name;

            public Timer(string inName)
            {
                m_Name = inName;
                m_Stopwatch = Stopwatch.StartNew();
            }

            public void Dispose()
            {
                m_Stopwatch.Stop();
                // Log.Msg is compiled out without DEVELOPMENT, but the stopwatch still runs.
                Log.Msg("[Profile] {0}: {1}ms", m_Name, m_Stopwatch.ElapsedMilliseconds);
            }
        }

        public static IDisposable Time(string inName)
        {
            return new Timer(inName);
        }
    }
}
