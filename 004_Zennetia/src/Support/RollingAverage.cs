/*
 * Keeps a time-stamped queue of values pulled from a sampler delegate and reports their mean over
 * a recent window. Create registers each instance in a static map keyed by sample interval. The
 * first instance for an interval starts a low-priority background thread that wakes every interval
 * and records a sample for all instances sharing that interval. Samples older than the retention
 * span are dropped on every record and every read. The map lock guards the map, each list's own
 * lock guards its members, and syncRoot guards one instance's queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zennetia.SyraLor.GeoStream;
using static Zennetia.SyraLor.GeoStream.GeoStreamSettings;
using Zennetia.SyraLor.Util;

namespace Support
{
	internal class RollingAverage
	{
		private struct Sample
		{
			public DateTime timestamp;
			public double value;
		}

		/// <summary>
		/// Holds one list per distinct sample interval. For example, two 1-second averages share
		/// one thread, while a 5-second average starts another.
		/// </summary>
		private static readonly Dictionary<TimeSpan, List<RollingAverage>> instancesByInterval;

		private readonly TimeSpan retention;
		private readonly Function<double> sampler;
		private readonly Queue<Sample> samples;
		private readonly object syncRoot = new object();
		private readonly TimeSpan sampleInterval;

		private RollingAverage(TimeSpan sampleInterval, TimeSpan retention,
		                                          Function<double> sampler)
		{
			this.sampleInterval = sampleInterval;
			this.retention = retention;
			this.sampler = sampler;
			samples = new Queue<Sample>();
		}

		static RollingAverage()
		{
			instancesByInterval = new Dictionary<TimeSpan, List<RollingAverage>>();
		}

		public static RollingAverage Create(TimeSpan sampleInterval,
		                                                                                  TimeSpan retention,
		                                                                                  Function<double>
		                                                                                  	sampler)
		{
			var average = new RollingAverage(sampleInterval,
			                                                                              retention,
			                                                                              sampler);
			average.Register();
			return average;
		}

		private void Register()
		{
			List<RollingAverage> instances;
			object dictionaryLock;
			// The thread is started while the map lock is held, so a concurrent Create with the
			// same interval finds the list and starts no second thread.
			Monitor.Enter(dictionaryLock = instancesByInterval);
			try
			{
				if (!instancesByInterval.TryGetValue(sampleInterval, out instances))
				{
					instances = new List<RollingAverage>();
					instancesByInterval.Add(sampleInterval,
					                                      instances);
					new Thread(RunSamplerThread) {Priority = ThreadPriority.Lowest, IsBackground = true}.Start();
				}
			}
			finally
			{
				Monitor.Exit(dictionaryLock);
			}
			List<RollingAverage> instancesLock;
			// The instance is added under the list's own lock, which RunSampler holds while
			// iterating, so the list never changes mid-enumeration.
			Monitor.Enter(instancesLock = instances);
			try
			{
				instances.Add(this);
			}
			finally
			{
				Monitor.Exit(instancesLock);
			}
		}

		private static void RunSampler(TimeSpan interval)
		{
			while (true)
			{
				// The thread sleeps before its first pass, so the first sample arrives about one
				// interval after the thread starts.
				Thread.Sleep(interval);
				List<RollingAverage> instances;
				lock (instancesByInterval)
				{
					if (!instancesByInterval.TryGetValue(interval, out instances))
						continue;
				}
				List<RollingAverage> instancesLock;
				Monitor.Enter(instancesLock = instances);
				try
				{
					foreach (var instance in instances)
					{
						// A failing sampler is logged and skipped, so the other instances and the
						// thread keep running.
						try
						{
							instance.RecordSample();
						}
						catch (Exception exception)
						{
							GeoStreamLog.LogException(exception);
						}
					}
				}
				finally
				{
					Monitor.Exit(instancesLock);
				}
			}
		}

		internal double ReadSample()
		{
			return sampler();
		}

		public void RecordSample()
		{
			RemoveExpiredSamples();
			// The sampler runs outside syncRoot, so a slow sampler does not block GetAverage, and
			// the timestamp is taken after it returns.
			double value = ReadSample();
			DateTime now = DateTime.Now;
			object lockObject;
			Monitor.Enter(lockObject = syncRoot);
			try
			{
				samples.Enqueue(new Sample
				                                          	{
				                                          		timestamp = now,
				                                          		value = value
				                                          	});
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		/// <summary>
		/// Counts only samples newer than now minus period, or every retained sample when period is
		/// null, and returns 0.0 unless more than one sample is retained. For example, values 2, 4
		/// and 9 recorded 3, 2 and 1 seconds ago, with a 2.5-second period, average to 6.5.
		/// </summary>
		public double GetAverage(TimeSpan? period = null)
		{
			RemoveExpiredSamples();
			var count = 0;
			var sum = 0.0;
			DateTime since;
			checked
			{
				since = (period.HasValue
				                                    	? (DateTime.Now - period.Value)
				                                    	: DateTime.MinValue);
			}
			double average;
			object lockObject;
			Monitor.Enter(lockObject = syncRoot);
			try
			{
				if (samples.Count > 1)
				{
					foreach (var sample in samples)
					{
						if (sample.timestamp > since)
						{
							sum += sample.value;
							count++;
						}
					}
				}
				average = (count == 0 ? 0.0 : sum/count);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			return average;
		}

		private void RemoveExpiredSamples()
		{
			DateTime cutoff;
			checked
			{
				cutoff = DateTime.Now - retention;
			}
			lock (syncRoot)
			{
				// Pops from the front only while the oldest sample is past the retention cutoff,
				// and stops at the first one that is not.
				while (samples.Count > 0 && samples.Peek().timestamp < cutoff)
				{
					samples.Dequeue();
				}
			}
		}

		private void RunSamplerThread()
		{
			RunSampler(sampleInterval);
		}
	}
}
