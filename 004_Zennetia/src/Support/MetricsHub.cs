/*
 * Collects metric values under named buckets as counters, gauges and timers, each created on first
 * use and kept in a dictionary guarded by its own ReaderWriterLock. The static constructor hands
 * four delegates to NativeCallbacks, and these route incoming values through GetCounter, GetGauge
 * and GetTimer into the matching bucket object. Each bucket object is built by a small factory
 * that remembers the bucket name. Every recorded value ends in RaiseRecorded, which passes the
 * bucket name and value to each handler subscribed to Recorded.
 */
namespace Support
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    internal static class MetricsHub
    {
        /// <summary>
        /// Timeout in milliseconds for every acquire and upgrade; when it expires, ReaderWriterLock
        /// throws ApplicationException instead of waiting further.
        /// </summary>
        private const int LockTimeout = 1000;
        private static readonly List<Action<string, long>> recordedHandlers;
        private static readonly ReaderWriterLock handlersLock;
        private static readonly ReaderWriterLock gaugesLock;
        private static readonly ReaderWriterLock timersLock;
        private static readonly ReaderWriterLock countersLock;
        private static readonly Dictionary<string, Gauge>
            gauges;

        private static readonly Dictionary<string, Timer>
            timers;

        private static readonly Dictionary<string, Counter>
            counters;


        /// <summary>
        /// These four delegates are kept in static fields, so the instances given to
        /// NativeCallbacks stay referenced by this class.
        /// </summary>
        private static readonly ValueHandler timerCallback;
        private static readonly ValueHandler gaugeCallback;
        private static readonly CountHandler incrementCallback;
        private static readonly CountHandler decrementCallback;

        static MetricsHub()
        {
            recordedHandlers = new List<Action<string, long>>();
            handlersLock = new ReaderWriterLock();
            gaugesLock = new ReaderWriterLock();
            timersLock = new ReaderWriterLock();
            countersLock = new ReaderWriterLock();
            gauges = new Dictionary<string, Gauge>();
            timers = new Dictionary<string, Timer>();
            counters = new Dictionary<string, Counter>();
            // The delegate fields are assigned before registration, so NativeCallbacks receives
            // these same stored instances.
            incrementCallback = OnCounterIncrement;
            decrementCallback = OnCounterDecrement;
            timerCallback = OnTimerValue;
            gaugeCallback = OnGaugeValue;
            NativeCallbacks.SetCounterIncrementCallback(incrementCallback);
            NativeCallbacks.SetCounterDecrementCallback(decrementCallback);
            NativeCallbacks.SetGaugeCallback(gaugeCallback);
            NativeCallbacks.SetTimerCallback(timerCallback);
        }

        /// <summary>
        /// Subscribing and unsubscribing take the writer lock, so the list never changes while
        /// RaiseRecorded walks it under the reader lock; removing a handler that is not in the list
        /// does nothing.
        /// </summary>
        public static event Action<string, long> Recorded
        {
            add
            {
                handlersLock.AcquireWriterLock(LockTimeout);
                try { recordedHandlers.Add(value); }
                finally { handlersLock.ReleaseWriterLock(); }
            }
            remove
            {
                handlersLock.AcquireWriterLock(LockTimeout);
                try { recordedHandlers.Remove(value); }
                finally { handlersLock.ReleaseWriterLock(); }
            }
        }

        /// <summary>
        /// An increment from NativeCallbacks raises the bucket's count by one, and a decrement
        /// lowers it by one.
        /// </summary>
        private static void OnCounterIncrement(string bucket)
        {
            GetCounter(bucket).Start();
        }

        private static void OnCounterDecrement(string bucket)
        {
            GetCounter(bucket).Stop();
        }

        private static void OnGaugeValue(string bucket, long value)
        {
            GetGauge(bucket).Receive(
                value);
        }

        /// <summary>
        /// GetTimer returns the interface, and Record exists only on the Timer class, hence the
        /// cast.
        /// </summary>
        private static void OnTimerValue(string bucket, long value)
        {
            ((Timer)
             GetTimer(bucket)).Record(
                value);
        }

        /// <summary>
        /// Handlers run one by one while the reader lock is held; if one throws, the rest are
        /// skipped and the exception reaches the code that recorded the value.
        /// </summary>
        private static void RaiseRecorded(string bucket, long value)
        {
            handlersLock.AcquireReaderLock(LockTimeout);
            try
            {
                foreach (var handler in recordedHandlers)
                {
                    handler(bucket, value);
                }
            }
            finally
            {
                handlersLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Double-checked creation: a hit returns under the reader lock alone. UpgradeToWriterLock
        /// can briefly give up the reader lock, so a second thread may add the same name in that
        /// gap; the second lookup catches this. If two threads both miss on "db", only the first to
        /// upgrade creates it. ReleaseLock frees whichever lock is held after the upgrade.
        /// </summary>
        private static T GetOrCreate<T>(string name, ReaderWriterLock rwLock, IDictionary<string, T> items, Func<T> create)
        {
            rwLock.AcquireReaderLock(LockTimeout);
            try
            {
                T existing;
                if (items.TryGetValue(name, out existing)) return existing;

                rwLock.UpgradeToWriterLock(LockTimeout);
                if (items.TryGetValue(name, out existing)) return existing;

                // The assignment expression yields the stored value, so the new object is both
                // cached and returned.
                return items[name] = create();
            }
            finally { rwLock.ReleaseLock(); }
        }

        /// <summary>
        /// A new factory is made on every call, even on a hit; it only lives on when create runs
        /// and the new Timer keeps its OnRecord as the callback.
        /// </summary>
        public static ICallbackRegistrar GetTimer(string bucket)
        {
            var factory = new TimerFactory();
            factory.bucket = bucket;
            return GetOrCreate<Timer>(factory.bucket, timersLock, timers, factory.CreateTimer);
        }

        public static IRunnable GetCounter(string bucket)
        {
            var factory = new CounterFactory();
            factory.bucket = bucket;
            return GetOrCreate<Counter>(factory.bucket, countersLock, counters, factory.CreateCounter);
        }

        public static ILongReceiver GetGauge(string bucket)
        {
            var factory = new GaugeFactory();
            factory.bucket = bucket;
            return GetOrCreate<Gauge>(factory.bucket, gaugesLock, gauges, factory.CreateGauge);
        }

        public delegate void ValueHandler(string bucket, long value);
        public delegate void CountHandler(string bucket);

        /// <summary>
        /// Receive atomically stores the latest value, then forwards it to the bucket's callback.
        /// </summary>
        private class Gauge : ILongReceiver
        {
            private readonly Action<long> callback;
            private long lastValue;

            public Gauge(Action<long> onRecord)
            {
                callback = onRecord;
            }

            public void Receive(long value)
            {
                Interlocked.Exchange(ref lastValue, value);
                callback(value);
            }
        }

        /// <summary>
        /// RegisterCallback runs the action synchronously and reports Stopwatch elapsed time as
        /// TimeSpan ticks of 100 ns each; if the action throws, nothing is recorded. Record passes
        /// given ticks through unchanged.
        /// </summary>
        private class Timer : ICallbackRegistrar
        {
            private readonly Action<long> callback;

            public Timer(Action<long> onRecord)
            {
                callback = onRecord;
            }

            public void RegisterCallback(Action action)
            {
                var stopwatch = Stopwatch.StartNew();
                action();
                callback(stopwatch.Elapsed.Ticks);
            }

            public void Record(long ticks)
            {
                callback(ticks);
            }
        }

        /// <summary>
        /// Start and Stop atomically adjust the count and report the new total, not the change:
        /// Start, Start, Stop reports 1, 2, 1, and a Stop before any Start reports -1.
        /// </summary>
        private class Counter : IRunnable
        {
            private readonly Action<long> callback;
            private long count;

            public Counter(Action<long> onRecord)
            {
                callback = onRecord;
            }

            public void Start()
            {
                callback(Interlocked.Increment(ref count));
            }

            public void Stop()
            {
                callback(Interlocked.Decrement(ref count));
            }
        }

        /// <summary>
        /// The bucket field is set by GetGauge right after construction and read only when a value
        /// is recorded.
        /// </summary>
        private sealed class GaugeFactory
        {
            public string bucket;

            public GaugeFactory()
            {
            }

            public Gauge CreateGauge()
            {
                return new Gauge(OnGaugeRecord);
            }

            public void OnGaugeRecord(long value)
            {
                RaiseRecorded(bucket, value);
            }
        }

        private sealed class TimerFactory
        {
            public string bucket;

            public TimerFactory()
            {
            }

            public Timer CreateTimer()
            {
                return new Timer(OnRecord);
            }

            public void OnRecord(long value)
            {
                RaiseRecorded(bucket, value);
            }
        }

        private sealed class CounterFactory
        {
            public string bucket;

            public CounterFactory()
            {
            }

            public Counter CreateCounter()
            {
                return new Counter(OnCounterRecord);
            }

            public void OnCounterRecord(long value)
            {
                RaiseRecorded(bucket, value);
            }
        }
    }
}
