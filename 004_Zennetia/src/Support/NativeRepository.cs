/*
 * Wraps native repository layers and merges what they return for a query. A NativeRepository opens
 * a native handle for one file path and repository id in its constructor, and ReadEntries fills a
 * name-to-values map through that handle. NativeRepositorySet requires the current thread's
 * repository to be a LocalRepository. It then walks that repository tree, opens one
 * NativeRepository per simple repository that holds the file, and ReadAll joins their maps.
 * Disposing the set disposes every NativeRepository it opened.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Web;
using System.Runtime;
using Zennetia.SyraLor.Repositories;

namespace Support
{
    class NativeRepository : IDisposable
    {
        /// <summary>
        /// Native handle returned by OpenLayer; every later native call in this class works through
        /// it until Dispose unlinks it.
        /// </summary>
        IntPtr handle;
        bool disposed;

        public NativeRepository(string path, int repositoryId)
        {

            // The native side takes an ANSI copy of the path; the finally block frees that copy
            // whether or not OpenLayer succeeds.
            IntPtr pathPtr = NativeMemory.AllocAnsiString(path);

            try
            {
                handle = NativeBindings.OpenLayer(pathPtr, repositoryId);
            }
            finally
            {
                NativeMemory.FreeGlobal(pathPtr);
            }
        }


        /// <summary>
        /// Returns one list per name reported by the native layer. Each list holds exactly the
        /// number of values that QueryHandleInfo reported as size.
        /// </summary>
        public unsafe Dictionary<string, List<uint>> ReadEntries(string query)
        {

            Dictionary<string, List<uint>> r = new Dictionary<string, List<uint>>();

            IntPtr queryPtr = NativeMemory.AllocAnsiString(query);

            try
            {
                // The query string is freed right after LinkHandles, so the later native calls
                // work only through the linked handle.
                NativeBindings.LinkHandles(handle, queryPtr);
            }
            finally
            {
                NativeMemory.FreeGlobal(queryPtr);
            }

            IntPtr linked;
            linked = NativeBindings.GetLinkedHandle
                (handle);

            try
            {
                IntPtr namePtr;
                // The loop ends only when GetLinkedCount reports zero, so the native calls in each
                // pass must move that count toward zero.
                while (NativeBindings.GetLinkedCount(linked) != 0)
                {
                    uint size;
                    NativeBindings.QueryHandleInfo(linked, out namePtr, out size);
                    // With a size of zero the array is empty, and &arr[0] throws
                    // IndexOutOfRangeException before SetBuffer runs.
                    uint[] arr = new uint[size];
                    // Pinning the array lets the native side write the values straight into it,
                    // and the fixed block keeps it from moving during that call.
                    fixed (uint* buffer = &arr[0])
                        NativeBindings.SetBuffer(linked,
                            buffer);
                    // If a name comes back twice, the later list replaces the earlier one in the
                    // result.
                    r[NativeMemory.ReadAnsiString(namePtr)] = new List<uint>(arr);
                }
            }
            finally
            {
                // Runs even when a read throws, so the linked handle is cleared before the
                // exception leaves the method.
                NativeBindings.ClearHandle(linked);
            }

            return r;
        }


        void Dispose(bool disposing)
        {
            // The guard lets Dispose and the finalizer both run while UnlinkHandle is called only
            // once.
            if (disposed) { return; }
            NativeBindings.UnlinkHandle(handle);

            disposed = true;


        }

        public void Dispose()
        {
            Dispose(true);
        }

        ~NativeRepository()
        {
            Dispose(false);
        }
    }



    class NativeRepositorySet : IDisposable
    {


        bool disposed;
        /// <summary>
        /// Each key is one opened native repository, mapped to the Id of the simple repository it
        /// came from.
        /// </summary>
        Dictionary<NativeRepository, uint> repos
            = new Dictionary<NativeRepository, uint>();

        public NativeRepositorySet(string path)
        {
            EnsureLocalRepository();
            CollectRepositories(Repository.CurrentThreadRepository, path);
        }

        public NativeRepositorySet(string path, Zennetia.SyraLor.Country country)
        {
            EnsureLocalRepository();
            CollectRepositories(Repository.CurrentThreadRepository, path, country);
        }

        void EnsureLocalRepository()
        {
            if (!(Repository.CurrentThreadRepository is LocalRepository))
            {
                throw new Zennetia.SyraLor.Exceptions.RepositoryLoadException("Current thread repository needs to be a local repository");
            }
        }

        /// <summary>
        /// Recurses through MultiRepository members. Only simple repositories that report
        /// HasFile(path) get a NativeRepository, which is opened with their Id.
        /// </summary>
        void CollectRepositories(Repository repository, string path)
        {
            if (repository is MultiRepository)
            {
                foreach (SimpleRepository r in repository as MultiRepository)
                {
                    CollectRepositories(r, path);
                }
            }
            else
            {
                SimpleRepository r = repository as SimpleRepository;
                if (r.HasFile(path))
                {
                    repos[new NativeRepository(path, (int)r.Id)] = r.Id;
                }
            }
        }

        void CollectRepositories(Repository repository, string path, Zennetia.SyraLor.Country country)
        {
            if (repository is MultiRepository)
            {
                // The country is checked twice: once when members are picked from a
                // MultiRepository, and again against each simple repository's Countries.
                foreach (SimpleRepository r in (repository as MultiRepository).GetRepositoriesForCountry(country))
                {
                    CollectRepositories(r, path, country);
                }
            }
            else
            {
                SimpleRepository r = repository as SimpleRepository;
                if ((Zennetia.SyraLor.ArrayUtils.Contains<Zennetia.SyraLor.Country>(r.Countries, country) && r.HasFile(path)))
                {
                    repos[new NativeRepository(path, (int)r.Id)] = r.Id;
                }
            }
        }
        /// <summary>
        /// Appends lists that share a name instead of replacing them. For example, A→[1,2] from one
        /// repository and A→[3] from another give A→[1,2,3], in the order the dictionary yields the
        /// repositories.
        /// </summary>
        public Dictionary<string, List<uint>> ReadAll(string query)
        {
            Dictionary<string, List<uint>> results = new Dictionary<string, List<uint>>();

            foreach (KeyValuePair<NativeRepository, uint> r in repos)
            {
                Dictionary<string, List<uint>> partial = r.Key.ReadEntries(query);
                foreach (KeyValuePair<string, List<uint>> kvp in partial)
                {
                    if (!results.ContainsKey(kvp.Key))
                    {
                        results[kvp.Key] = new List<uint>();
                    }
                    results[kvp.Key].AddRange(kvp.Value);
                }
            }

            return results;
        }

        void Dispose(bool disposing)
        {
            if (disposed) { return; }
            // Disposes each native repository opened by the CollectRepositories overloads.
            foreach (NativeRepository r in repos.Keys)
            {
                r.Dispose();
            }
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        ~NativeRepositorySet()
        {
            Dispose(false);
        }
    }




























}
