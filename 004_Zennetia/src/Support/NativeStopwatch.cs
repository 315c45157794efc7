using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Diagnostics;

namespace Support
{
	/// <summary>
	/// Provides a simple Stopwatch object for checking performance of
	/// sections of code.
	/// </summary>
	internal class NativeStopwatch : IStopwatch
	{
		private const string KERNEL32 = "kernel32.dll";
		private readonly long ticksPerSecond;
		private long startTime;
		private double elapsed;

		[DllImport(KERNEL32, EntryPoint = "QueryPerformanceCounter", SetLastError = true)]
		private static extern bool QueryPerformanceCounter(out long code);

		[DllImport(KERNEL32, EntryPoint = "QueryPerformanceFrequency")]
		private static extern bool QueryPerformanceFrequency(out long code);

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public NativeStopwatch()
		{
			QueryPerformanceFrequency(out ticksPerSecond);
		}

		/// <summary>
		/// Starts the stopwatch. This does not reset the count.
		/// </summary>
		/// <seealso cref="Reset" />
		public void Start()
		{
			// Only the start mark is replaced and the elapsed total is left alone, so several
			// Start/Stop pairs accumulate.
			QueryPerformanceCounter(out startTime);
		}

		/// <summary>
		/// Stops the stopwatch and adds the current elapsed time to the total
		/// elapsed time.
		/// </summary>
		/// <seealso cref="Start" />
		public void Stop()
		{
			long now;
			QueryPerformanceCounter(out now);
			// Ticks are converted to seconds using the frequency read in the constructor. For
			// example, 3,000,000 ticks at 10,000,000 ticks per second adds 0.3 s. A negative
			// difference counts as zero.
			elapsed += Math.Max(0, now - startTime) / (double)ticksPerSecond;
			// A zero start mark means "not running", and IsRunning depends on it, so Stop and
			// Reset must both clear it.
			startTime = 0;
		}

		/// <summary>
		/// Resets the elapsed time.
		/// </summary>
		public void Reset()
		{
			startTime = 0;
			elapsed = 0;
		}

		/// <summary>
		/// Returns if the stopwatch is currently counting.
		/// </summary>
		public bool IsRunning { get { return startTime != 0; } }

		/// <summary>
		/// Returns the number of elapsed seconds since the last reset.
		/// </summary>
		/// <seealso cref="Reset" />
		/// <seealso cref="ElapsedMilliseconds" />
		public double ElapsedSeconds { get { return elapsed; } }

		/// <summary>
		/// Gets the elapsed milliseconds since the last reset.
		/// </summary>
		/// <seealso cref="Reset" />
		/// <seealso cref="ElapsedSeconds" />
		public double ElapsedMilliseconds { get { return elapsed * 1000; } }

		/// <summary>
		/// Gets the elapsed time since the last reset.
		/// </summary>
		public TimeSpan Elapsed { get { return TimeSpan.FromSeconds(elapsed); } }
	}
}
