using System.Diagnostics;

namespace LanraVia.Helper
{
    /// <summary>
    /// Stopwatch started on creation; PrintElapsed writes a text with the milliseconds since then to
    /// the debug output.
    /// </summary>
    public class MeasureElapsedTime
    {
        readonly Stopwatch _watch = Stopwatch.StartNew();

        public long ElapsedMilliseconds => _watch.ElapsedMilliseconds;

        public void PrintElapsed(string text)
        {
            Debug.WriteLine(text + " " + _watch.ElapsedMilliseconds + " ms");
        }
    }
}
