using System;
using Support;

namespace Zennetia.SyraLor.Traffic {
    /// <summary>
    /// Owns a native traffic store, created per instance and deleted at most once by Dispose or the
    /// finalizer.
    /// </summary>
    public abstract class TMCTrafficBase : ITrafficSource, INativeTrafficSource, IDisposable, IGenericTrafficSource
    {
        protected DateTime m_CreatedTime;
        /// <summary>
        /// The unmanaged traffic source.
        /// </summary>
        protected internal IntPtr native;
        /// <summary>
        /// True if the source has been disposed.
        /// </summary>
		private bool disposed = false;

        protected internal TMCTrafficBase() {
            // The base constructor runs before a subclass constructor body, so the store already
            // exists when a subclass fills it.
            native = NativeTrafficMethods.CreateRealTimeTrafficSource();
        }

        public DateTime CreatedTime {
            get { return m_CreatedTime; }
        }

        /// <summary>
        /// Handle to the unmanaged traffic source
        /// </summary>
        IntPtr INativeTrafficSource.UnmanagedSource { get { return native; } }

		private void Dispose(bool disposing) {
			// The flag stops the native store from being deleted twice.
			if (!this.disposed) {
                NativeTrafficMethods.DeleteRealTimeTrafficSource(native);
				this.disposed = true;
			}
		}

		public void Dispose() {
			Dispose(true);
			// After an explicit Dispose the finalizer is not needed and is suppressed.
			GC.SuppressFinalize(this);
		}

        ~TMCTrafficBase() {
			Dispose(false);
		}

        /// <summary>
        /// Finds speed for a given tmc and a specified date
        /// </summary>
        /// <param name="tmc">A string representing a TMC code</param>
        /// <param name="date">The date to use in the lookup</param>
        /// <returns>TrafficInfo if one was found, null otherwise</returns>
        public TrafficInfo GetTrafficInfo(string tmc, DateTime date) {
            IntPtr look = native;
            // Passes a null time zone for the lookup.
            return Traffic.GetTrafficSourceLinkSpeed(look, new[] { tmc }, date, null);
		}

        /// <summary>
        /// Finds speed for a given tmc and a specified date, interpreting the date using a TimeZone
        /// </summary>
        /// <param name="tmc">A string representing a TMC code</param>
        /// <param name="date">The date to use in the lookup</param>
        /// <param name="timeZone">The TimeZone the date represents</param>
        public TrafficInfo GetTrafficInfo(string tmc, DateTime date, TimeZone timeZone) {
            return Traffic.GetTrafficSourceLinkSpeed(native, new[] { tmc }, date, timeZone);
		}
    }
}
