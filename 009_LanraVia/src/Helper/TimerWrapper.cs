using System;
using System.Diagnostics;
using System.Threading;

namespace LanraVia.Helper
{
    /// <summary>A periodic timer (System.Threading.Timer) that the owner keeps and disposes.</summary>
    public class Timer : IDisposable
    {
        readonly System.Threading.Timer _timer;

        public Timer(System.Threading.TimerCallback callback, object state, int dueTime, int period)
        {
            _timer = new System.Threading.Timer(callback, state, dueTime, period);
        }

        public bool Change(int dueTime, int period) => _timer.Change(dueTime, period);

        public void Dispose() => _timer.Dispose();
    }

    /// <summary>A stopwatch started on construction.</summary>
    public class MeasureElapsedTime
    {
        readonly Stopwatch _watch = Stopwatch.StartNew();

        public long ElapsedMilliseconds => _watch.ElapsedMilliseconds;

        /// <summary>Writes the text and the elapsed time to the debug output.</summary>
        public void PrintElapsed(string text)
        {
            Debug.WriteLine($"{text} ({_watch.ElapsedMilliseconds} ms)");
        }
    }
}
