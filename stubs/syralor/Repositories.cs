// Stand-in for the native syralor engine: its repository registry (IRepos*/Repos*/MRepos*/UserRepository_*
// entry points of SyraLorNative2) and the transactional stores (GBTx*: a plain SQLite database opened through
// Database.cs). A repository is a handle onto plain state: its id, its file, the
// repositories a multi repository holds, a reference count, and the query hooks of a user repository. Map
// files are recorded by name; their contents are not read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Database;
using Zennetia.SyraLor.Internal;

namespace SyraLor.StandIn
{
    internal static unsafe partial class Exports
    {
        /// <summary>One repository: a map file, a multi repository of others, or a user repository.</summary>
        private class Repo
        {
            public uint Id;
            public string FileName;
            public List<IntPtr> Subs;
            public int Refs = 1;
            public IntPtr FileNameUtf8;
            public NativeRectangleQuery RectangleQuery;
            public NativeDistanceQuery NearestQuery;
            public GCHandle Handle;
        }

        private static readonly Dictionary<uint, IntPtr> repositoriesById = new Dictionary<uint, IntPtr>();
        private static uint nextRepositoryId = 1;
        private static IntPtr defaultRepository;
        [ThreadStatic] private static IntPtr threadRepository;

        private static IntPtr NewRepository(Repo repo)
        {
            lock (padlock)
            {
                repo.Id = nextRepositoryId++;
                repo.Handle = GCHandle.Alloc(repo);
                IntPtr handle = GCHandle.ToIntPtr(repo.Handle);
                repositoriesById[repo.Id] = handle;
                return handle;
            }
        }

        private static Repo Repository(IntPtr handle)
        {
            return (Repo)GCHandle.FromIntPtr(handle).Target;
        }

        private static string Utf8(byte* text)
        {
            if (text == null)
                return null;
            int length = 0;
            while (text[length] != 0)
                length++;
            return Encoding.UTF8.GetString(text, length);
        }

        private static void Fail(GBError code, string text, out GBError error, out IntPtr message)
        {
            error = code;
            message = Marshal.StringToHGlobalAnsi(text);
        }

        /// <summary>Opens the given map files: one repository for one file, else a multi repository of them.</summary>
        internal static IntPtr _interop_ReposGetRepositoryDesktop(string[] filenames, int count, uint retries, uint retryInterval, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var subs = new List<IntPtr>();
            for (int i = 0; i < count; i++)
            {
                if (!File.Exists(filenames[i]))
                {
                    Fail(GBError.FileNotFound, "No map file " + filenames[i], out error, out message);
                    return IntPtr.Zero;
                }
                subs.Add(NewRepository(new Repo { FileName = Path.GetFullPath(filenames[i]) }));
            }
            if (subs.Count == 1)
                return subs[0];
            return NewRepository(new Repo { Subs = subs });
        }

        internal static IntPtr _interop_MReposConstruct(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewRepository(new Repo { Subs = new List<IntPtr>() });
        }

        /// <summary>A multi repository of the map files (*.gbfs, *.qgbfs) in a folder.</summary>
        internal static IntPtr _interop_MReposLoadFolder(byte* path, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            string folder = Utf8(path);
            if (!Directory.Exists(folder))
            {
                Fail(GBError.PathNotFound, "No folder " + folder, out error, out message);
                return IntPtr.Zero;
            }
            var subs = new List<IntPtr>();
            foreach (string file in Directory.GetFiles(folder))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (extension == ".gbfs" || extension == ".qgbfs")
                    subs.Add(NewRepository(new Repo { FileName = Path.GetFullPath(file) }));
            }
            return NewRepository(new Repo { Subs = subs, FileName = Path.GetFullPath(folder) });
        }

        internal static void _interop_MReposAddRepository(IntPtr repos, IntPtr sub, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Repository(repos).Subs.Add(sub);
            Repository(sub).Refs++;
        }

        internal static void _interop_MReposRemoveRepository(IntPtr repos, IntPtr sub, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            if (Repository(repos).Subs.Remove(sub))
                _interop_IReposRelease(sub, out error, out message);
        }

        internal static int _interop_MReposGetRepositoryCount(IntPtr repos, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            List<IntPtr> subs = Repository(repos).Subs;
            return subs == null ? 0 : subs.Count;
        }

        internal static IntPtr _interop_MReposGetRepository(IntPtr repos, int num, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            List<IntPtr> subs = Repository(repos).Subs;
            if (subs == null || num < 0 || num >= subs.Count)
            {
                Fail(GBError.InvalidArgument, "No repository " + num, out error, out message);
                return IntPtr.Zero;
            }
            return subs[num];
        }

        internal static int _interop_IReposIsMulti(IntPtr repos, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return repos != IntPtr.Zero && Repository(repos).Subs != null ? 1 : 0;
        }

        internal static void _interop_IReposAddRef(IntPtr repos, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            lock (padlock)
                Repository(repos).Refs++;
        }

        /// <summary>Drops a reference; the last one frees the repository and releases the ones it holds.</summary>
        internal static void _interop_IReposRelease(IntPtr repos, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Repo repo = Repository(repos);
            lock (padlock)
            {
                if (--repo.Refs > 0)
                    return;
                repositoriesById.Remove(repo.Id);
                if (defaultRepository == repos)
                    defaultRepository = IntPtr.Zero;
            }
            if (repo.Subs != null)
                foreach (IntPtr sub in repo.Subs)
                    _interop_IReposRelease(sub, out error, out message);
            if (repo.FileNameUtf8 != IntPtr.Zero)
                Marshal.FreeHGlobal(repo.FileNameUtf8);
            repo.Handle.Free();
        }

        internal static uint _interop_ReposGetId(IntPtr repos, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return Repository(repos).Id;
        }

        internal static IntPtr _interop_ReposFindRepository(int id, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            lock (padlock)
            {
                IntPtr handle;
                return repositoriesById.TryGetValue((uint)id, out handle) ? handle : IntPtr.Zero;
            }
        }

        internal static IntPtr _interop_ReposGetFilename(IntPtr repos, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Repo repo = Repository(repos);
            lock (padlock)
            {
                if (repo.FileNameUtf8 == IntPtr.Zero && repo.FileName != null)
                    repo.FileNameUtf8 = StringUtil.ToNativeUtf8(repo.FileName);
                return repo.FileNameUtf8;
            }
        }

        /// <summary>Whether the repository, or one it holds, is the given file.</summary>
        internal static int _interop_ReposHasFile(IntPtr repos, byte* filename, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return HasFile(Repository(repos), Utf8(filename)) ? 1 : 0;
        }

        private static bool HasFile(Repo repo, string name)
        {
            if (repo.FileName != null && (string.Equals(repo.FileName, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileName(repo.FileName), name, StringComparison.OrdinalIgnoreCase)))
                return true;
            if (repo.Subs != null)
                foreach (IntPtr sub in repo.Subs)
                    if (HasFile(Repository(sub), name))
                        return true;
            return false;
        }

        /// <summary>Whether a file of that name lies beside the repository's file.</summary>
        internal static int _interop_ReposFileExists(IntPtr repos, byte* filename, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Repo repo = Repository(repos);
            if (repo.FileName == null)
                return 0;
            string folder = Directory.Exists(repo.FileName) ? repo.FileName : Path.GetDirectoryName(repo.FileName);
            return File.Exists(Path.Combine(folder, Utf8(filename))) ? 1 : 0;
        }

        internal static int _interop_IReposGetDatasetHashCode(IntPtr repos, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Repo repo = Repository(repos);
            int hash = repo.FileName == null ? (int)repo.Id : StringComparer.OrdinalIgnoreCase.GetHashCode(repo.FileName);
            if (repo.Subs != null)
                foreach (IntPtr sub in repo.Subs)
                    hash = unchecked(hash * 31 + _interop_IReposGetDatasetHashCode(sub, out error, out message));
            return hash;
        }

        /// <summary>A map file holds the countries of the streets registered with it (Geocoding.cs).</summary>
        internal static int _interop_ReposGetCountryById(IntPtr repos, int countryId, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            lock (padlock)
                foreach (Repo file in MapFiles(repos))
                    foreach (MapStreet street in streets)
                        if ((int)street.Country == countryId && OnFile(street.File, file))
                            return countryId;
            return 0;
        }

        internal static void _interop_IReposSetDefault(IntPtr repos, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            defaultRepository = repos;
        }

        internal static IntPtr _interop_IReposGetDefault(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return defaultRepository;
        }

        internal static void _interop_IReposSetThreadCurrent(IntPtr repos, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            threadRepository = repos;
        }

        /// <summary>The repository of this thread, else the default one.</summary>
        internal static IntPtr _interop_IReposGetThreadCurrent(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            IntPtr current = threadRepository != IntPtr.Zero ? threadRepository : defaultRepository;
            if (current == IntPtr.Zero)
                Fail(GBError.NoSuchRepository, "No repository is set for this thread and there is no default.", out error, out message);
            return current;
        }

        internal static IntPtr _interop_IReposGetThreadCurrentOrNull(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return threadRepository != IntPtr.Zero ? threadRepository : defaultRepository;
        }

        internal static IntPtr _interop_UserRepository_Create(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewRepository(new Repo());
        }

        internal static void _interop_UserRepository_SetRectangleQuery(IntPtr repos, NativeRectangleQuery query, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Repository(repos).RectangleQuery = query;
        }

        internal static void _interop_UserRepository_SetNearestQuery(IntPtr repos, NativeDistanceQuery query, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Repository(repos).NearestQuery = query;
        }

        /// <summary>A transactional store: a repository with its SQLite database and the query hooks the managed side set.</summary>
        private sealed class TransactionalStore : Repo
        {
            public IntPtr Db;
        }

        private static IntPtr OpenStore(byte* filename, int flags, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            IntPtr db;
            int rc = sqlite3_open_v2(filename, out db, flags, IntPtr.Zero);
            if (rc != 0)
            {
                Fail(GBError.CouldNotOpenFile, Marshal.PtrToStringAnsi(sqlite3_errmsg(db)), out error, out message);
                sqlite3_close_v2(db);
                return IntPtr.Zero;
            }
            return NewRepository(new TransactionalStore { Db = db, FileName = Marshal.PtrToStringAnsi(new IntPtr(filename)) });
        }

        private static TransactionalStore Store(IntPtr handle)
        {
            return (TransactionalStore)GCHandle.FromIntPtr(handle).Target;
        }

        internal static IntPtr _interop_GBTxOpenOrCreate(byte* filename, out GBError error, out IntPtr message)
        {
            return OpenStore(filename, (int)(DBOpenFlags.OPEN_READWRITE | DBOpenFlags.OPEN_CREATE), out error, out message);
        }

        internal static IntPtr _interop_GBTxOpenReadOnly(byte* filename, out GBError error, out IntPtr message)
        {
            return OpenStore(filename, (int)DBOpenFlags.OPEN_READONLY, out error, out message);
        }

        internal static IntPtr _interop_GBTxGetDBHandle(IntPtr store, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return Store(store).Db;
        }

        internal static void _interop_TransactionalRepository_SetRectangleQuery(IntPtr store, NativeRectangleQuery query, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Store(store).RectangleQuery = query;
        }

        internal static void _interop_TransactionalRepository_SetNearestQuery(IntPtr store, NativeDistanceQuery query, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Store(store).NearestQuery = query;
        }
    }
}
