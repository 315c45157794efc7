/*
 * Wraps five entry points of the native syralor library as static methods. The static constructor
 * runs NativeBindings.Initialize and then binds the DelegateImport-marked fields. Each wrapper
 * follows the same order: throw Settings.LoadError if one is recorded, call the bound delegate
 * with out parameters for an error code and a message pointer, and pass both to
 * NativeErrorChecker.CheckError before returning.
 */
namespace Support
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using Zennetia.SyraLor;

    internal partial class NativeMethods
    {
        /// <summary>
        /// Each field stays null until the static constructor binds it. The attribute gives the
        /// library, the exported symbol and the Cdecl convention, and the field's delegate type
        /// must match that signature.
        /// </summary>
        [DelegateImport("syralor", EntryPoint="_interop_GBTxOpenOrCreate", CallingConvention=CallingConvention.Cdecl)]
        private static OpenOrCreateFunction openOrCreate;
        [DelegateImport("syralor", EntryPoint="_interop_GBTxOpenReadOnly", CallingConvention=CallingConvention.Cdecl)]
        private static OpenReadOnlyFunction openReadOnly;
        [DelegateImport("syralor", EntryPoint="_interop_GBTxGetDBHandle", CallingConvention=CallingConvention.Cdecl)]
        private static GetDbHandleFunction getDbHandle;
        [DelegateImport("syralor", EntryPoint="_interop_TransactionalRepository_SetRectangleQuery", CallingConvention=CallingConvention.Cdecl)]
        private static SetRectangleQueryFunction setRectangleQuery;
        [DelegateImport("syralor", EntryPoint="_interop_TransactionalRepository_SetNearestQuery", CallingConvention=CallingConvention.Cdecl)]
        private static SetNearestQueryFunction setNearestQuery;

        /// <summary>
        /// Runs once before any static member is used, so the wrappers below see bound delegates.
        /// NativeBindings.Initialize runs before the binding step.
        /// </summary>
        static NativeMethods()
        {
            NativeBindings.Initialize();
            DelegateImportAttribute.BindDelegateImports(typeof(NativeMethods));
            return;
        }

        public NativeMethods()
        {
        }

        internal static unsafe IntPtr OpenOrCreate(string filename)
        {
            // A recorded load error ends the call before the delegate is used. The stored
            // exception object itself is thrown, so every call rethrows the same instance.
            if (Zennetia.SyraLor.Settings.LoadError == null)
            {
                IntPtr handle = IntPtr.Zero;
                // The string is UTF-8 encoded with an appended '\0' so native code gets a
                // terminated C string, and fixed pins the array for the call. For "a.db" that is 5
                // bytes; a null filename becomes "\0", an empty C string.
                fixed (byte* name = Encoding.UTF8.GetBytes(filename + '\0'))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    IntPtr errorMessage;
                    handle = openOrCreate(name, out error, out errorMessage);
                    // CheckError receives the code and message pointer right after the call, and
                    // the handle is returned only once CheckError has returned.
                    NativeErrorChecker.CheckError(error, errorMessage);
                }
                return handle;
            }
            throw Zennetia.SyraLor.Settings.LoadError;
        }

        internal static unsafe IntPtr OpenReadOnly(string filename)
        {
            if (Zennetia.SyraLor.Settings.LoadError == null)
            {
                IntPtr handle = IntPtr.Zero;
                fixed (byte* name = Encoding.UTF8.GetBytes(filename + '\0'))
                {
                    Zennetia.SyraLor.Internal.GBError error;
                    IntPtr errorMessage;
                    handle = openReadOnly(name, out error, out errorMessage);
                    NativeErrorChecker.CheckError(error, errorMessage);
                }
                return handle;
            }
            throw Zennetia.SyraLor.Settings.LoadError;
        }

        /// <summary>
        /// Asks the native side for the database handle behind a transaction handle, with the same
        /// load-error and error-checking steps as the openers.
        /// </summary>
        internal static IntPtr GetDbHandle(IntPtr transaction)
        {
            if (Zennetia.SyraLor.Settings.LoadError == null)
            {
                IntPtr handle = IntPtr.Zero;
                Zennetia.SyraLor.Internal.GBError error;
                IntPtr errorMessage;
                handle = getDbHandle(transaction, out error, out errorMessage);
                NativeErrorChecker.CheckError(error, errorMessage);
                return handle;
            }
            throw Zennetia.SyraLor.Settings.LoadError;
        }

        /// <summary>
        /// The query delegate is handed to native code as a function pointer. The marshaler keeps
        /// the delegate alive only for this call, so the caller must hold a reference for as long
        /// as the repository may invoke it.
        /// </summary>
        internal static void SetRectangleQuery(IntPtr repository, NativeRectangleQuery query)
        {
            if (Zennetia.SyraLor.Settings.LoadError == null)
            {
                Zennetia.SyraLor.Internal.GBError error;
                IntPtr errorMessage;
                setRectangleQuery(repository, query, out error, out errorMessage);
                NativeErrorChecker.CheckError(error, errorMessage);
                return;
            }
            throw Zennetia.SyraLor.Settings.LoadError;
        }

        internal static void SetNearestQuery(IntPtr repository, NativeDistanceQuery query)
        {
            if (Zennetia.SyraLor.Settings.LoadError == null)
            {
                Zennetia.SyraLor.Internal.GBError error;
                IntPtr errorMessage;
                setNearestQuery(repository, query, out error, out errorMessage);
                NativeErrorChecker.CheckError(error, errorMessage);
                return;
            }
            throw Zennetia.SyraLor.Settings.LoadError;
        }

        /// <summary>
        /// The byte* parameter receives the pinned, terminated UTF-8 buffer built by the wrappers.
        /// </summary>
        private unsafe delegate IntPtr OpenReadOnlyFunction(byte* _filename, out Zennetia.SyraLor.Internal.GBError delegateError, out IntPtr delegateErrorMessage);

        private delegate void SetNearestQueryFunction([NativeType("TransactionalRepository*")] IntPtr repos, [MarshalHint(UnmanagedType.FunctionPtr)] NativeDistanceQuery del, out Zennetia.SyraLor.Internal.GBError delegateError, out IntPtr delegateErrorMessage);

        private unsafe delegate IntPtr OpenOrCreateFunction(byte* _filename, out Zennetia.SyraLor.Internal.GBError delegateError, out IntPtr delegateErrorMessage);

        private delegate void SetRectangleQueryFunction([NativeType("TransactionalRepository*")] IntPtr repos, [MarshalHint(UnmanagedType.FunctionPtr)] NativeRectangleQuery del, out Zennetia.SyraLor.Internal.GBError delegateError, out IntPtr delegateErrorMessage);

        private delegate IntPtr GetDbHandleFunction([NativeType("TransactionalRepository*")] IntPtr gbtx, out Zennetia.SyraLor.Internal.GBError delegateError, out IntPtr delegateErrorMessage);
    }
}
