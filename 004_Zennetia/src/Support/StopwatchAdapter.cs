/*
 * Wraps System.Diagnostics.Stopwatch behind the IStopwatch interface, passing start, stop, reset
 * and the running state straight through and exposing elapsed time as seconds, milliseconds or a
 * TimeSpan.
 */
using System.Diagnostics;
using Zennetia.SyraLor.Diagnostics;

namespace Support
{
    internal class StopwatchAdapter : IStopwatch
    {
        readonly Stopwatch stopwatch = new Stopwatch();

        #region IStopwatch Members

        public void Start()
        {
            stopwatch.Start();
        }

        public void Stop()
        {
            stopwatch.Stop();
        }

        public void Reset()
        {
            stopwatch.Reset();
        }

        public bool IsRunning { get { return stopwatch.IsRunning; } }
        /// <summary>
        /// Built from whole milliseconds, so the resolution is 1 ms: 1534 ms gives 1.534.
        /// </summary>
        public double ElapsedSeconds { get { return stopwatch.ElapsedMilliseconds / 1000.0; } }
        public double ElapsedMilliseconds { get { return stopwatch.ElapsedMilliseconds; } }
        public System.TimeSpan Elapsed { get { return stopwatch.Elapsed; } }

        #endregion
    }
}
