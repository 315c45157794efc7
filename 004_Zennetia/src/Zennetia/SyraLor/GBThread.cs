/*
 * Creates named background threads whose body first assigns the given repository to
 * Repository.CurrentThreadRepository, then runs the caller's delegate, and finally removes itself
 * from ThreadTracker. Each creation path applies SetupThread and registers the thread before
 * returning it; only RunThread also starts it. Overloads differ in taking a plain or a
 * parameterized start delegate and an optional maximum stack size. The obsolete overloads ignore
 * their BackgroundThread argument and forward, so every thread is a background thread.
 */
using System;
using System.Threading;
using Zennetia.SyraLor.Repositories;
using Support;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A class for creating override-able background threads.
    /// </summary>
    public static class GBThread
    {
        #region Non-Parameterized Threads

        /// <summary>
        /// Runs a background thread.
        /// </summary>
        /// <param name="start">The ThreadStart that specifies what code the thread will start from.</param>
        /// <param name="repo">The Repository to use for all thread operations.</param>
        /// <param name="name">A name for the thread.</param>
        /// <param name="priority">What priority the new thread will be run at.</param>
        /// <returns>The created thread.</returns>
        [Obsolete("Use RunThread(ThreadStart, Repository, string, ThreadPriority)")]
        public static Thread RunThread(ThreadStart start, Repository repo, String name, ThreadPriority priority, BackgroundThread isBackground)
        { return RunThread(start, repo, name, priority); }

        /// <summary>
        /// Registration happens inside CreateThread before Start. The thread's own unregister in
        /// its finally block therefore cannot run ahead of its registration and leave a stale
        /// entry.
        /// </summary>
        public static Thread RunThread(ThreadStart start, Repository repo, String name, ThreadPriority priority)
        {
            Thread t = CreateThread(start, repo, name, priority);
            t.Start();
            return t;
        }

        public static Thread CreateThread(ParameterizedThreadStart start, Repository repo, String name, ThreadPriority priority)
        {
            Thread t = new Thread(delegate(Object obj)
            {
                try
                {
                    // Assigned on the new thread before start runs, so code called from start sees
                    // repo.
                    Repository.CurrentThreadRepository = repo;
                    start(obj);
                }
                finally
                {
                    // Runs even when start throws; the exception still propagates out of the
                    // thread afterwards.
                    ThreadTracker.UnregisterCurrentThread();
                }
            });
            // A created thread that is never started stays registered, because only its finally
            // block unregisters it.
            SetupThread(t, name, priority);
            ThreadTracker.RegisterThread(t);
            return t;
        }


        /// <summary>
        /// The isBackground value is dropped; the forwarded overload always sets IsBackground.
        /// </summary>
        [Obsolete("Use CreateThread(ParameterizedThreadStart, Repository, string, ThreadPriority)")]
        public static Thread CreateThread(ParameterizedThreadStart start, Repository repo, String name, ThreadPriority priority, BackgroundThread isBackground)
        { return CreateThread(start, repo, name, priority); }

        /// <summary>
        /// Plain-delegate counterpart of the parameterized CreateThread; the returned thread still
        /// needs Start.
        /// </summary>
        public static Thread CreateThread(ThreadStart start, Repository repo, String name, ThreadPriority priority)
        {
            Thread t = new Thread(delegate()
            {
                try
                {
                    Repository.CurrentThreadRepository = repo;
                    start();
                }
                finally
                {
                    ThreadTracker.UnregisterCurrentThread();
                }
            });
            SetupThread(t, name, priority);
            ThreadTracker.RegisterThread(t);
            return t;
        }

        [Obsolete("Use CreateThread(ThreadStart, Repository, string, ThreadPriority)")]
        public static Thread CreateThread(ThreadStart start, Repository repo, String name, ThreadPriority priority, BackgroundThread isBackground)
        { return CreateThread(start, repo, name, priority); }

        public static Thread CreateThread(ThreadStart start, Int32 maxStackSize, Repository repo, String name, ThreadPriority priority)
        {
            // maxStackSize goes straight to the Thread constructor, which treats 0 as the default
            // stack size.
            Thread t = new Thread(delegate()
            {
                try
                {
                    Repository.CurrentThreadRepository = repo;
                    start();
                }
                finally
                {
                    ThreadTracker.UnregisterCurrentThread();
                }
            }, maxStackSize);
            SetupThread(t, name, priority);
            ThreadTracker.RegisterThread(t);
            return t;
        }

        [Obsolete("Use CreateThread(ThreadStart, int, Repository, string, ThreadPriority)")]
        public static Thread CreateThread(ThreadStart start, Int32 maxStackSize, Repository repo, String name, ThreadPriority priority, BackgroundThread isBackground)
        { return CreateThread(start, maxStackSize, repo, name, priority); }

        #endregion

        #region Parameterized Threads

        /// <summary>
        /// Same wrapping as the other parameterized overload, plus the stack size; the object
        /// passed to Start reaches start unchanged.
        /// </summary>
        public static Thread CreateThread(ParameterizedThreadStart start, Int32 maxStackSize, Repository repo, String name, ThreadPriority priority)
        {
            Thread t = new Thread(delegate(Object obj)
            {
                try
                {
                    Repository.CurrentThreadRepository = repo;
                    start(obj);
                }
                finally
                {
                    ThreadTracker.UnregisterCurrentThread();
                }
            }, maxStackSize);
            SetupThread(t, name, priority);
            ThreadTracker.RegisterThread(t);
            return t;
        }


        [Obsolete("Use CreateThread(ParameterizedThreadStart, int, Repository, string, ThreadPriority)")]
        public static Thread CreateThread(ParameterizedThreadStart start, Int32 maxStackSize, Repository repo, String name, ThreadPriority priority, BackgroundThread isBackground)
        { return CreateThread(start, maxStackSize, repo, name, priority); }


        #endregion

        #region Helpers
        /// <summary>
        /// Name and priority are set before registration and before any Start.
        /// </summary>
        private static void SetupThread(Thread thread, String name, ThreadPriority priority)
        {
            thread.Name = name;
            thread.Priority = priority;
            // Background threads do not keep the process running once all foreground threads end.
            thread.IsBackground = true;
        }

        #endregion
    }
}
