/*
 * Answers travel cost and time lookups between indexed locations, either from full matrices
 * computed once or from single rows computed on demand by background threads. The cache keys each
 * row by source index and a start time rounded down to a 15-minute bucket. The first caller for a
 * key registers a PendingRow and enqueues the key, and later callers for that key wait on its
 * event. Worker threads, started by the cache constructor, dequeue keys and compute rows with or
 * without traffic, depending on whether the key carries a time. StoreRow then publishes each row
 * and releases its waiters, and Reset stops the workers with a flag and a signal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;

namespace Support
{
  /// <summary>
  /// Builds both matrices once, without traffic, at construction, so the time and mode arguments
  /// play no part in a lookup.
  /// </summary>
  internal class PrecomputedRouteCost : ITimeCostEstimator
  {
    private double[][] costMatrix;
    private double[][] timeMatrix;

    internal PrecomputedRouteCost(LocalRoute route)
    {
      route.CalculateCostAndTimeMatrixWithoutTraffic(
        out costMatrix, out timeMatrix);
    }

    double ITimeCostEstimator.EstimateCost(DateTime time,
                                           int fromIndex,
                                           int toIndex, EventKind kind,
                                           ToggleMode mode)
    {
      // Any kind other than Cost reads the time matrix.
      if (kind == EventKind.Cost)
      {
        return costMatrix[fromIndex][toIndex];
      }
      return timeMatrix[fromIndex][toIndex];
    }

    void ITimeCostEstimator.Reset()
    {
    }
  }

  /// <summary>
  /// Identifies one matrix row by source index and bucket time; Equals and GetHashCode both use the
  /// two values, so equal keys find the same Hashtable entry.
  /// </summary>
  internal class MatrixRowKey
  {
    private int row;
    private DateTime time;

    internal MatrixRowKey(int rowIndex, DateTime rowTime)
    {
      Row = rowIndex;
      Time = rowTime;
    }

    internal MatrixRowKey(int rowIndex)
    {
      Row = rowIndex;
      Time = RouteCostCache.UnsetTime;
    }

    internal int Row { get { return row; } set { row = value; } }

    internal DateTime Time { get { return time; } set { time = value; } }

    internal ToggleMode Mode
    {
      get
      {
        // Keys built without a time carry UnsetTime and report Inactive mode.
        if (Time == RouteCostCache.UnsetTime)
        {
          return ToggleMode.Inactive;
        }
        return ToggleMode.Active;
      }
    }

    public override int GetHashCode()
    {
      return Row.GetHashCode() * 7 + Time.GetHashCode() * 13;
    }

    public override bool Equals(object obj)
    {
      var other = (MatrixRowKey)obj;
      return other.Time == Time && other.Row == Row;
    }

    public override string ToString()
    {
      return string.Format("Row: {0}, Time: {1}", Row, Time);
    }
  }

  internal class MatrixRow
  {
    /// <summary>
    /// Both arrays are indexed by destination index.
    /// </summary>
    internal double[] costs;
    internal double[] times;
  }

  internal class PendingRow
  {
    private MatrixRow row;

    /// <summary>
    /// Starts unsignalled and is set by StoreRow after Row is assigned; being manual-reset, it
    /// stays open for every later waiter.
    /// </summary>
    private ManualResetEvent readyEvent = new ManualResetEvent(false);

    internal MatrixRow Row { get { return row; } set { row = value; } }

    internal ManualResetEvent Ready
    {
      get
      {
        return readyEvent;
      }
    }
  }

  internal class RouteCostCache : ITimeCostEstimator
  {
    internal Hashtable entries;

    private Queue<MatrixRowKey> pendingRequests = new Queue<MatrixRowKey>();

    object syncRoot = new object();

    private List<RouteCostWorker> workers = new List<RouteCostWorker>();

    internal AutoResetEvent workAvailable = new AutoResetEvent(false);

    internal RouteCostCache(LocalRoute route, int workerCount)
    {
      entries = new Hashtable();

      for (var i = 0; i < workerCount; i++)
      {
        workers.Add(new RouteCostWorker(route, this));
      }
    }

    private static readonly TimeSpan BucketSize = new TimeSpan(0, 15, 0);

    internal static readonly DateTime UnsetTime = DateTime.MinValue;

    internal Queue<MatrixRowKey> PendingRequests { get { return pendingRequests; } }

    /// <summary>
    /// Rounds down to the bucket and keeps Kind, so 10:37:20 becomes 10:30:00. UnsetTime has zero
    /// ticks and stays unchanged, so Inactive keys still report Inactive mode.
    /// </summary>
    internal DateTime TruncateToBucket(DateTime time)
    {
      return new DateTime(time.Ticks - time.Ticks%BucketSize.Ticks, time.Kind);
    }

    double ITimeCostEstimator.EstimateCost(DateTime time, int fromIndex,
                                           int toIndex, EventKind kind, ToggleMode mode)
    {
      // In Inactive mode (no timed traffic) the time is dropped, so every request for a row
      // shares one key.
      if (mode == ToggleMode.Inactive)
      {
        time = UnsetTime;
      }

      var bucket = TruncateToBucket(time);
      PendingRow pending;
      var key = new MatrixRowKey(fromIndex, bucket);
      MatrixRow row;
      if (!entries.ContainsKey(key))
      {
        lock (syncRoot)
        {
          // Rechecking inside the lock means that when two callers race on a new key, only one
          // creates and enqueues it, and the other reuses its PendingRow.
          if (!entries.ContainsKey(key))
          {
            pending = new PendingRow();
            entries.Add(key, pending);
            EnqueueRequest(key);
          }
          else
          {
            pending = (PendingRow) entries[key];
          }
        }
      }
      else
      {
        pending = (PendingRow) entries[key];
      }
      // Waits only while no worker has stored the row yet.
      if (pending.Row == null)
      {
        pending.Ready.WaitOne();
      }
      row = pending.Row;

      if (kind == EventKind.Cost)
      {
        return row.costs[toIndex];
      }
      return row.times[toIndex];
    }

    internal void StoreRow(MatrixRowKey key, MatrixRow row)
    {
      // Row is assigned before the event is set, so woken waiters read a filled row.
      lock (syncRoot)
      {
        ((PendingRow) entries[key]).Row = row;
        ((PendingRow) entries[key]).Ready.Set();
      }
    }

    internal void EnqueueRequest(MatrixRowKey key)
    {
      lock (pendingRequests)
      {
        MatrixRowKey request;
        request = key;
        pendingRequests.Enqueue(request);
        workAvailable.Set();
      }
    }

    /// <summary>
    /// Each flag is paired with a Set. Because the AutoResetEvent wakes one waiting thread per Set,
    /// a stopping worker signals again in Run.
    /// </summary>
    void ITimeCostEstimator.Reset()
    {
      foreach (var worker in workers)
      {
        worker.Terminated = true;
        workAvailable.Set();
      }
    }
  }

  internal class RouteCostWorker
  {
    private LocalRoute route;

    private Thread thread;

    private RouteCostCache cache;

    private bool terminated;

    public RouteCostWorker(LocalRoute sourceRoute, RouteCostCache owner)
    {
      cache = owner;
      CopyRoute(sourceRoute, out route);

      thread = GBThread.CreateThread(Run, Repository.CurrentThreadRepository, "RouteCostWorker", ThreadPriority.Normal);
      thread.Start();
    }

    internal bool Terminated { get { return terminated; } set { terminated = value; } }

    private void CopyRoute(LocalRoute source, out LocalRoute target)
    {
      target = source;
    }

    /// <summary>
    /// Takes a key under the queue lock and sleeps on workAvailable while the queue is empty.
    /// Otherwise it computes and stores the row outside the lock, and it checks Terminated before
    /// each round.
    /// </summary>
    private void Run()
    {
      while (true)
      {
        if (Terminated)
        {
          // Passes the wake-up on, so another waiting worker also runs and sees its own flag.
          cache.workAvailable.Set();
          return;
        }
        MatrixRowKey request = null;
        bool hasWork;
        MatrixRow row;
        lock (cache.PendingRequests)
        {
          hasWork = cache.PendingRequests.Count > 0;
          if (hasWork)
          {
            request = cache.PendingRequests.Dequeue();
          }
        }
        if (!hasWork)
        {
          cache.workAvailable.WaitOne();
          continue;
        }
        row = ComputeRow(request);
        cache.StoreRow(request, row);
      }
    }

    private MatrixRow ComputeRow(MatrixRowKey request)
    {
      var row = new MatrixRow();

      // Keys with a bucket time get a row computed at that time; keys with UnsetTime get the
      // traffic-free row.
      if (request.Mode == ToggleMode.Active)
      {
        route.CalculateMatrixRowAtTime(out row.costs, out row.times, request.Time, request.Row);
      }
      else
      {
        route.CalculateMatrixRowWithoutTraffic(out row.costs, out row.times, request.Row);
      }
      return row;
    }
  }
}
