using System.Diagnostics;

namespace BRARIVIA.Rendering.Tools
{
    /// <summary>
    /// Says once per interval that the interval is over.
    /// </summary>
    public sealed class IntervalTimer
    {
        private readonly long intervalMs;
        private readonly bool restart;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        /// <param name="intervalMs">Length of the interval in milliseconds.</param>
        /// <param name="restart">Whether a new interval starts each time one is reported over.</param>
        public IntervalTimer(long intervalMs, bool restart)
        {
            this.intervalMs = intervalMs;
            this.restart = restart;
        }

        public bool IsTimeOver
        {
            get
            {
                if (stopwatch.ElapsedMilliseconds < intervalMs)
                    return false;
                if (restart)
                    stopwatch.Restart();
                return true;
            }
        }
    }
}
