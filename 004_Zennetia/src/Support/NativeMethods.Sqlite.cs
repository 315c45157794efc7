using System;

namespace Support
{
    /// <summary>
    /// The names the transactional repository calls the native store by: opening for reading or
    /// for writing, its database handle, and the geometry and distance query hooks.
    /// </summary>
    internal partial class NativeMethods
    {
        internal static IntPtr sqlite3_open_for_read(string path)
        {
            return OpenReadOnly(path);
        }

        internal static IntPtr sqlite3_open_for_readwrite(string path)
        {
            return OpenOrCreate(path);
        }

        internal static IntPtr sqlite3_get_db(IntPtr repository)
        {
            return GetDbHandle(repository);
        }

        internal static void sqlite3_initialize_function(IntPtr repository, NativeRectangleQuery query)
        {
            SetRectangleQuery(repository, query);
        }

        internal static void sqlite3_initialize_distance_function(IntPtr repository, NativeDistanceQuery query)
        {
            SetNearestQuery(repository, query);
        }
    }
}
