using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Internal
{
    /// <summary>
    /// Plain data holder. Both lists start null until filled in.
    /// </summary>
    public class InternalMemoryInfo
    {
        /// <summary>
        ///     Pages currently used by each allocator type (and how many page sizes there are)
        /// </summary>
        public IList<AllocatorUsageInfo> AllocatorUsage;
        /// <summary>
        /// Essentially, a snapshot taken at the time of maximum memory usage for each page size in use by each
        /// allocator type.
        /// </summary>
        public IList<AllocatorUsageInfo> AllocatorUsageHighwater;
    }

    /// <summary>
    /// One entry per allocator type. PageCount cannot be split back by page size.
    /// </summary>
    public class AllocatorUsageInfo
    {
        /// <summary>
        ///     Type of allocator
        /// </summary>
        public AllocatorType Type;

        /// <summary>
        /// Number of pages that are out being used by allocators of this kind
        /// </summary>
        public int PageCount; // Adds up all regardless of page size

        /// <summary>
        ///     Takes allocator usage per kind and per page size
        /// </summary>
        public int AllocatorCount; // How many page count sizes / groups are used by this allocator type.
    }
}
