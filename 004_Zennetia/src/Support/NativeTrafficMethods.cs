/*
 * Exposes the native traffic engine's entry points as internal static methods: creating and
 * deleting traffic objects and sources, registering sources, filling link speeds, loading
 * historical files, adding real-time entries and managing link-speed overrides on a routing
 * strategy. Each entry point is held in a private delegate field, and the static constructor binds
 * these fields after NativeBindings.Initialize runs, so the first use of any member triggers that
 * setup. Every wrapper first throws Settings.LoadError if one is stored. Otherwise it calls its
 * delegate with two out parameters, an error code and a message pointer, and hands both to
 * NativeErrorChecker.CheckError before returning. Handles are plain IntPtr values with no
 * ownership tracking here, so pairing each Create with its Delete is left to the callers.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Traffic;
using Zennetia.SyraLor.Internal;

namespace Support { 
    class NativeTrafficMethods
    {
        /// <summary>
        /// Each delegate mirrors one native signature. Handles travel as IntPtr, with NativeType
        /// naming the native pointer type. Every signature ends with an out error code and an out
        /// message pointer, which the wrappers below check after each call.
        /// </summary>
        private delegate IntPtr TrafficCreateDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate void TrafficDeleteDelegate([NativeType("Traffic*")] IntPtr traffic, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate void TrafficRegisterSourceDelegate([NativeType("Traffic*")] IntPtr traffic, [NativeType("ITrafficSource*")] IntPtr source, out GBError delegateError, out IntPtr delegateErrorMessage);
        /// <summary>
        /// The link info buffer crosses as an untyped void pointer plus an element count, so the
        /// delegate carries no type or length information and the caller must supply both
        /// correctly.
        /// </summary>
        private unsafe delegate void TrafficFillLinkSpeedsMphDelegate([NativeType("Traffic*")] IntPtr traffic, void* _linkInfo, int numLinkInfos, out GBError delegateError, out IntPtr delegateErrorMessage);
        private unsafe delegate void TrafficSourceFillLinkSpeedsMphDelegate([NativeType("ITrafficSource*")] IntPtr source, void* _linkInfos, int numLinkInfos, out GBError delegateError, out IntPtr delegateErrorMessage);
        /// <summary>
        /// The callback is marshalled to a native function pointer, so the delegate instance must
        /// stay referenced for as long as the native wrapper may call it.
        /// </summary>
        private delegate IntPtr ManagedSourceWrapperCreateDelegate(TrafficInfoCallback cb, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate void ManagedSourceWrapperDeleteDelegate([NativeType("ManagedTrafficSource*")] IntPtr wrapper, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate IntPtr HistoricalTrafficCreateDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate void HistoricalTrafficDeleteDelegate([NativeType("HistoricalTrafficSource*")] IntPtr traff, out GBError delegateError, out IntPtr delegateErrorMessage);
        /// <summary>
        /// The file name arrives as a pointer to raw bytes, so the managed side must supply both
        /// the encoding and the terminating zero.
        /// </summary>
        private unsafe delegate void HistoricalTrafficLoadFileDelegate([NativeType("HistoricalTrafficSource*")] IntPtr traff, byte* _fname, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate IntPtr RealTimeTrafficSourceCreateDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate void RealTimeTrafficSourceDeleteDelegate([NativeType("RealTimeTrafficSource*")] IntPtr source, out GBError delegateError, out IntPtr delegateErrorMessage);
        /// <summary>
        /// Both times use the native OS_TIME_T type as unsigned 64-bit values; packed and mph are
        /// passed through unchanged.
        /// </summary>
        private delegate void RealTimeAddEntryDelegate([NativeType("RealTimeTrafficSource*")] IntPtr source, [NativeType("OS_TIME_T")] UInt64 startTime, [NativeType("OS_TIME_T")] UInt64 endTime, UInt32 packed, Int32 mph, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate void TrafficSetLinkSpeedOverrideDelegate([NativeType("Traffic*")] IntPtr traffic, [NativeType("RoutingStrategy*")] IntPtr strategy, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate IntPtr TrafficGetLinkSpeedOverrideDelegate([NativeType("RoutingStrategy*")] IntPtr strategy, out GBError delegateError, out IntPtr delegateErrorMessage);
        private delegate void TrafficRemoveLinkSpeedOverrideDelegate([NativeType("RoutingStrategy*")] IntPtr strategy, out GBError delegateError, out IntPtr delegateErrorMessage);

        /// <summary>
        /// All entry points come from the syralor library with the Cdecl convention, and the
        /// compiler does not check that an EntryPoint string matches anything.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_TrafficCreateUnmanaged", CallingConvention = CallingConvention.Cdecl)]
        private static TrafficCreateDelegate trafficCreateUnmanaged;
        [DelegateImport("syralor", EntryPoint = "_interop_TrafficDeleteUnmanaged", CallingConvention = CallingConvention.Cdecl)]
        private static TrafficDeleteDelegate trafficDeleteUnmanaged;
        [DelegateImport("syralor", EntryPoint = "_interop_TrafficRegisterSource", CallingConvention = CallingConvention.Cdecl)]
        private static TrafficRegisterSourceDelegate trafficRegisterSource;
        [DelegateImport("syralor", EntryPoint = "_interop_TrafficFillLinkSpeedsMph", CallingConvention = CallingConvention.Cdecl)]
        private static TrafficFillLinkSpeedsMphDelegate trafficFillLinkSpeedsMph;
        [DelegateImport("syralor", EntryPoint = "_interop_TrafficSourceFillLinkSpeedsMph", CallingConvention = CallingConvention.Cdecl)]
        private static TrafficSourceFillLinkSpeedsMphDelegate trafficSourceFillLinkSpeedsMph;
        [DelegateImport("syralor", EntryPoint = "_interop_ManagedSourceWrapperCreate", CallingConvention = CallingConvention.Cdecl)]
        private static ManagedSourceWrapperCreateDelegate managedSourceWrapperCreate;
        [DelegateImport("syralor", EntryPoint = "_interop_ManagedSourceWrapperDelete", CallingConvention = CallingConvention.Cdecl)]
        private static ManagedSourceWrapperDeleteDelegate managedSourceWrapperDelete;
        [DelegateImport("syralor", EntryPoint = "_interop_HistoricalTrafficCreate", CallingConvention = CallingConvention.Cdecl)]
        private static HistoricalTrafficCreateDelegate historicalTrafficCreate;
        [DelegateImport("syralor", EntryPoint = "_interop_HistoricalTrafficDelete", CallingConvention = CallingConvention.Cdecl)]
        private static HistoricalTrafficDeleteDelegate historicalTrafficDelete;
        [DelegateImport("syralor", EntryPoint = "_interop_HistoricalTrafficLoadFile", CallingConvention = CallingConvention.Cdecl)]
        private static HistoricalTrafficLoadFileDelegate historicalTrafficLoadFile;
        [DelegateImport("syralor", EntryPoint = "_interop_RealTimeTrafficSourceCreate", CallingConvention = CallingConvention.Cdecl)]
        private static RealTimeTrafficSourceCreateDelegate realTimeTrafficSourceCreate;
        [DelegateImport("syralor", EntryPoint = "_interop_RealTimeTrafficSourceDelete", CallingConvention = CallingConvention.Cdecl)]
        private static RealTimeTrafficSourceDeleteDelegate realTimeTrafficSourceDelete;
        [DelegateImport("syralor", EntryPoint = "_interop_RealTimeAddEntry", CallingConvention = CallingConvention.Cdecl)]
        private static RealTimeAddEntryDelegate realTimeAddEntry;
        [DelegateImport("syralor", EntryPoint = "_interop_TrafficSetLinkSpeedOverride", CallingConvention = CallingConvention.Cdecl)]
        private static TrafficSetLinkSpeedOverrideDelegate trafficSetLinkSpeedOverride;
        [DelegateImport("syralor", EntryPoint = "_interop_TrafficGetLinkSpeedOverride", CallingConvention = CallingConvention.Cdecl)]
        private static TrafficGetLinkSpeedOverrideDelegate trafficGetLinkSpeedOverride;
        [DelegateImport("syralor", EntryPoint = "_interop_TrafficRemoveLinkSpeedOverride", CallingConvention = CallingConvention.Cdecl)]
        private static TrafficRemoveLinkSpeedOverrideDelegate trafficRemoveLinkSpeedOverride;
        /// <summary>
        /// Runs once, before the first access to any static member of this class, so every wrapper
        /// below sees bound fields or a failure raised from here.
        /// </summary>
        static NativeTrafficMethods()
        {
            NativeBindings.Initialize();
            // The type is passed so the binder can find the private static fields marked with
            // DelegateImport; Initialize is called before this.
            DelegateImportAttribute.BindDelegateImports(typeof(NativeTrafficMethods));
        }

        /// <summary>
        /// The native handle is returned only after CheckError has seen the error code;
        /// DeleteTraffic is the matching release in this class.
        /// </summary>
        internal static IntPtr CreateTraffic()
        {
            // When Settings.LoadError holds an exception, that same object is thrown and no native
            // call is made; the same guard opens every method below.
            if (Settings.LoadError == null)
            {
                IntPtr result;
                GBError delegateError;
                IntPtr delegateErrorMessage;
                result = trafficCreateUnmanaged(out delegateError, out delegateErrorMessage);
                // The check comes before the return, so the result reaches the caller only if
                // CheckError returns normally.
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
                return result;
            }
            else
            {
                // Throwing the stored exception object resets its stack trace to this point, so
                // each throw reports this method as the origin.
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// Nothing here clears or records the handle, so calling this twice with the same value
        /// passes it to native code twice.
        /// </summary>
        internal static void DeleteTraffic(IntPtr traffic)
        {
            if (Settings.LoadError == null)
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                trafficDeleteUnmanaged(traffic, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// Both handles are opaque and are forwarded untouched; for a managed source this would be
        /// the value from its UnmanagedSource property.
        /// </summary>
        internal static void RegisterTrafficSource(IntPtr traffic, IntPtr source)
        {
            if (Settings.LoadError == null)
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                trafficRegisterSource(traffic, source, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// Casting to void* only drops the element type. The pointer and count reach native code as
        /// given, with no check that numLinkInfos fits the buffer, so the caller must keep the
        /// LinkInfo memory valid and large enough for the whole call.
        /// </summary>
        internal static unsafe void FillLinkSpeedsMph(IntPtr traffic, Zennetia.SyraLor.Traffic.LinkInfo* _linkInfo, Int32 numLinkInfos)
        {
            if (Settings.LoadError == null)
            {
                void* _linkInfo2 = (void*)_linkInfo;
                GBError delegateError;
                IntPtr delegateErrorMessage;
                trafficFillLinkSpeedsMph(traffic, _linkInfo2, numLinkInfos, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// Works like FillLinkSpeedsMph but is addressed to a single source handle rather than a
        /// traffic handle, with the same pointer and count rules.
        /// </summary>
        internal static unsafe void FillSourceLinkSpeedsMph(IntPtr source, Zennetia.SyraLor.Traffic.LinkInfo* _linkInfos, Int32 numLinkInfos)
        {
            if (Settings.LoadError == null)
            {
                void* _linkInfos2 = (void*)_linkInfos;
                GBError delegateError;
                IntPtr delegateErrorMessage;
                trafficSourceFillLinkSpeedsMph(source, _linkInfos2, numLinkInfos, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// The returned wrapper handle holds cb as a native function pointer. The caller must keep
        /// cb referenced until DeleteManagedSourceWrapper, as NativeTrafficSourceBase does with its
        /// callback field.
        /// </summary>
        internal static IntPtr CreateManagedSourceWrapper(TrafficInfoCallback cb)
        {
            if (Settings.LoadError == null)
            {
                IntPtr result;
                GBError delegateError;
                IntPtr delegateErrorMessage;
                result = managedSourceWrapperCreate(cb, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
                return result;
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        internal static void DeleteManagedSourceWrapper(IntPtr wrapper)
        {
            if (Settings.LoadError == null)
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                managedSourceWrapperDelete(wrapper, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// Returns a HistoricalTrafficSource handle; LoadHistoricalTrafficFile and
        /// DeleteHistoricalTraffic both expect that handle, despite their parameters being named
        /// traffic.
        /// </summary>
        internal static IntPtr CreateHistoricalTraffic()
        {
            if (Settings.LoadError == null)
            {
                IntPtr result;
                GBError delegateError;
                IntPtr delegateErrorMessage;
                result = historicalTrafficCreate(out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
                return result;
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        internal static void DeleteHistoricalTraffic(IntPtr traffic)
        {
            if (Settings.LoadError == null)
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                historicalTrafficDelete(traffic, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// A null _fname becomes an empty native string, because concatenating null with '\0'
        /// yields just the terminator.
        /// </summary>
        internal static unsafe void LoadHistoricalTrafficFile(IntPtr traffic, string _fname)
        {
            if (Settings.LoadError == null)
            {
                // Appending '\0' before encoding gives the C-style terminator, and fixed pins the
                // byte array so the pointer stays valid during the native call. For example,
                // "a.csv" becomes six bytes ending in zero, and a name with non-ASCII characters
                // takes more bytes than it has characters.
                fixed (byte* _fname2 = System.Text.Encoding.UTF8.GetBytes(_fname + '\0'))
                {
                    GBError delegateError;
                    IntPtr delegateErrorMessage;
                    historicalTrafficLoadFile(traffic, _fname2, out delegateError, out delegateErrorMessage);
                    NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
                }
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// The handle returned here is the one AddRealTimeEntry and DeleteRealTimeTrafficSource
        /// take.
        /// </summary>
        internal static IntPtr CreateRealTimeTrafficSource()
        {
            if (Settings.LoadError == null)
            {
                IntPtr result;
                GBError delegateError;
                IntPtr delegateErrorMessage;
                result = realTimeTrafficSourceCreate(out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
                return result;
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        internal static void DeleteRealTimeTrafficSource(IntPtr traffic)
        {
            if (Settings.LoadError == null)
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                realTimeTrafficSourceDelete(traffic, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// The two times, the packed value and mph are forwarded unchanged, and nothing here checks
        /// that startTime comes before endTime.
        /// </summary>
        internal static void AddRealTimeEntry(IntPtr source, UInt64 startTime, UInt64 endTime, UInt32 packed, Int32 mph)
        {
            if (Settings.LoadError == null)
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                realTimeAddEntry(source, startTime, endTime, packed, mph, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// Takes both a traffic handle and a strategy handle, while the Get and Remove wrappers
        /// below take only the strategy.
        /// </summary>
        internal static void SetLinkSpeedOverride(IntPtr traffic, IntPtr strategy)
        {
            if (Settings.LoadError == null)
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                trafficSetLinkSpeedOverride(traffic, strategy, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// The returned IntPtr is passed back unchanged after the error check; no null test is made
        /// here.
        /// </summary>
        internal static IntPtr GetLinkSpeedOverride(IntPtr strategy)
        {
            if (Settings.LoadError == null)
            {
                IntPtr result;
                GBError delegateError;
                IntPtr delegateErrorMessage;
                result = trafficGetLinkSpeedOverride(strategy, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
                return result;
            }
            else
            {
                throw Settings.LoadError;
            }
        }
        /// <summary>
        /// Failures surface through the same CheckError path as SetLinkSpeedOverride, so callers
        /// can handle both the same way.
        /// </summary>
        internal static void RemoveLinkSpeedOverride(IntPtr strategy)
        {
            if (Settings.LoadError == null)
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                trafficRemoveLinkSpeedOverride(strategy, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.CheckError(delegateError, delegateErrorMessage);
            }
            else
            {
                throw Settings.LoadError;
            }
        }
    }
}
