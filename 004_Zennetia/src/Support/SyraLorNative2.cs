/*
 * Exposes the syralor library's native functions to managed code as static methods that take and
 * return raw handles. These cover repositories, disk B-trees, file readers, user repositories,
 * routing setup and intersection queries. Each wrapper calls through a delegate-typed static field
 * that the static constructor binds once, so no wrapper can run before that binding. Strings bound
 * for native code become pinned, NUL-terminated UTF-8 buffers that exist only for the length of
 * one call. Handles come back as IntPtr and go out again unchanged. Pairing opening and closing
 * calls, such as OpenDiskBTree with CloseDiskBTree or ReposGetFileReader with ReposFreeFileReader,
 * is left to callers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace Support
{
/// <summary>
/// Managed entry points to the native "syralor" library. Each wrapper checks for a stored load
/// failure, calls the bound native function, then passes the returned error code and message to
/// NativeErrorChecker.HandleGBError.
/// </summary>
internal class SyraLorNative2
{
    /// <summary>
    /// Passed as the library argument of every DelegateImport attribute in this class, so changing
    /// it retargets every binding at once.
    /// </summary>
    const string libdllname = "syralor";

    /// <summary>
    /// Because the type has an explicit static constructor, the runtime runs this once, before the
    /// first access to any static member. NativeBindings.Initialize is called first, and only then
    /// are this type's DelegateImport fields bound. Every wrapper below therefore runs after both
    /// steps.
    /// </summary>
    static SyraLorNative2()
    {
        NativeBindings.Initialize();
        // Given this type so it can reach the private static delegate fields marked with
        // DelegateImport, which no other code in this class assigns. If a field were left null,
        // invoking it in its wrapper would throw NullReferenceException.
        DelegateImportAttribute.BindDelegateImports(typeof(SyraLorNative2));
    }

    /// <summary>
    /// EntryPoint names the native export and CallingConvention.Cdecl the calling convention for
    /// the field below; the same attribute shape repeats for every field in this class.
    /// </summary>
    [DelegateImport(libdllname, EntryPoint = "_interop_ReposGetRepositoryDesktop", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetRepositoryDesktopDelegate _interop_ReposGetRepositoryDesktop;
    /// <summary>
    /// filenames goes to native code as an array of C strings, following the marshalling hint on
    /// its delegate. nbFilenames is passed separately and is not checked against filenames.Length
    /// here, so the caller keeps the two consistent. Unlike the byte* parameters elsewhere, these
    /// strings are not converted to UTF-8 by this class; their encoding follows the marshaller's
    /// LPStr rule. nbRetry and retryInterval pass through unchanged.
    /// </summary>
    internal static IntPtr ReposGetRepositoryDesktop(string[] filenames, int nbFilenames, uint nbRetry, uint retryInterval)
    {
        // A recorded load failure is rethrown as the same exception object on every call, before
        // the delegate field is touched, so no native call is attempted once a load error has been
        // stored.
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        // The native call fills error and error_message through out parameters, which also
        // satisfies C#'s definite-assignment rule before they are read on the next step.
        _result = _interop_ReposGetRepositoryDesktop(filenames, nbFilenames, nbRetry, retryInterval, out error, out error_message);

        // Runs before the return, so a reported error is dealt with before the caller ever
        // receives _result; the message stays a raw IntPtr and any conversion of it is left to
        // HandleGBError.
        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposGetId", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetIdDelegate _interop_ReposGetId;
    /// <summary>
    /// The native id comes back as an unsigned 32-bit value. The initial 0 on _result is always
    /// overwritten by the call, so 0 is returned only when native code itself returns 0.
    /// </summary>
    internal static uint ReposGetId(IntPtr repos)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        uint _result = 0;

        GBError error;
        IntPtr error_message;

        _result = _interop_ReposGetId(repos, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposGetNumRouteFlags", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetNumRouteFlagsDelegate _interop_ReposGetNumRouteFlags;
    /// <summary>
    /// The count is returned as an int exactly as native code gives it, with no range check here.
    /// </summary>
    internal static int ReposGetNumRouteFlags(IntPtr repos)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        int _result = 0;

        GBError error;
        IntPtr error_message;

        _result = _interop_ReposGetNumRouteFlags(repos, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposGetFullFlags", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetFullFlagsDelegate _interop_ReposGetFullFlags;
    /// <summary>
    /// flag is passed as an int with no bounds check against ReposGetNumRouteFlags in this wrapper.
    /// The result is a raw pointer whose meaning and lifetime are set by native code.
    /// </summary>
    internal static IntPtr ReposGetFullFlags(IntPtr repos, int flag)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        _result = _interop_ReposGetFullFlags(repos, flag, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposGetCountryById", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetCountryByIdDelegate _interop_ReposGetCountryById;
    /// <summary>
    /// countryId goes to native code as given and the int result comes back unchanged; no mapping
    /// to Country values is done here.
    /// </summary>
    internal static int ReposGetCountryById(IntPtr repos, int countryId)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        int _result = 0;

        GBError error;
        IntPtr error_message;

        _result = _interop_ReposGetCountryById(repos, countryId, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposFindRepository", CallingConvention = CallingConvention.Cdecl)]
    private static ReposFindRepositoryDelegate _interop_ReposFindRepository;
    /// <summary>
    /// Takes only an id and no repository handle, so the lookup happens entirely on the native
    /// side. The IntPtr result, IntPtr.Zero included, is returned as given.
    /// </summary>
    internal static IntPtr ReposFindRepository(int id)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        _result = _interop_ReposFindRepository(id, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposGetFilename", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetFilenameDelegate _interop_ReposGetFilename;
    /// <summary>
    /// Returns the native filename as a pointer, not a string; converting it, and knowing how long
    /// the text it points to stays valid, is up to the caller.
    /// </summary>
    internal static IntPtr ReposGetFilename(IntPtr repos)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        _result = _interop_ReposGetFilename(repos, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposGetDatasetHashCode", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetDatasetHashCodeDelegate _interop_IReposGetDatasetHashCode;
    internal static int ReposGetDatasetHashCode(IntPtr repos)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        int _result = 0;

        GBError error;
        IntPtr error_message;

        _result = _interop_IReposGetDatasetHashCode(repos, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposSetThreadCurrent", CallingConvention = CallingConvention.Cdecl)]
    private static ReposSetThreadCurrentDelegate _interop_IReposSetThreadCurrent;
    /// <summary>
    /// The parameter named native is typed IRepository* in its delegate, the same handle type the
    /// other repository wrappers take as repos.
    /// </summary>
    internal static void ReposSetThreadCurrent(IntPtr native)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_IReposSetThreadCurrent(native, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposGetThreadCurrent", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetThreadCurrentDelegate _interop_IReposGetThreadCurrent;
    /// <summary>
    /// Takes no arguments and returns a handle. This and ReposGetThreadCurrentOrNull bind distinct
    /// exports, and what either returns when no handle has been set is decided on the native side.
    /// </summary>
    internal static IntPtr ReposGetThreadCurrent()
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        _result = _interop_IReposGetThreadCurrent(out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposGetThreadCurrentOrNull", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetThreadCurrentOrNullDelegate _interop_IReposGetThreadCurrentOrNull;
    internal static IntPtr ReposGetThreadCurrentOrNull()
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        _result = _interop_IReposGetThreadCurrentOrNull(out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposIsMulti", CallingConvention = CallingConvention.Cdecl)]
    private static ReposIsMultiDelegate _interop_IReposIsMulti;
    /// <summary>
    /// The native answer is returned as an int, not turned into bool, so callers make the
    /// comparison themselves; ReposHasFile and ReposFileExists do the same.
    /// </summary>
    internal static int ReposIsMulti(IntPtr repos)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        int _result = 0;

        GBError error;
        IntPtr error_message;

        _result = _interop_IReposIsMulti(repos, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_MReposGetRepositoryCount", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetRepositoryCountDelegate _interop_MReposGetRepositoryCount;
    internal static int ReposGetRepositoryCount(IntPtr repos)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        int _result = 0;

        GBError error;
        IntPtr error_message;

        _result = _interop_MReposGetRepositoryCount(repos, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_MReposGetRepository", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetRepositoryDelegate _interop_MReposGetRepository;
    /// <summary>
    /// num is an int index passed without any check against ReposGetRepositoryCount in this
    /// wrapper.
    /// </summary>
    internal static IntPtr ReposGetRepository(IntPtr repos, int num)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        _result = _interop_MReposGetRepository(repos, num, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposHasFile", CallingConvention = CallingConvention.Cdecl)]
    private static ReposHasFileDelegate _interop_ReposHasFile;
    internal static unsafe int ReposHasFile(IntPtr repos, string _filename)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        int _result = 0;

        // Appending "\0" makes the UTF-8 buffer NUL-terminated: "a.dat" becomes 6 bytes, and "é"
        // becomes 3 because é takes 2 UTF-8 bytes. A null _filename concatenates to just "\0", so
        // native code receives an empty string rather than a null pointer. The fixed statement
        // pins the array so the pointer stays valid for the whole call. A string that holds its
        // own NUL character appears cut short to code that reads up to the first zero byte.
        fixed (byte* filename = Encoding.UTF8.GetBytes(_filename + "\0"))
        {
            GBError error;
            IntPtr error_message;

            _result = _interop_ReposHasFile(repos, filename, out error, out error_message);

            // HandleGBError runs inside the fixed block, so the buffer is still pinned while the
            // error is handled; _result is returned only after the block ends.
            NativeErrorChecker.HandleGBError(error, error_message);
        }

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_MReposConstruct", CallingConvention = CallingConvention.Cdecl)]
    private static ReposConstructDelegate _interop_MReposConstruct;
    /// <summary>
    /// Creates a handle on the native side with no arguments; ReposAddRepository and
    /// ReposRemoveRepository then take a handle as repos and another IRepository* as sub.
    /// </summary>
    internal static IntPtr ReposConstruct()
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        _result = _interop_MReposConstruct(out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_MReposAddRepository", CallingConvention = CallingConvention.Cdecl)]
    private static ReposAddRepositoryDelegate _interop_MReposAddRepository;
    internal static void ReposAddRepository(IntPtr repos, IntPtr sub)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_MReposAddRepository(repos, sub, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_MReposRemoveRepository", CallingConvention = CallingConvention.Cdecl)]
    private static ReposRemoveRepositoryDelegate _interop_MReposRemoveRepository;
    internal static void ReposRemoveRepository(IntPtr repos, IntPtr sub)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_MReposRemoveRepository(repos, sub, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposAddRef", CallingConvention = CallingConvention.Cdecl)]
    private static ReposAddRefDelegate _interop_IReposAddRef;
    /// <summary>
    /// ReposAddRef and ReposRelease bind separate exports on the same IRepository* handle. No count
    /// is kept on the managed side, so balancing the two calls is left to callers.
    /// </summary>
    internal static void ReposAddRef(IntPtr repos)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_IReposAddRef(repos, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposRelease", CallingConvention = CallingConvention.Cdecl)]
    private static ReposReleaseDelegate _interop_IReposRelease;
    internal static void ReposRelease(IntPtr repos)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_IReposRelease(repos, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_MReposLoadFolder", CallingConvention = CallingConvention.Cdecl)]
    private static ReposLoadFolderDelegate _interop_MReposLoadFolder;
    /// <summary>
    /// The path goes through the same NUL-terminated UTF-8 conversion as filenames, so a null _path
    /// reaches native code as an empty string.
    /// </summary>
    internal static unsafe IntPtr ReposLoadFolder(string _path)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        fixed (byte* path = Encoding.UTF8.GetBytes(_path + "\0"))
        {
            GBError error;
            IntPtr error_message;

            _result = _interop_MReposLoadFolder(path, out error, out error_message);

            NativeErrorChecker.HandleGBError(error, error_message);
        }

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposQueryBTree", CallingConvention = CallingConvention.Cdecl)]
    private static ReposQueryBTreeDelegate _interop_IReposQueryBTree;
    /// <summary>
    /// The handler delegate is marshalled for the native call together with the pinned filename and
    /// the 64-bit key. The wrapper keeps no reference to handler after it returns, so if native
    /// code holds the callback beyond this call, the caller has to keep the delegate reachable.
    /// </summary>
    internal static unsafe void ReposQueryBTree(IntPtr native, string _filename, ulong key, Zennetia.SyraLor.Repositories.LocalRepository.BTreeQueryHandler handler)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        fixed (byte* filename = Encoding.UTF8.GetBytes(_filename + "\0"))
        {
            GBError error;
            IntPtr error_message;

            _interop_IReposQueryBTree(native, filename, key, handler, out error, out error_message);

            NativeErrorChecker.HandleGBError(error, error_message);
        }
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposSetDefault", CallingConvention = CallingConvention.Cdecl)]
    private static ReposSetDefaultDelegate _interop_IReposSetDefault;
    internal static void ReposSetDefault(IntPtr native)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_IReposSetDefault(native, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_IReposGetDefault", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetDefaultDelegate _interop_IReposGetDefault;
    internal static IntPtr ReposGetDefault()
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        _result = _interop_IReposGetDefault(out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_OpenDiskBTree", CallingConvention = CallingConvention.Cdecl)]
    private static OpenDiskBTreeDelegate _interop_OpenDiskBTree;
    /// <summary>
    /// The pointer returned here is the handle that QueryDiskBTree and CloseDiskBTree take as
    /// native, typed BTree* in their delegates. The file name uses the same pinned UTF-8 conversion
    /// as the other string parameters.
    /// </summary>
    internal static unsafe IntPtr OpenDiskBTree(string _file)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        fixed (byte* file = Encoding.UTF8.GetBytes(_file + "\0"))
        {
            GBError error;
            IntPtr error_message;

            _result = _interop_OpenDiskBTree(file, out error, out error_message);

            NativeErrorChecker.HandleGBError(error, error_message);
        }

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_QueryDiskBTree", CallingConvention = CallingConvention.Cdecl)]
    private static QueryDiskBTreeDelegate _interop_QueryDiskBTree;
    /// <summary>
    /// Key and handler are passed as in ReposQueryBTree, but against an already opened B-tree
    /// handle and with no filename buffer, so this wrapper needs no unsafe block.
    /// </summary>
    internal static void QueryDiskBTree(IntPtr native, ulong key, Zennetia.SyraLor.Repositories.LocalRepository.BTreeQueryHandler handler)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_QueryDiskBTree(native, key, handler, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_CloseDiskBTree", CallingConvention = CallingConvention.Cdecl)]
    private static CloseDiskBTreeDelegate _interop_CloseDiskBTree;
    /// <summary>
    /// Takes the handle from OpenDiskBTree; nothing here clears or tracks the caller's copy of it,
    /// so the caller must not pass it to QueryDiskBTree afterwards.
    /// </summary>
    internal static void CloseDiskBTree(IntPtr native)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_CloseDiskBTree(native, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposGetFileReader", CallingConvention = CallingConvention.Cdecl)]
    private static ReposGetFileReaderDelegate _interop_ReposGetFileReader;
    /// <summary>
    /// Returns a reader pointer for the named file; ReposFreeFileReader takes both the same repos
    /// and this pointer, typed GBFS_FILE in its delegate.
    /// </summary>
    internal static unsafe IntPtr ReposGetFileReader(IntPtr repos, string _filename)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        fixed (byte* filename = Encoding.UTF8.GetBytes(_filename + "\0"))
        {
            GBError error;
            IntPtr error_message;

            _result = _interop_ReposGetFileReader(repos, filename, out error, out error_message);

            NativeErrorChecker.HandleGBError(error, error_message);
        }

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposFreeFileReader", CallingConvention = CallingConvention.Cdecl)]
    private static ReposFreeFileReaderDelegate _interop_ReposFreeFileReader;
    internal static void ReposFreeFileReader(IntPtr repos, IntPtr file)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_ReposFreeFileReader(repos, file, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposFileExists", CallingConvention = CallingConvention.Cdecl)]
    private static ReposFileExistsDelegate _interop_ReposFileExists;
    /// <summary>
    /// Same pinned UTF-8 filename handling and int result as ReposHasFile, but bound to a different
    /// export.
    /// </summary>
    internal static unsafe int ReposFileExists(IntPtr repos, string _filename)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        int _result = 0;

        fixed (byte* filename = Encoding.UTF8.GetBytes(_filename + "\0"))
        {
            GBError error;
            IntPtr error_message;

            _result = _interop_ReposFileExists(repos, filename, out error, out error_message);

            NativeErrorChecker.HandleGBError(error, error_message);
        }

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_ReposRegisterRoutingProfile", CallingConvention = CallingConvention.Cdecl)]
    private static ReposRegisterRoutingProfileDelegate _interop_ReposRegisterRoutingProfile;
    /// <summary>
    /// country is a plain int here, whereas RepositoryInitRoutingManifest takes a Country value;
    /// profile is passed on as a RoutingProfile* handle.
    /// </summary>
    internal static void ReposRegisterRoutingProfile(IntPtr repo, IntPtr profile, int country)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_ReposRegisterRoutingProfile(repo, profile, country, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_UserRepository_Create", CallingConvention = CallingConvention.Cdecl)]
    private static UserRepositoryCreateDelegate _interop_UserRepository_Create;
    /// <summary>
    /// Returns a handle typed UserRepository* in the setter delegates below, which take it as
    /// repos.
    /// </summary>
    internal static IntPtr UserRepositoryCreate()
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        IntPtr _result;

        GBError error;
        IntPtr error_message;

        _result = _interop_UserRepository_Create(out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);

        return _result;
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_UserRepository_SetRectangleQuery", CallingConvention = CallingConvention.Cdecl)]
    private static UserRepositorySetRectangleQueryDelegate _interop_UserRepository_SetRectangleQuery;
    /// <summary>
    /// del is passed as a function pointer, following the FunctionPtr hint on its delegate. The
    /// wrapper keeps no reference to del once it returns, so if native code stores the pointer, the
    /// caller has to keep the delegate reachable. The same holds for UserRepositorySetNearestQuery.
    /// </summary>
    internal static void UserRepositorySetRectangleQuery(IntPtr repos, NativeRectangleQuery del)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_UserRepository_SetRectangleQuery(repos, del, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_UserRepository_SetNearestQuery", CallingConvention = CallingConvention.Cdecl)]
    private static UserRepositorySetNearestQueryDelegate _interop_UserRepository_SetNearestQuery;
    internal static void UserRepositorySetNearestQuery(IntPtr repos, NativeDistanceQuery del)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_UserRepository_SetNearestQuery(repos, del, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_Repository_RegisterFixedBoxNetworkBuilder", CallingConvention = CallingConvention.Cdecl)]
    private static RepositoryRegisterFixedBoxNetworkBuilderDelegate _interop_Repository_RegisterFixedBoxNetworkBuilder;
    /// <summary>
    /// _index goes through the NUL-terminated UTF-8 conversion; radius and routeClass reach native
    /// code unchanged, with no range checks here.
    /// </summary>
    internal static unsafe void RepositoryRegisterFixedBoxNetworkBuilder(IntPtr repos, string _index, int radius, int routeClass)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        fixed (byte* index = Encoding.UTF8.GetBytes(_index + "\0"))
        {
            GBError error;
            IntPtr error_message;

            _interop_Repository_RegisterFixedBoxNetworkBuilder(repos, index, radius, routeClass, out error, out error_message);

            NativeErrorChecker.HandleGBError(error, error_message);
        }
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_Repository_InitRoutingManifest", CallingConvention = CallingConvention.Cdecl)]
    private static RepositoryInitRoutingManifestDelegate _interop_Repository_InitRoutingManifest;
    internal static unsafe void RepositoryInitRoutingManifest(IntPtr repository, Zennetia.SyraLor.Country country, Zennetia.SyraLor.RepositoryRoutingManifest* manifest, bool loadedBefore)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        // The cast only retypes the pointer and copies nothing, so native code works on the
        // caller's struct itself. manifest must point to memory that stays valid and unmoved for
        // the whole call.
        void* _manifest = (void*)manifest;

        GBError error;
        IntPtr error_message;

        _interop_Repository_InitRoutingManifest(repository, country, _manifest, loadedBefore, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_QueryIntersections", CallingConvention = CallingConvention.Cdecl)]
    private static QueryIntersectionsDelegate _interop_QueryIntersections;
    /// <summary>
    /// According to the NativeType annotations, allocatedIntersections is the address of a uint64
    /// pointer and qty the address of a uint64, so the caller supplies both locations before the
    /// call. The four coordinates pass as doubles in lat1, lon1, lat2, lon2 order.
    /// </summary>
    internal static void QueryIntersections(double lat1, double lon1, double lat2, double lon2, IntPtr allocatedIntersections, IntPtr qty)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_QueryIntersections(lat1, lon1, lat2, lon2, allocatedIntersections, qty, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    [DelegateImport(libdllname, EntryPoint = "_interop_FreeIntersections", CallingConvention = CallingConvention.Cdecl)]
    private static FreeIntersectionsDelegate _interop_FreeIntersections;
    /// <summary>
    /// Takes the same uint64** form as QueryIntersections, so the caller passes the same location
    /// it gave there.
    /// </summary>
    internal static void FreeIntersections(IntPtr allocatedIntersections)
    {
        if(Settings.LoadError != null) throw Settings.LoadError;

        GBError error;
        IntPtr error_message;

        _interop_FreeIntersections(allocatedIntersections, out error, out error_message);

        NativeErrorChecker.HandleGBError(error, error_message);
    }

    /// <summary>
    /// Each delegate type below fixes the native signature of one export. Its leading parameters
    /// match its wrapper, followed by the out error code and out message pointer that every export
    /// here fills. NativeType records the C type of a parameter and MarshalHint the marshalling
    /// asked for.
    /// </summary>
    private delegate void UserRepositorySetNearestQueryDelegate([NativeType("UserRepository*")] IntPtr repos, [MarshalHint(UnmanagedType.FunctionPtr)] NativeDistanceQuery del, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate int ReposGetDatasetHashCodeDelegate([NativeType("IRepository*")] IntPtr repos, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate void ReposAddRefDelegate([NativeType("IRepository*")] IntPtr repos, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate void CloseDiskBTreeDelegate([NativeType("BTree*")] IntPtr native, out GBError delegateError, out IntPtr delegateErrorMessage);
    private unsafe delegate int ReposFileExistsDelegate([NativeType("IRepository*")] IntPtr repos, byte* _filename, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate void ReposReleaseDelegate([NativeType("IRepository*")] IntPtr repos, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate IntPtr UserRepositoryCreateDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);
    private unsafe delegate IntPtr OpenDiskBTreeDelegate(byte* _file, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate void ReposRemoveRepositoryDelegate([NativeType("IRepository*")] IntPtr repos, [NativeType("IRepository*")] IntPtr sub, out GBError delegateError, out IntPtr delegateErrorMessage);
    private unsafe delegate IntPtr ReposGetFileReaderDelegate([NativeType("IRepository*")] IntPtr repos, byte* _filename, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate void ReposSetDefaultDelegate([NativeType("IRepository*")] IntPtr native, out GBError delegateError, out IntPtr delegateErrorMessage);
    /// <summary>
    /// The string array is marked as an LPArray of LPStr with C type const char **, so the
    /// marshaller builds the array of C strings. No length travels with it except nbFilenames.
    /// </summary>
    private delegate IntPtr ReposGetRepositoryDesktopDelegate([MarshalHint(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] [NativeType("const char **")] string[] filenames, int nbFilenames, uint nbRetry, uint retryInterval, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate int ReposGetCountryByIdDelegate([NativeType("IRepository*")] IntPtr repos, int countryId, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate void ReposSetThreadCurrentDelegate([NativeType("IRepository*")] IntPtr repos, out GBError delegateError, out IntPtr delegateErrorMessage);
    private unsafe delegate void RepositoryRegisterFixedBoxNetworkBuilderDelegate([NativeType("Repository*")] IntPtr repos, byte* _index, int radius, int routeClass, out GBError delegateError, out IntPtr delegateErrorMessage);
    private unsafe delegate int ReposHasFileDelegate([NativeType("IRepository*")] IntPtr repos, byte* _filename, out GBError delegateError, out IntPtr delegateErrorMessage);
    /// <summary>
    /// Only the uint64** location is passed; no count goes with it.
    /// </summary>
    private delegate void FreeIntersectionsDelegate([NativeType("uint64**")] IntPtr allocatedIntersections, out GBError delegateError, out IntPtr delegateErrorMessage);
    /// <summary>
    /// Both pointer parameters are plain IntPtr on the managed side, so nothing here allocates or
    /// reads the memory they point to.
    /// </summary>
    private delegate void QueryIntersectionsDelegate(double lat1, double lon1, double lat2, double lon2, [NativeType("uint64**")] IntPtr allocatedIntersections, [NativeType("uint64*")] IntPtr qty, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate uint ReposGetIdDelegate([NativeType("IRepository*")] IntPtr repos, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate IntPtr ReposConstructDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate IntPtr ReposGetRepositoryDelegate([NativeType("IRepository*")] IntPtr repos, int num, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate void ReposRegisterRoutingProfileDelegate([NativeType("Repository*")] IntPtr repo, [NativeType("RoutingProfile*")] IntPtr profile, int country, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate int ReposIsMultiDelegate([NativeType("IRepository*")] IntPtr repos, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate void ReposAddRepositoryDelegate([NativeType("IRepository*")] IntPtr repos, [NativeType("IRepository*")] IntPtr sub, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate IntPtr ReposGetDefaultDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate IntPtr ReposGetThreadCurrentOrNullDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate IntPtr ReposGetFilenameDelegate([NativeType("IRepository*")] IntPtr repos, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate IntPtr ReposGetThreadCurrentDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate IntPtr ReposGetFullFlagsDelegate([NativeType("IRepository*")] IntPtr repos, int flag, out GBError delegateError, out IntPtr delegateErrorMessage);
    /// <summary>
    /// The manifest travels as void*, so this signature is independent of the struct's managed
    /// layout.
    /// </summary>
    private unsafe delegate void RepositoryInitRoutingManifestDelegate([NativeType("Repository*")] IntPtr repository, Zennetia.SyraLor.Country country, void* _manifest, bool loadedBefore, out GBError delegateError, out IntPtr delegateErrorMessage);
    private unsafe delegate IntPtr ReposLoadFolderDelegate(byte* _path, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate int ReposGetRepositoryCountDelegate([NativeType("IRepository*")] IntPtr repos, out GBError delegateError, out IntPtr delegateErrorMessage);
    /// <summary>
    /// key is annotated as uint64 on the native side, matching the managed ulong in size; handler
    /// is passed with default delegate marshalling.
    /// </summary>
    private unsafe delegate void ReposQueryBTreeDelegate([NativeType("IRepository*")] IntPtr native, byte* _filename, [NativeType("uint64")] ulong key, Zennetia.SyraLor.Repositories.LocalRepository.BTreeQueryHandler handler, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate void UserRepositorySetRectangleQueryDelegate([NativeType("UserRepository*")] IntPtr repos, [MarshalHint(UnmanagedType.FunctionPtr)] NativeRectangleQuery del, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate IntPtr ReposFindRepositoryDelegate(int id, out GBError delegateError, out IntPtr delegateErrorMessage);
    /// <summary>
    /// The @ prefix lets the C# keyword file serve as a parameter name; its C type is GBFS_FILE,
    /// the value ReposGetFileReader returns.
    /// </summary>
    private delegate void ReposFreeFileReaderDelegate([NativeType("IRepository*")] IntPtr repos, [NativeType("GBFS_FILE")] IntPtr @file, out GBError delegateError, out IntPtr delegateErrorMessage);
    private delegate int ReposGetNumRouteFlagsDelegate([NativeType("IRepository*")] IntPtr repos, out GBError delegateError, out IntPtr delegateErrorMessage);
    /// <summary>
    /// Unlike ReposQueryBTreeDelegate, this signature has no filename, because the B-tree is
    /// reached through its BTree* handle.
    /// </summary>
    private delegate void QueryDiskBTreeDelegate([NativeType("BTree*")] IntPtr native, [NativeType("uint64")] ulong key, Zennetia.SyraLor.Repositories.LocalRepository.BTreeQueryHandler handler, out GBError delegateError, out IntPtr delegateErrorMessage);
}

}
