/*
 * Internal stopwatch contract that starts, stops and resets timing, and reports elapsed time in
 * three forms.
 */
using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Diagnostics
{
	[Unobfuscated]
	interface IStopwatch
	{

		void Start();
		void Stop();
		void Reset();

		bool IsRunning { get; }

		double ElapsedSeconds { get; }
		double ElapsedMilliseconds { get; }

        TimeSpan Elapsed { get; }
	}
}
