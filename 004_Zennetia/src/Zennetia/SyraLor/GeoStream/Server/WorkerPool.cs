/*
 * Runs tasks through per-type worker pools: each pool starts a task at once while it has fewer
 * active tasks than its limit, and otherwise parks it in a bounded foreground heap or an unbounded
 * background heap. When a task is released its slot passes to the next foreground task, or to a
 * background task if the foreground heap is empty. The static side maps each WorkerPoolType to its
 * pool and tracks every submitted task by RequestKey under staticAccessObject. Each pool guards
 * its own lists with lockObject, and exposes RollingAverage counters that read its live state for
 * monitoring and for estimating when a new task could start.
 */
using System;
using System.Collections.Generic;
using Support;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.GeoStream.Server
{
    public class WorkerPool
    {
        /// <summary>
        /// Filled by the static constructor with one pool per configured type; later reads look up
        /// a pool by the task's WorkerPoolType.
        /// </summary>
        private static readonly Dictionary<WorkerPoolType, WorkerPool> queues =
            new Dictionary<WorkerPoolType, WorkerPool>();

        /// <summary>
        /// Maps RequestKey to the task across all pools, so TryAddTask can reject a second
        /// submission of the same request until RemoveTask drops the key.
        /// </summary>
        private static readonly Dictionary<string, IWorkerPoolTask> taskHashes = new Dictionary<string, IWorkerPoolTask>();

        /// <summary>
        /// Guards the two static dictionaries; callers that also take a pool's lockObject always
        /// take this one first.
        /// </summary>
        private static readonly object staticAccessObject = new object();

        /// <summary>
        /// Per-pool lock guarding activeTasks and both heaps.
        /// </summary>
        private readonly object lockObject = new object();

        internal readonly RollingAverage MaxQueueTime;
        internal readonly RollingAverage MaxActiveTaskTime;
        internal readonly RollingAverage MaxBackgroundQueueTime;

        internal readonly RollingAverage TotalQueueTime;
        internal readonly RollingAverage TotalBackgroundQueueTime;
        internal readonly RollingAverage TotalActiveTaskTime;

        internal readonly RollingAverage AverageActiveTaskTime;
        internal readonly RollingAverage AverageQueueTime;

        internal readonly RollingAverage TimeToStartNewTask;

        internal readonly RollingAverage ActiveAvailableSlots;
        internal readonly RollingAverage QueueAvailableSlots;
        internal readonly RollingAverage ActiveTaskCount;
        internal readonly RollingAverage QueuedTaskCount;

        private readonly List<IWorkerPoolTask> activeTasks = new List<IWorkerPoolTask>();
        private readonly Heap<IWorkerPoolTask> mainQueue = new Heap<IWorkerPoolTask>();
        private readonly Heap<IWorkerPoolTask> backgroundQueue = new Heap<IWorkerPoolTask>();

        internal static readonly TimeSpan ShortWindow = TimeSpan.FromSeconds(5);
        internal static readonly TimeSpan LongWindow = TimeSpan.FromMinutes(15);

        private string name;

        private int maxQueueSize;
        private int maxActiveTasks;

        private const int MaxCpuWait = 16;
        private const int MaxCpuWorkMultiplier = 10;
        [ThreadStatic] public static IWorkerPoolTask CurrentTask;

        static WorkerPool()
        {
            // Throws if the variable is missing or not an integer, which fails the type
            // initializer and so every use of WorkerPool.
            int processorCount = int.Parse(Environment.GetEnvironmentVariable("NUMBER_OF_PROCESSORS"));

            // Ensure we have enough space for all processors, so each request has a chance
            var maxCpuWork = Math.Max(4, processorCount);

            // With 2 processors the work-intensive default is max(4, 2) = 4 active tasks; with 8
            // it is 8. The wait-intensive pool defaults to 16 regardless of processor count.
            var maxActiveTasksWorkIntesive = GetActiveTasksSetting(WorkerPoolType.WorkIntensive, maxCpuWork);
            var maxActiveTasksWaitIntesive = GetActiveTasksSetting(WorkerPoolType.WaitIntensive, MaxCpuWait);

            // Both pools default to a main queue of 10 tasks unless a setting overrides it.
            var maxQueueSizeWorkIntesive = GetMaxQueueSizeSetting(WorkerPoolType.WorkIntensive, MaxCpuWorkMultiplier);
            var maxQueueSizeWaitIntesive = GetMaxQueueSizeSetting(WorkerPoolType.WaitIntensive, MaxCpuWorkMultiplier);

            CreateQueue(WorkerPoolType.WorkIntensive, maxActiveTasksWorkIntesive, maxQueueSizeWorkIntesive);
            CreateQueue(WorkerPoolType.WaitIntensive, maxActiveTasksWaitIntesive, maxQueueSizeWaitIntesive);
        }

        private static int GetMaxQueueSizeSetting(WorkerPoolType type, int maxQueueSize)
        {
            return GetSetting(GeoStreamSettings.WorkerPoolMaxQueuesById, type, maxQueueSize);
        }

        private static int GetActiveTasksSetting(WorkerPoolType type, int activeTasks)
        {
            return GetSetting(GeoStreamSettings.WorkerPoolActiveTasksById, type, activeTasks);
        }

        private static int GetSetting(Dictionary<string, int> settings, WorkerPoolType type, int defaultValue)
        {
            int value;

            // Settings are keyed by the enum member's name, so an entry must match the
            // WorkerPoolType name exactly; a missing key falls back to the default.
            if (!settings.TryGetValue(type.ToString(), out value))
            {
                value = defaultValue;
            }

            return value;
        }

        private static void CreateQueue(WorkerPoolType type, int maxActiveTasks, int maxQueueSize)
        {
            queues[type] = new WorkerPool(type.ToString(), maxActiveTasks, maxQueueSize);
        }

        public static int GetQueueSize(WorkerPoolType type)
        {
            // Returns the configured queue limit, not the number of tasks currently queued.
            return queues[type].MaxQueueSize;
        }

        public static void AddTask(IWorkerPoolTask task)
        {
            lock (staticAccessObject)
            {
                // If the pool is full and its queue is at its limit, this throws
                // GeoStreamServerBusyException before the next line runs, so a rejected task is
                // never recorded in taskHashes.
                queues[task.WorkerPoolType].AddTask(task, QueueOverflowMode.Standard, QueueKind.Foreground);
                // A later task with the same RequestKey overwrites this entry.
                taskHashes[task.RequestKey] = task;
            }
        }

        internal static bool TryAddTask(IWorkerPoolTask task)
        {
            lock (staticAccessObject)
            {
                // The check and the add happen under one lock, so two threads cannot both pass it
                // for the same key; the nested lock in AddTask is allowed because C# locks are
                // reentrant.
                if (taskHashes.ContainsKey(task.RequestKey))
                {
                    return false;
                }

                AddTask(task);
                return true;
            }
        }

        public static void AddBackgroundTask(IWorkerPoolTask task)
        {
            lock (staticAccessObject)
            {
                queues[task.WorkerPoolType].AddTask(task, QueueOverflowMode.Standard, QueueKind.Background);
                taskHashes[task.RequestKey] = task;
            }
        }

        public static void RemoveTask(IWorkerPoolTask task)
        {
            lock (staticAccessObject)
            {
                // Frees the task's active slot, which may immediately start the next queued task,
                // before the key is forgotten.
                queues[task.WorkerPoolType].ReleaseTask(task);
                taskHashes.Remove(task.RequestKey);
            }
        }

        public static void DoForCurrentTask(Action<IWorkerPoolTask> action)
        {
            // CurrentTask is thread-static, so this sees only the task assigned on the calling
            // thread and does nothing when it is null.
            if (CurrentTask != null)
            {
                action(CurrentTask);
            }
        }

        internal static void AbortQueuedTask(IWorkerPoolTask task)
        {
            WorkerPool queue;

            // The static lock is held only to look up the pool; the failure itself runs under the
            // pool's own lock and then outside any lock.
            lock (staticAccessObject)
            {
                queue = queues[task.WorkerPoolType];
            }

            queue.FailTimedOutTask(task);
        }

        internal static TimeSpan GetMaxQueueTime(WorkerPoolType type)
        {
            lock (staticAccessObject)
            {
                return queues[type].GetMaxQueueTime();
            }
        }

        internal static void RequeueTask(IWorkerPoolTask task, WorkerPoolType newQueueType)
        {
            lock (staticAccessObject)
            {
                // Releases from the pool for newQueueType, then re-adds to the pool for the task's
                // WorkerPoolType in Forced mode, so the main queue limit is not applied and this
                // re-add never throws the busy exception.
                queues[newQueueType].ReleaseTask(task);
                queues[task.WorkerPoolType].AddTask(task, QueueOverflowMode.Forced, QueueKind.Foreground);
            }
        }

        /// <summary>
        /// Hands each counter to the caller with a display label; the time counters are in
        /// milliseconds and the utilization counters in percent.
        /// </summary>
        internal void ReportStatistics(Action<string, RollingAverage> action)
        {
            action("Max background queue time (ms)", MaxBackgroundQueueTime);
            action("Max queue time (ms)", MaxQueueTime);
            action("Max active task time (ms)", MaxActiveTaskTime);

            action("Total background queue time (ms)", TotalBackgroundQueueTime);
            action("Total queue time (ms)", TotalQueueTime);
            action("Total active task time (ms)", TotalActiveTaskTime);

            action("Average queue time (ms)", AverageQueueTime);
            action("Average active task time (ms)", AverageActiveTaskTime);

            action("Queue utilization (%)", QueueUtilization);
            action("Active utilization (%)", ActiveUtilization);

            action("Time to start new task (ms)", TimeToStartNewTask);
        }

        internal static IEnumerable<WorkerPool> AllPools
        {
            get
            {
                lock (staticAccessObject)
                {
                    // Returns a copy, so callers can enumerate it without holding the static lock.
                    return new List<WorkerPool>(queues.Values);
                }
            }
        }

        private WorkerPool(string name, int maxActiveTasks, int maxQueueSize)
        {
            Name = name;
            MaxQueueSize = maxQueueSize;
            MaxActiveTasks = maxActiveTasks;

            // Each counter wraps a provider that reads this pool's current state, sampled over the
            // 5-second and 15-minute windows.
            MaxQueueTime = MakeTimeCounter(GetMaxQueueTime);
            MaxBackgroundQueueTime = MakeTimeCounter(GetMaxBackgroundQueueTime);
            MaxActiveTaskTime = MakeTimeCounter(GetMaxActiveTaskTime);

            TotalQueueTime = MakeTimeCounter(GetTotalQueueTime);
            TotalBackgroundQueueTime = MakeTimeCounter(GetTotalBackgroundQueueTime);
            TotalActiveTaskTime = MakeTimeCounter(GetTotalActiveTaskTime);

            AverageActiveTaskTime = MakeTimeCounter(GetAverageActiveTaskTime);
            AverageQueueTime = MakeTimeCounter(GetAverageQueueTime);

            TimeToStartNewTask = MakeTimeCounter(GetTimeToStartNewTask);

            ActiveUtilization = MakeCounter(GetActiveUtilization);
            QueueUtilization = MakeCounter(GetQueueUtilization);

            ActiveAvailableSlots = MakeCountCounter(GetActiveAvailableSlots);
            QueueAvailableSlots = MakeCountCounter(GetQueueAvailableSlots);
            ActiveTaskCount = MakeCountCounter(GetActiveCount);
            QueuedTaskCount = MakeCountCounter(GetQueueCount);
        }

        private RollingAverage MakeTimeCounter(Func<TimeSpan> provider)
        {
            // Converts a duration provider to milliseconds so every time counter shares one unit.
            return MakeCounter(() => provider().TotalMilliseconds);
        }

        private RollingAverage MakeCountCounter(Func<int> provider)
        {
            return MakeCounter(() => provider());
        }

        private RollingAverage MakeCounter(Func<double> provider)
        {
            return RollingAverage.Create(ShortWindow, LongWindow, () => provider());
        }

        internal string Name
        {
            get { return name; }
            private set { name = value; }
        }

        internal int MaxQueueSize
        {
            get { return maxQueueSize; }
            private set { maxQueueSize = value; }
        }

        internal int MaxActiveTasks
        {
            get { return maxActiveTasks; }
            private set { maxActiveTasks = value; }
        }

        internal IWorkerPoolTask[] GetQueuedTasks()
        {
            lock (lockObject)
            {
                return mainQueue.GetArray();
            }
        }

        internal IWorkerPoolTask[] GetQueuedBackgroundTasks()
        {
            lock (lockObject)
            {
                return backgroundQueue.GetArray();
            }
        }

        internal IWorkerPoolTask[] GetActiveTasks()
        {
            lock (lockObject)
            {
                return activeTasks.ToArray();
            }
        }

        private void AddTask(IWorkerPoolTask task, QueueOverflowMode overflowMode, QueueKind queueKind)
        {
            lock (lockObject)
            {
                // The status is set to Queued even when the task starts at once; StartService is
                // then responsible for any later status.
                task.Status = RequestStatus.Queued;

                // A free active slot means the task bypasses both heaps entirely.
                if (activeTasks.Count < MaxActiveTasks)
                {
                    StartService(task);
                }
                else
                {
                    QueueTask(task, overflowMode, queueKind);
                }
            }
        }

        internal void ReleaseTask(IWorkerPoolTask task)
        {
            lock (lockObject)
            {
                activeTasks.Remove(task);
                QueueNextTaskForService();
            }
        }

        private void QueueTask(IWorkerPoolTask task, QueueOverflowMode overflowMode, QueueKind queueKind)
        {
            lock (lockObject)
            {
                // Background tasks are never size-limited and are only dequeued when the main
                // queue is empty.
                if (queueKind == QueueKind.Background)
                {
                    backgroundQueue.Add(task);
                }
                else if (overflowMode == QueueOverflowMode.Forced || mainQueue.Count < MaxQueueSize)
                {
                    mainQueue.Add(task);
                }
                else
                {
                    throw new GeoStreamServerBusyException();
                }
            }

            // Runs only after a successful enqueue, since the busy exception skips it.
            task.StartTimer();
        }

        private void StartService(IWorkerPoolTask task)
        {
            lock (lockObject)
            {
                activeTasks.Add(task);
                task.StartService();
            }
        }

        private void QueueNextTaskForService()
        {
            lock (lockObject)
            {
                // Starts at most one task per release; with a limit of 4 and 4 still active after
                // the removal, nothing is dequeued.
                if (activeTasks.Count < MaxActiveTasks)
                {
                    IWorkerPoolTask task = null;

                    if (mainQueue.Count > 0)
                    {
                        task = mainQueue.DequeueTask();
                    }
                    else if (backgroundQueue.Count > 0)
                    {
                        task = backgroundQueue.DequeueTask();
                    }

                    if (task != null)
                    {
                        StartService(task);
                    }
                }
            }
        }

        internal void FailTimedOutTask(IWorkerPoolTask task)
        {
            lock (lockObject)
            {
                // Removes from the main heap only; a timed-out background task stays in its heap
                // while still being failed.
                mainQueue.Remove(task);
            }

            // The timeout is shown in seconds as a double, such as 30 or 2.5.
            var message = string.Format(
                "Request timed out: task was queued for longer than {0} and was aborted.",
                task.QueueTimeout.TotalSeconds);

            // Fail runs outside the pool lock, and the task is failed with status code 503.
            task.Fail(message, 503);
        }

        internal TimeSpan GetMaxQueueTime()
        {
            return MaximumTime(mainQueue);
        }

        internal TimeSpan GetMaxBackgroundQueueTime()
        {
            return MaximumTime(backgroundQueue);
        }

        private TimeSpan MaximumTime(Heap<IWorkerPoolTask> heap)
        {
            lock (lockObject)
            {
                // Reports how long the task returned by PeekTask has waited, or zero for an empty
                // heap.
                return heap.Count > 0 ? DateTime.Now - heap.PeekTask().QueuedTime : TimeSpan.Zero;
            }
        }

        internal TimeSpan GetMaxActiveTaskTime()
        {
            lock (lockObject)
            {
                // Takes the longest elapsed service time among active tasks, or zero when none are
                // active.
                return activeTasks.Count != 0
                    ? ArrayUtils.Max(activeTasks, task => DateTime.Now - task.ServiceTime)
                    : TimeSpan.Zero;
            }
        }

        internal TimeSpan GetTotalQueueTime()
        {
            return TotalTimeForTask(GetQueuedTasks(), task => task.QueuedTime);
        }

        internal TimeSpan GetTotalBackgroundQueueTime()
        {
            return TotalTimeForTask(GetQueuedBackgroundTasks(), task => task.QueuedTime);
        }

        internal TimeSpan GetTotalActiveTaskTime()
        {
            return TotalTimeForTask(GetActiveTasks(), task => task.ServiceTime);
        }

        private TimeSpan TotalTimeForTask(IWorkerPoolTask[] tasks, Func<IWorkerPoolTask, DateTime> getStartTime)
        {
            lock (lockObject)
            {
                // One shared now keeps all elapsed times consistent; tasks waiting 2, 3 and 5
                // seconds sum to 10 seconds.
                var now = DateTime.Now;
                var total = TimeSpan.Zero;

                foreach (var task in tasks)
                {
                    total = total.Add(now - getStartTime(task));
                }

                return total;
            }
        }

        internal TimeSpan GetAverageQueueTime()
        {
            return AverageTimeForTask(mainQueue.GetArray(), task => task.QueuedTime);
        }

        internal TimeSpan GetAverageActiveTaskTime()
        {
            return AverageTimeForTask(activeTasks.ToArray(), task => task.ServiceTime);
        }

        private TimeSpan AverageTimeForTask(IWorkerPoolTask[] tasks, Func<IWorkerPoolTask, DateTime> getStartTime)
        {
            lock (lockObject)
            {
                // Divides total ticks by the count with integer division, so 10 seconds over 3
                // tasks gives about 3.333 seconds, truncated to a whole tick; an empty array gives
                // zero instead of dividing by zero.
                return tasks.Length == 0
                    ? TimeSpan.Zero
                    : new TimeSpan(TotalTimeForTask(tasks, getStartTime).Ticks / tasks.Length);
            }
        }

        internal double GetQueueUtilization()
        {
            // With 3 of 16 slots used this gives 18.75; a limit of zero yields infinity or NaN
            // rather than an exception, because the division is on doubles.
            return ((double) mainQueue.Count / MaxQueueSize) * 100;
        }

        internal double GetActiveUtilization()
        {
            return ((double) activeTasks.Count / MaxActiveTasks) * 100;
        }

        internal int GetQueueCount()
        {
            return mainQueue.Count;
        }

        internal int GetActiveCount()
        {
            return activeTasks.Count;
        }

        internal int GetQueueAvailableSlots()
        {
            return MaxQueueSize - mainQueue.Count;
        }

        internal int GetActiveAvailableSlots()
        {
            return MaxActiveTasks - activeTasks.Count;
        }


        internal TimeSpan GetTimeToStartNewTask()
        {
            lock (lockObject)
            {
                // A free slot means a new task would start immediately.
                if (activeTasks.Count < MaxActiveTasks)
                {
                    // At least one slot is already available for a new task.
                    return TimeSpan.Zero;
                }

                // Kept sorted ascending by remaining time, so index 0 is always the soonest slot
                // to free up.
                var estimatedCompletionTimes = new List<TimedTaskEntry>();

                foreach (var task in activeTasks)
                {
                    AddTaskCompletionEstimate(task, task.GetEstimatedTimeRemaining(), estimatedCompletionTimes);
                }

                // All tasks are busy so see when the next will be available
                foreach (var task in mainQueue.GetArray())
                {
                    // Queued tasks will have to wait until one of the active tasks is finished.
                    // Therefore add the wait time for the next end activity task 
                    // to the estimated wait time of the queued task
                    var wait = ConsumeNextCompletionEstimate(estimatedCompletionTimes).Remaining;

                    // Each queued task takes the soonest freed slot and holds it for its own
                    // estimate. With active tasks needing 4s and 10s and one queued task needing
                    // 3s, the queued task takes the 4s slot and finishes at 7s, leaving [7, 10].
                    AddTaskCompletionEstimate(task, task.GetEstimatedTimeRemaining() + wait, estimatedCompletionTimes);
                }

                // The soonest remaining slot is when a new task could start; in the example above
                // that is 7 seconds.
                return ConsumeNextCompletionEstimate(estimatedCompletionTimes).Remaining;
            }
        }

        private TimedTaskEntry ConsumeNextCompletionEstimate(
            List<TimedTaskEntry> estimatedCompletionTimes)
        {
            // Removing index 0 shifts the rest of the list left, keeping it sorted.
            var estimate = estimatedCompletionTimes[0];
            estimatedCompletionTimes.RemoveAt(0);
            return estimate;
        }

        private void AddTaskCompletionEstimate(IWorkerPoolTask task, TimeSpan estimatedCompletionTime,
            List<TimedTaskEntry> estimatedCompletionTimes)
        {
            var estimate = new TimedTaskEntry {
                Task = task,
                Remaining = estimatedCompletionTime
            };

            // A negative result is the bitwise complement of the insertion point: inserting 7 into
            // [4, 10] returns ~1, which is turned back into 1 and gives [4, 7, 10].
            var index = estimatedCompletionTimes.BinarySearch(estimate);

            if (index < 0)
            {
                index = ~index;
            }

            // An equal entry found by the search is inserted at its index, so ties stay adjacent
            // and the list stays sorted.
            estimatedCompletionTimes.Insert(index, estimate);
        }

        // ReSharper disable InconsistentNaming

        internal readonly RollingAverage ActiveUtilization;
        /// <summary>
        /// Percent-of-capacity counters for the active list and the main queue, built in the
        /// constructor from GetActiveUtilization and GetQueueUtilization.
        /// </summary>
        internal readonly RollingAverage QueueUtilization;

        // ReSharper restore InconsistentNaming

        private struct TimedTaskEntry : IComparable<TimedTaskEntry>
        {
            public IWorkerPoolTask Task;
            public TimeSpan Remaining;

            /// <summary>
            /// Orders entries by Remaining only; the task is ignored, so two tasks with the same
            /// estimate compare as equal.
            /// </summary>
            public int CompareTo(TimedTaskEntry task2)
            {
                if (Remaining > task2.Remaining)
                {
                    return 1;
                }

                if (Remaining < task2.Remaining)
                {
                    return -1;
                }

                return 0;
            }
        }

        private enum QueueOverflowMode
        {
            /// <summary>
            /// Standard enforces MaxQueueSize on the main queue; Forced bypasses it.
            /// </summary>
            Standard = 0,
            Forced = 1
        }

        private enum QueueKind
        {
            /// <summary>
            /// Foreground tasks go to the bounded main heap and are served first; Background tasks
            /// go to the unbounded heap.
            /// </summary>
            Foreground = 0,
            Background = 1
        }
    }
}
