using System;
using System.Collections.Generic;

namespace Support
{
    /// <summary>
    /// The native blocks NativeMemory has handed out and not yet freed, so leaks can be counted
    /// and a block freed twice is noticed.
    /// </summary>
    internal static class NativeAllocations
    {
        private static readonly HashSet<IntPtr> live = new HashSet<IntPtr>();

        internal static void Register(IntPtr pointer)
        {
            if (pointer == IntPtr.Zero)
                return;
            lock (live)
                live.Add(pointer);
        }

        internal static void Unregister(IntPtr pointer)
        {
            if (pointer == IntPtr.Zero)
                return;
            lock (live)
            {
                if (!live.Remove(pointer))
                    throw new InvalidOperationException("Native memory freed that was not allocated through NativeMemory, or freed twice.");
            }
        }

        internal static int Count
        {
            get { lock (live) return live.Count; }
        }
    }
}
