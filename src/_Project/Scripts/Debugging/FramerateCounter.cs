using System.Diagnostics;

namespace Pelnono.Debugging
{
    /// <summary>
    /// Counter that uses stopwatch to calculate framerates and frame times.
    /// </summary>
    public class FramerateCounter
    {
        /// <summary>
        /// One interval's averaged frame statistics, pushed roughly once per second.
        /// </summary>
        public struct Entry
        {
            public int FramesPerSecond;
            public float AvgMillisecs;
            public float PercentOfDesired;
            public int Desired;
        }

        /// <summary>
        /// Callback for new entries in history.
        /// </summary>
        public delegate void OnNewEntryDelegate(ref Entry inEntry);

        /// <summary>
        /// Used as an upper limit for measurement (effectively as a lower limit on averages).
        /// We don't care if it's less.
        /// </summary>
        private const int EXPECTED_FRAMERATE = 30;

        /// <summary>
        /// Maximum allowed ticks between measurements.
        /// </summary>
        private readonly long m_MaxAllowedTicks;

        /// <summary>
        /// Maximum allowed history length.
        /// </summary>
        private readonly int m_MaxHistoryLength;

        /// <summary>
        /// Current stopwatch.
        /// </summary>
        private Stopwatch m_Stopwatch;

        /// <summary>
        /// Number of ticks so far.
        /// </summary>
        private int m_Ticks;

        /// <summary>
        /// Stat history.
        /// </summary>
        private Entry[] m_History;

        /// <summary>
        /// Number of entries in the history.
        /// </summary>
        private int m_HistoryCount;

        /// <summary>
        /// Callback for new entries.
        /// </summary>
        public OnNewEntryDelegate OnNewEntry;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FramerateCounter(int inHistoryLength)
        {
            // Stopwatch.Frequency is ticks per second, so an entry is produced after at least one
            // second of wall-clock time.
            m_MaxAllowedTicks = Stopwatch.Frequency;
            m_MaxHistoryLength = inHistoryLength;
            m_History = new Entry[m_MaxHistoryLength];

            m_Stopwatch = new Stopwatch();
            RestartEntry();
        }

        /// <summary>
        /// Ticks the counter, creating an entry if a second has passed.
        /// </summary>
        public void Tick()
        {
            ++m_Ticks;

            if (m_Stopwatch.ElapsedTicks >= m_MaxAllowedTicks)
            {
                PushEntry();
                RestartEntry();
            }
        }

        /// <summary>
        /// Pushes a stat.
        /// </summary>
        private void PushEntry()
        {
            // inHistoryLength must be at least 1, since the newest entry always goes to index
            // m_HistoryCount - 1. When the history is full, entries shift left: with length 3,
            // [A,B,C] becomes [B,C,C], and the new entry overwrites the last slot.
            if (m_HistoryCount == m_MaxHistoryLength)
            {
                for (int i = 0; i < m_MaxHistoryLength - 1; ++i)
                    m_History[i] = m_History[i + 1];
            }
            else
                ++m_HistoryCount;

            // A target of zero or below means no explicit target. Falling back to 30 keeps the
            // ratio meaningful and avoids dividing by zero.
            int desiredFramerate = UnityEngine.Application.targetFrameRate;
            if (desiredFramerate <= 0)
                desiredFramerate = EXPECTED_FRAMERATE;

            // Example: 1.02 s elapsed over 51 ticks gives 20 ms per frame and 50 fps.
            float framesMillisec = CalculateFrameMS(m_Stopwatch, m_Ticks);
            int fps = CalculateFPS(framesMillisec);

            m_History[m_HistoryCount - 1].AvgMillisecs = framesMillisec;
            m_History[m_HistoryCount - 1].FramesPerSecond = fps;
            // This is a ratio, not a percentage: 45 fps against a target of 60 gives 0.75.
            m_History[m_HistoryCount - 1].PercentOfDesired = (float) fps / (float) desiredFramerate;
            m_History[m_HistoryCount - 1].Desired = desiredFramerate;

            // The entry is passed by ref into the history array, so changes a handler makes
            // persist in the stored entry.
            if (OnNewEntry != null)
                OnNewEntry(ref m_History[m_HistoryCount - 1]);
        }

        /// <summary>
        /// Restarts the internal timer/ticks.
        /// </summary>
        private void RestartEntry()
        {
            // Elapsed time and the frame count restart together, so the next average covers only
            // the new interval.
            m_Stopwatch.Reset();
            m_Stopwatch.Start();
            m_Ticks = 0;
        }

        private static float CalculateFrameMS(Stopwatch inStopwatch, int inTicks)
        {
            // inTicks is at least 1 here, because Tick increments before it can push.
            return (1000f * inStopwatch.ElapsedTicks) / (float) Stopwatch.Frequency / (float) inTicks;
        }

        private static int CalculateFPS(float inMSPerFrame)
        {
            // The cast truncates toward zero, so 16.9 ms gives 59 fps.
            return (int) (1000f / inMSPerFrame);
        }
    }
}
