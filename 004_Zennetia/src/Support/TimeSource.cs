using System;
using System.Runtime.InteropServices;
namespace Support
{
    internal class TimeSource
    {
        #region Static utility methods

        /// <summary>
        /// Decided once in the static constructor, so a failed probe is never retried.
        /// </summary>
        private static readonly Boolean timeGetTimeAvailable;

        static TimeSource()
        {
            // Attempt to call timeGetTime
            try
            {
                // The probe throws if winmm or the entry point cannot be loaded, which selects the
                // fallback below.
                TimeGetTime();

                // If we succeed, it works
                timeGetTimeAvailable = true;
            }
            catch
            {
                timeGetTimeAvailable = false;
            }
        }

        /// <summary>
        /// Returns the time as reported by the underlying windows function 'timeGetTime'
        /// </summary>
        /// <returns></returns>
        public static UInt32 GetTimeMilliseconds()
        {
            // The fallback uses local wall-clock time, so it can jump on clock or time zone
            // changes.
            if(!timeGetTimeAvailable)
            {
                // ticks are in 100s of nanoseconds 
                // We want milliseconds
                return (UInt32)(DateTime.Now.Ticks / 10000);
            }
            else
                return TimeGetTime();
        }

        [DllImport("winmm", EntryPoint="timeGetTime")]
        private static extern UInt32 TimeGetTime();

        #endregion
    }
}
