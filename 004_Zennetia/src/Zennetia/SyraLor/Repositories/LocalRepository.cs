using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Transactional;
using Support;

namespace Zennetia.SyraLor.Repositories
{
    /// <summary>
    /// A repository backed by a native repository handle.
    /// </summary>
    public abstract partial class LocalRepository : Repository
    {
        /// <summary>
        /// A <see cref="MultiRepository"/> increments this when it puts a hold on
        /// this repository (which it does on construction and releases in its dispose).
        /// It's destructive to dispose a LocalRepository that has been sent to a different
        /// thread via GetRepository so this protects the user from that.
        /// </summary>
        protected internal int numMultis = 0;

        /// <summary>
        /// Set once the native handle has been released. It is separate from the base disposed
        /// flag, which is set after it.
        /// </summary>
        private bool nativeDisposed = false;
        private IntPtr native;
        /// <summary>
        /// Cached after the first native query and never refreshed.
        /// </summary>
        private int? datasetHashCode;

        /// <summary>
        /// Gets the repositories holding data for the given country.
        /// </summary>
        /// <param name="Country"></param>
        public abstract List<SimpleRepository> GetRepositoriesForCountry(Country Country);

        /// <summary>
        /// CountriesIn, given a bounding box. Great for getting quick data and responding to user initiated events.
        /// </summary>
        /// <param name="bb">The bounding box in which you wish to get the countries.</param>
        public abstract Country[] GetCountriesIn(BoundingBox bb);
        internal abstract bool IsCountryAvailable(Country country);
        internal abstract bool IsCountryEnabled(Country country);
        internal abstract Internal.IGeoCoder GetGeoCoder(Country country);
        internal abstract void AppendCountryEntries(List<DrillDownGeoCoder2> entries, Country country);
        internal abstract RegionLookup[] GetCountryBlocks(Country country);

        /// <summary>
        /// BTree query
        /// </summary>
        /// <param name="btree"></param>
        /// <param name="userData"></param>
        /// <param name="obj"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [NativeType("BTreeResultHandler")]
        internal delegate void BTreeQueryHandler(IntPtr btree, IntPtr userData, IntPtr obj);

        // ---------------------------------------- //
        // CONSTRUCTOR
        // ---------------------------------------- //

        /// <summary>
        /// Initializes a new instance of the Repository class.
        /// </summary>
        /// <param name="native">The native reference.</param>
        protected LocalRepository(IntPtr native)
        {
            Native = native;
        }

        // ---------------------------------------- //
        // PROPERTIES
        // ---------------------------------------- //
        protected internal static object padlock = new object();
        /// <summary>
        /// Maps native handles to their managed wrappers. Weak references let an unused wrapper be
        /// collected, and a dead entry reads as a null Target. All access goes through padlock.
        /// </summary>
        protected internal static Dictionary<IntPtr, WeakReference> nativeRepositories = new Dictionary<IntPtr, WeakReference>();

        internal IntPtr Native
        {
            get
            {
                return native;
            }

            private set
            {
                native = value;
            }
        }

        /// <summary>
        /// Gets a unique identification for this LocalRepository. This identifier guarantees that only
        /// repositories with the same data have the same identifier.
        /// </summary>
        public override int DatasetHashCode
        {
            get
            {
                if(!datasetHashCode.HasValue)
                {
                    datasetHashCode = SyraLorNative2.ReposGetDatasetHashCode(Native);
                }

                return datasetHashCode.Value;
            }
        }

        // ---------------------------------------- //
        // PUBLIC METHODS
        // ---------------------------------------- //

        /// <summary>
        /// Disposes this instance of the repository.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // We can only dispose a LocalRepository
            // when no child MultiRepositories exist
            if(disposing
                && numMultis > 0)
            {
                // Checked before the already-released test, so a repeated Dispose still throws
                // while a hold remains. The finalizer passes false, skips this check and releases
                // the handle even while counted.
                throw new UnableToDisposeRepositoryException(
                    string.Concat("Cannot dispose this repository as it is currently in use by ",
                    numMultis, numMultis > 1 ? " multi-repositories" : " multi-repository"));
            }

            if(nativeDisposed)
            {
                return;
            }

            // Only an explicit dispose takes the lock and removes the registry entry. When the
            // finalizer runs, the weak entry is already dead and lookups treat it as missing.
            if(disposing)
            {
                lock(padlock)
                {
                    // Must run before Native is zeroed, since the entry is keyed by the handle.
                    nativeRepositories.Remove(Native);
                }
            }

            if(native != IntPtr.Zero)
            {
                SyraLorNative2.ReposRelease(native);
                // Zeroed after release so no later pass can release the same handle twice.
                Native = IntPtr.Zero;
            }

            nativeDisposed=true;
            // Base runs last, so IsDisposed turns true only after the handle is gone.
            base.Dispose(disposing);
        }
        /// <summary>
        /// Does this repository contain data for the specified country.
        /// </summary>
        /// <param name="country">The Country to test</param>
        /// <returns>True if exists, otherwise false.</returns>
        public override bool HasCountry(Country country)
        {
            // Re-reads Countries on every call. Matching uses each element's Equals.
            return Array.IndexOf(Countries, country) != -1;
        }

        // ---------------------------------------- //
        // OTHER
        // ---------------------------------------- //

        /// <summary>
        /// Makes the native side use this repository for the current thread.
        /// </summary>
        internal void ActivateOnThread()
        {
            SyraLorNative2.ReposSetThreadCurrent(Native);
        }

        /// <summary>
        /// Should be called by a dependent multi-repository when it is created.
        /// After a GetRepository has been issued, the client may also want to
        /// use the local repository, to prevent this we count the number of dependent
        /// MultiRepositories and don't allow disposal if this is non-zero.
        /// </summary>
        internal void IncrementMultiUsage()
        {
            if(nativeDisposed)
            {
                // A released handle can no longer take a hold.
                throw new ObjectDisposedException(typeof (LocalRepository).Name);
            }
            // Interlocked because multi-repositories may be created and disposed on different
            // threads.
            System.Threading.Interlocked.Increment(ref numMultis);
        }

        /// <summary>
        /// Called when a MultiRepository is disposed.
        /// </summary>
        internal void DecrementMultiUsage()
        {
            System.Threading.Interlocked.Decrement(ref numMultis);
        }

        /// <summary>
        /// Returns the managed repository for the given native pointer,
        /// creating one when none is registered.
        /// </summary>
        protected internal static LocalRepository GetRepositoryByPtr(IntPtr ptr)
        {
            LocalRepository r = null;
            lock(padlock)
            {
                WeakReference reference;
                if(nativeRepositories.TryGetValue(ptr, out reference))
                {
                    // Null when the wrapper has been collected; a fresh wrapper is then created.
                    r = (LocalRepository) reference.Target;
                }

                if(r == null)
                {
                    // Created while padlock is held, so creation is serialised with every other
                    // lookup.
                    r = CreateNewRepositoryForRepoPtr(ptr);
                }
            }
            return r;
        }

        static LocalRepository CreateNewRepositoryForRepoPtr(IntPtr ptr)
        {
            var isMulti = SyraLorNative2.ReposIsMulti(ptr);
            // Any non-zero native flag means a multi-repository.
            return isMulti != 0 ? new MultiRepository(ptr) : new SimpleRepository(ptr);
        }

        /// <summary>
        /// Queries a BTree file.
        /// </summary>
        [Unobfuscated]
        internal void QueryBTree(string filename, ulong key, BTreeQueryHandler bTreeResult)
        {
            // The delegate is marshalled to a native function pointer. If the native side keeps it
            // past this call, the caller must keep bTreeResult referenced.
            SyraLorNative2.ReposQueryBTree(Native, filename, key, bTreeResult);
        }

        // ---------------------------------------- //
        // PRIVATE METHODS
        // ---------------------------------------- //
        internal TransactionalRepository[] OpenTransactionalRepositories(string origin, bool sticky)
        {
            return OpenTransactionalRepositories(origin, sticky, null, null);
        }

        internal abstract TransactionalRepository[] OpenTransactionalRepositories(
            string origin, bool sticky, Country[] countries, BoundingBox boundingBox);
    }
}
