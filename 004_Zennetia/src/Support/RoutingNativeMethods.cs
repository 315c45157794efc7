/*
 * Wraps the native routing entry points of the "syralor" library as internal static methods that
 * take and return raw IntPtr handles for routers, strategies, profiles, behaviors, iterators and
 * link-edit databases. Each entry point has a private delegate type that describes its native
 * signature and a private static field of that type tagged with DelegateImport. The static
 * constructor fills those fields. Every wrapper follows the same path: throw Settings.LoadError if
 * it is set, invoke its delegate with two trailing out parameters for an error code and a message
 * pointer, pass both to NativeErrorChecker.ThrowIfError, then return any result. Callers create
 * and release native objects through the create and delete wrappers here.
 */
#pragma warning disable 108
namespace Support
{
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Internal;
    using Zennetia.SyraLor.Internal.Routing.ContractionHierarchy;
    using Zennetia.SyraLor.Routing;
    using Zennetia.SyraLor.Traffic;
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Holds no instance state. The only shared state is the set of static delegate fields, which
    /// are written during type initialization and then read by every wrapper. Being internal, these
    /// handle-based calls are reachable only from code in the same assembly.
    /// </summary>
    internal class RoutingNativeMethods
    {
        /// <summary>
        /// Library name given to every DelegateImport attribute below, so all entry points resolve
        /// from this one name. Changing it retargets every import at once.
        /// </summary>
        private const string _syralorrouting = "syralor";

        /// <summary>
        /// C# runs this once, before the first access to any static member, so even the very first
        /// wrapper call finds the binding work done. If it throws, the type fails to initialize and
        /// every later use of RoutingNativeMethods raises TypeInitializationException instead of
        /// ever reaching the Settings.LoadError check.
        /// </summary>
        static RoutingNativeMethods()
        {
            // Called first, so the binding on the next line runs only after Initialize has
            // returned without throwing.
            NativeBindings.Initialize();
            // Receives this class's Type. The fields it can act on are the private static delegate
            // fields below, each tagged with a library name, an entry point and the Cdecl calling
            // convention.
            DelegateImportAttribute.BindDelegateImports(typeof(RoutingNativeMethods));
        }

        #region Routing

        /// <summary>
        /// Native signature: the router handle goes in and an int comes back. The last two out
        /// parameters carry an error code and a pointer to an error message, which is the shape
        /// every delegate in this class ends with. Arguments are matched by position, so parameter
        /// order has to mirror the native function exactly.
        /// </summary>
        private delegate int GetNumVirtualsDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        /// <summary>
        /// Assigned during type initialization. The wrapper never invokes it while
        /// Settings.LoadError is set, so a load problem surfaces as that stored exception rather
        /// than as a call through an unassigned field.
        /// </summary>
        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetNumVirtuals", CallingConvention = CallingConvention.Cdecl)]
        private static GetNumVirtualsDelegate _interop_RoutingGetNumVirtuals;

        /// <summary>
        /// Takes a Router* handle and returns the count reported natively. The int reaches the
        /// caller only after ThrowIfError has inspected the error outputs, so a caller holding a
        /// value knows that check has already run.
        /// </summary>
        internal static int GetNumVirtuals(IntPtr routing)
        {
            // Checked on every call, not just once. While Settings.LoadError holds an exception,
            // that same exception object is thrown again on each attempt and no native code runs.
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            int ret = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingGetNumVirtuals(routing, out delegateError, out delegateErrorMessage);
            // Placed before the return so the error code and message pointer from this exact call
            // are inspected first. Moving the return above it would hand back a result that never
            // went through the check.
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate void GetVirtualNumberDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, int num,
            [NativeType("Intersection*")] ref IntPtr inter,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetVirtualNumber", CallingConvention = CallingConvention.Cdecl)]
        private static GetVirtualNumberDelegate _interop_RoutingGetVirtualNumber;

        /// <summary>
        /// Asks for entry num of the router's virtuals and receives an Intersection* through inter.
        /// Because inter is passed by ref, the caller's current value is visible to the native side
        /// and stays as it was unless native code overwrites it. num is forwarded unchecked, so any
        /// range rule lives natively.
        /// </summary>
        internal static void GetVirtualNumber(IntPtr routing, int num, ref IntPtr inter)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingGetVirtualNumber(routing, num, ref inter,
                out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Nine values cross in one native call through ref parameters: distance, a 64-bit link id,
        /// a pointer to flags, a link number, the street FeatureInfo, the other Intersection*, the
        /// previous Link* and a mask. Their positions must stay in the same order as the native
        /// function's parameters.
        /// </summary>
        private delegate void GetLinkUniDetailsDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("Link*")] IntPtr link,
            ref uint distance, [NativeType("uint64")] ref ulong linkid, [NativeType("const link_flags*")] ref IntPtr flags, ref ushort linkno, ref FeatureInfo street,
            [NativeType("Intersection*")] ref IntPtr other, [NativeType("Link*")] ref IntPtr prev, ref uint isMask,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_LinkGetUniDetails", CallingConvention = CallingConvention.Cdecl)]
        private static GetLinkUniDetailsDelegate _interop_LinkGetUniDetails;

        /// <summary>
        /// Forwards every ref argument unchanged, so the caller must pass initialized variables.
        /// Any value not written natively keeps what the caller supplied. flags comes back as a
        /// pointer into native memory, so it can be read only while the native side keeps that data
        /// alive.
        /// </summary>
        internal static void GetLinkUniDetails(IntPtr routing, IntPtr link,
            ref uint distance, ref ulong linkid, ref IntPtr flags, ref ushort linkno, ref FeatureInfo street,
            ref IntPtr other, ref IntPtr prev, ref uint isMask)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_LinkGetUniDetails(routing, link, ref distance, ref linkid, ref flags, ref linkno, ref street,
                ref other, ref prev, ref isMask,
                out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void GetCurrentTimeDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, out double result,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetCurrentTime", CallingConvention = CallingConvention.Cdecl)]
        private static GetCurrentTimeDelegate _interop_RoutingGetCurrentTime;

        /// <summary>
        /// Reads the router's current time into result as a double. The out modifier lets C# treat
        /// result as assigned after the call, although its value comes only from what the native
        /// side wrote.
        /// </summary>
        internal static void GetCurrentTime(IntPtr routing, out double result)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingGetCurrentTime(routing, out result,
                out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void SetCurrentTimeDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, double seconds,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetCurrentTime", CallingConvention = CallingConvention.Cdecl)]
        private static SetCurrentTimeDelegate _interop_RoutingSetCurrentTime;

        /// <summary>
        /// Uses the same router handle as GetCurrentTime. seconds is a double passed by value, so a
        /// fractional value such as 3600.5 reaches the native side unrounded.
        /// </summary>
        internal static void SetCurrentTime(IntPtr routing, double seconds)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetCurrentTime(routing, seconds,
                out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        /// <summary>
        /// The cost function is marked for marshalling as a function pointer, so native code
        /// receives an address through which it can call back into managed code.
        /// </summary>
        private delegate void SetKeepoutDelegate([NativeType("RoutingStrategy*")] IntPtr strat,
            [MarshalHint(UnmanagedType.FunctionPtr)] RoutingStrategy.StrategyCostFunc func,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetKeepout", CallingConvention = CallingConvention.Cdecl)]
        private static SetKeepoutDelegate _interop_RoutingSetKeepout;

        /// <summary>
        /// Nothing in this method stores func after the call returns. If the native strategy keeps
        /// the function pointer for later use, the caller must hold a reference to the delegate for
        /// as long as it may be invoked. Otherwise the garbage collector can reclaim it while
        /// native code still holds the address.
        /// </summary>
        internal static void SetKeepout(IntPtr strat, RoutingStrategy.StrategyCostFunc func)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetKeepout(strat, func, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        /// <summary>
        /// Takes the file name as a raw byte pointer rather than a string, which is why the wrapper
        /// encodes and pins the bytes itself.
        /// </summary>
        private unsafe delegate void DumpNetworkDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, byte* _fname,
            bool routed,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingDumpNetwork", CallingConvention = CallingConvention.Cdecl)]
        private static DumpNetworkDelegate _interop_RoutingDumpNetwork;

        /// <summary>
        /// Sends the router handle, an encoded file name and the routed flag. The native call
        /// happens entirely inside the fixed block below.
        /// </summary>
        internal unsafe static void DumpNetwork(IntPtr routing, string fname, bool routed)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            // Appends '\0' before encoding so the native side sees a terminated UTF-8 string:
            // "net.txt" becomes 8 bytes, the last one zero. A null fname becomes just that single
            // zero byte, because C# concatenation treats null as empty. The array is pinned only
            // inside this block, so the native side must not keep the pointer after the call
            // returns.
            fixed (byte* _fname = Encoding.UTF8.GetBytes(fname + '\0'))
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                _interop_RoutingDumpNetwork(routing, _fname, routed, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            }
        }


        /// <summary>
        /// Returns an int and may fill the other Intersection* and the previous Link* through ref
        /// parameters. Unlike most delegates here, it takes no router handle.
        /// </summary>
        private delegate int IsSuperDelegate([NativeType("Link*")] IntPtr link, [NativeType("Intersection*")] ref IntPtr other, [NativeType("Link*")] ref IntPtr prev,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_LinkIsSuper", CallingConvention = CallingConvention.Cdecl)]
        private static IsSuperDelegate _interop_LinkIsSuper;

        /// <summary>
        /// Works from a Link* alone. The int result is returned unchanged and is not mapped to bool
        /// in this layer, so callers interpret it as the native function defines. other and prev
        /// must be initialized because they are passed by ref.
        /// </summary>
        internal static int IsSuper(IntPtr link, ref IntPtr other, ref IntPtr prev)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            int ret = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_LinkIsSuper(link,ref other,ref prev,
                out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate void SetStrategyProfileDelegate([NativeType("RoutingStrategy*")] IntPtr strat, Country country, [NativeType("RoutingProfile*")] IntPtr profile,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategySetProfile", CallingConvention = CallingConvention.Cdecl)]
        private static SetStrategyProfileDelegate _interop_RoutingStrategySetProfile;

        /// <summary>
        /// Sends a strategy handle, a Country value and a profile handle, in that order. Country
        /// crosses as its underlying integer, so the managed enum numbering must match what the
        /// native side expects.
        /// </summary>
        internal static void SetStrategyProfile(IntPtr strat, Country country, IntPtr profile)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategySetProfile(strat, country, profile, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void SetProfileSpeedDelegate([NativeType("RoutingProfile*")] IntPtr profile, int speedCat, int funcClass, double speed,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingProfileSetSpeed", CallingConvention = CallingConvention.Cdecl)]
        private static SetProfileSpeedDelegate _interop_RoutingProfileSetSpeed;

        /// <summary>
        /// Forwards speedCat and funcClass as plain ints with no range check here. For example,
        /// speedCat 3, funcClass 2 and speed 55.0 arrive natively as exactly those three values,
        /// and an out-of-range pair is caught only if the native side checks it.
        /// </summary>
        internal static void SetProfileSpeed(IntPtr profile, int speedCat, int funcClass, double speed)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingProfileSetSpeed(profile, speedCat, funcClass, speed, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void AllowUTurnsDelegate([NativeType("RoutingStrategy*")] IntPtr strat, bool allowUTurns,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategyAllowUTurns", CallingConvention = CallingConvention.Cdecl)]
        private static AllowUTurnsDelegate _interop_RoutingStrategyAllowUTurns;

        /// <summary>
        /// Sends one bool for a strategy handle. The strategy setters here for U-turns, U-turn
        /// penalty, toll roads, vehicle types, profiles and preferred constraints all take that
        /// same RoutingStrategy* as their first argument.
        /// </summary>
        internal static void AllowUTurns(IntPtr strat, bool allowUTurns)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategyAllowUTurns(strat, allowUTurns, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void IgnoreVehicleTypeInStartEndDelegate([NativeType("RoutingStrategy*")] IntPtr strat, bool IgnoreVehicleTypeInStartEnd,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategyIgnoreVehicleTypeInStartEnd", CallingConvention = CallingConvention.Cdecl)]
        private static IgnoreVehicleTypeInStartEndDelegate _interop_RoutingStrategyIgnoreVehicleTypeInStartEnd;

        /// <summary>
        /// The parameter shares its name with the method. Inside the body,
        /// IgnoreVehicleTypeInStartEnd refers to the bool argument, not the method, so renaming
        /// either one needs care.
        /// </summary>
        internal static void IgnoreVehicleTypeInStartEnd(IntPtr strat, bool IgnoreVehicleTypeInStartEnd)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategyIgnoreVehicleTypeInStartEnd(strat,
                IgnoreVehicleTypeInStartEnd, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void ObeyPreferredConstraintsDelegate([NativeType("RoutingStrategy*")] IntPtr strat, bool obeyPreferredConstraints,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategyObeyPreferredConstraints", CallingConvention = CallingConvention.Cdecl)]
        private static ObeyPreferredConstraintsDelegate _interop_RoutingStrategyObeyPreferredConstraints;

        /// <summary>
        /// Sends a single bool for the strategy handle. The value is forwarded as given, with no
        /// conversion or validation in this layer.
        /// </summary>
        internal static void ObeyPreferredConstraints(IntPtr strat, bool obeyPreferredConstraints)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategyObeyPreferredConstraints(strat, obeyPreferredConstraints,
                out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void SetUTurnPenaltyDelegate([NativeType("RoutingStrategy*")] IntPtr strat, uint penalty,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategySetUTurnPenalty", CallingConvention = CallingConvention.Cdecl)]
        private static SetUTurnPenaltyDelegate _interop_RoutingStrategySetUTurnPenalty;

        /// <summary>
        /// penalty is a uint. An unchecked cast of int -1 yields 4294967295, so negative penalties
        /// cannot be expressed and a careless cast sends a very large value instead.
        /// </summary>
        internal static void SetUTurnPenalty(IntPtr strat, uint penalty)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategySetUTurnPenalty(strat, penalty, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate UIntPtr GetTotalMemoryUsageDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetTotalMemoryUsage", CallingConvention = CallingConvention.Cdecl)]
        private static GetTotalMemoryUsageDelegate _interop_RoutingGetTotalMemoryUsage;

        /// <summary>
        /// Returns a UIntPtr, whose width follows the process: at most 4294967295 in a 32-bit
        /// process and 18446744073709551615 in a 64-bit one. Calling ToUInt32 on the result in a
        /// 64-bit process throws OverflowException once the value exceeds 4294967295.
        /// </summary>
        internal static UIntPtr GetTotalMemoryUsage(IntPtr routing)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            UIntPtr ret = new UIntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingGetTotalMemoryUsage(routing, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate void GetConstraintsDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, LatLon startLoc,
            [NativeType("LinkConstraintData**")] ref IntPtr constraints, uint times, ref Zennetia.SyraLor.TimeZone tz,
            bool wantValidConstraints,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetConstraints", CallingConvention = CallingConvention.Cdecl)]
        private static GetConstraintsDelegate _interop_RoutingGetConstraints;

        /// <summary>
        /// Writes a LinkConstraintData** into constraints for a start location, a uint times value
        /// and a time zone. tz goes by ref, so the native side reads the caller's TimeZone and can
        /// change it. FreeConstraints on the same router accepts that pointer type.
        /// </summary>
        internal static void GetConstraints(IntPtr routing, LatLon startLoc,
            ref IntPtr constraints, uint times, ref Zennetia.SyraLor.TimeZone tz, bool wantValidConstraints)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingGetConstraints(routing, startLoc, ref constraints,
                times, ref tz, wantValidConstraints, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void FreeConstraintsDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            [NativeType("LinkConstraintData**")] IntPtr entries,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingFreeConstraints", CallingConvention = CallingConvention.Cdecl)]
        private static FreeConstraintsDelegate _interop_RoutingFreeConstraints;

        /// <summary>
        /// entries is passed by value, so this call cannot clear the caller's copy. After it
        /// returns, that IntPtr still holds the old address, and the caller should zero it if it
        /// needs to track that the block was handed back.
        /// </summary>
        internal static void FreeConstraints(IntPtr routing, IntPtr entries)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingFreeConstraints(routing, entries, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void GetIntersectionAppearanceDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("IntersectionAppearance*")] IntPtr appearance,
            ref IntersectionAppearanceUnmanaged marshalledAppearance,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetIntersectionAppearance", CallingConvention = CallingConvention.Cdecl)]
        private static GetIntersectionAppearanceDelegate _interop_RoutingGetIntersectionAppearance;

        /// <summary>
        /// The wrapper's loc fills the delegate's appearance slot, an IntersectionAppearance*
        /// handle. The native side fills the managed IntersectionAppearanceUnmanaged through iApp,
        /// so that struct's layout must match the native one field for field.
        /// </summary>
        internal static void GetIntersectionAppearance(IntPtr routing,
            IntPtr loc, ref IntersectionAppearanceUnmanaged iApp)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingGetIntersectionAppearance(routing, loc, ref iApp,
                out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void SetTollRoadsDelegate([NativeType("RoutingStrategy*")] IntPtr strat, int useTolls,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategySetTollRoads", CallingConvention = CallingConvention.Cdecl)]
        private static SetTollRoadsDelegate _interop_RoutingStrategySetTollRoads;

        /// <summary>
        /// useTolls is an int, not a bool. Any int value, including ones other than 0 and 1, is
        /// forwarded unchanged, and its meaning is defined by the native side.
        /// </summary>
        internal static void SetTollRoads(IntPtr strat, int useTolls)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategySetTollRoads(strat, useTolls, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void GetVehicleSpecDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, out VehicleSpec vehicleSpec,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetVehicleSpec", CallingConvention = CallingConvention.Cdecl)]
        private static GetVehicleSpecDelegate _interop_RoutingGetVehicleSpec;

        /// <summary>
        /// Reads the router's vehicle spec into an out parameter. C# treats vehicleSpec as assigned
        /// once the call returns, whatever the native side did.
        /// </summary>
        internal static void GetVehicleSpec(IntPtr routing, out VehicleSpec vehicleSpec)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingGetVehicleSpec(routing, out vehicleSpec, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void SetVehicleSpecDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, VehicleSpec vehicleSpec,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetVehicleSpec", CallingConvention = CallingConvention.Cdecl)]
        private static SetVehicleSpecDelegate _interop_RoutingSetVehicleSpec;

        /// <summary>
        /// Sends vehicleSpec by value on the same router handle that GetVehicleSpec reads from.
        /// </summary>
        internal static void SetVehicleSpec(IntPtr routing, VehicleSpec vehicleSpec)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetVehicleSpec(routing, vehicleSpec, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private unsafe delegate void SetBondedLinksDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr router, [NativeType("uint64*")] void* _links, int numLinks,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetBondedLinks", CallingConvention = CallingConvention.Cdecl)]
        private static SetBondedLinksDelegate _interop_RoutingSetBondedLinks;

        /// <summary>
        /// _links points to numLinks 64-bit ids and is forwarded as void*. The caller must keep
        /// that memory pinned or unmanaged until the call returns. numLinks must not exceed the
        /// block: 3 ids need 24 bytes.
        /// </summary>
        internal unsafe static void SetBondedLinks(IntPtr router, ulong* _links, int numLinks)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetBondedLinks(router, _links, numLinks, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void CreateConstraintWithSpeedLimitDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr router, [NativeType("uint64")] ulong fromLink, [NativeType("uint64*")] ulong[] linkids, int length,
                LatLon startLoc, LatLon firstInterLoc, LatLon endLoc,
                uint speedMph,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingCreateConstraintWithSpeedLimit", CallingConvention = CallingConvention.Cdecl)]
        private static CreateConstraintWithSpeedLimitDelegate _interop_RoutingCreateConstraintWithSpeedLimit;

        /// <summary>
        /// linkids is a managed ulong array marshalled as a pointer to its first element. length is
        /// sent separately and is not compared with linkids.Length here, so it must stay within the
        /// array: an array of 4 ids allows length 0 to 4. speedMph is a uint passed as given.
        /// </summary>
        internal static void CreateConstraintWithSpeedLimit(IntPtr router, ulong fromLink, ulong[] linkids, int length,
            LatLon startLoc, LatLon firstInterLoc, LatLon endLoc, uint speedMph)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingCreateConstraintWithSpeedLimit(router, fromLink, linkids, length,
                startLoc, firstInterLoc, endLoc, speedMph, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void CreateConstraintWithTimePenaltyDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr router, [NativeType("uint64")] ulong fromLink, [NativeType("uint64*")] ulong[] linkids, int length,
                LatLon startLoc, LatLon firstInterLoc, LatLon endLoc,
                uint penaltyCentiseconds,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingCreateConstraintWithTimePenalty", CallingConvention = CallingConvention.Cdecl)]
        private static CreateConstraintWithTimePenaltyDelegate _interop_RoutingCreateConstraintWithTimePenalty;

        /// <summary>
        /// Takes the same arguments as CreateConstraintWithSpeedLimit except the last, a uint
        /// penalty in place of the speed, and the same length rule against linkids applies. A
        /// penalty of 150 reaches the native side as exactly 150, because this layer does no unit
        /// conversion.
        /// </summary>
        internal static void CreateConstraintWithTimePenalty(IntPtr router, ulong fromLink, ulong[] linkids, int length,
            LatLon startLoc, LatLon firstInterLoc, LatLon endLoc, uint penaltyCentiseconds)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingCreateConstraintWithTimePenalty(router, fromLink, linkids, length,
                startLoc, firstInterLoc, endLoc, penaltyCentiseconds, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void ForbidRoadCrossingDelegate([NativeType("RoutingStrategy*")] IntPtr strat, int forbid,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategyForbidRoadCrossing", CallingConvention = CallingConvention.Cdecl)]
        private static ForbidRoadCrossingDelegate _interop_RoutingStrategyForbidRoadCrossing;

        /// <summary>
        /// Arguments are matched by position, so the wrapper's referenceLevel fills the delegate's
        /// forbid slot. The int is forwarded unchanged.
        /// </summary>
        internal static void ForbidRoadCrossing(IntPtr strat, int referenceLevel)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategyForbidRoadCrossing(strat, referenceLevel, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void ResetNetworkDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, RouteResetType type,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingResetNetwork", CallingConvention = CallingConvention.Cdecl)]
        private static ResetNetworkDelegate _interop_RoutingResetNetwork;

        /// <summary>
        /// RouteResetType crosses as its underlying integer, so the managed members and the native
        /// values must line up. Undefined values are not rejected here: (RouteResetType)99 would be
        /// sent as 99.
        /// </summary>
        internal static void ResetNetwork(IntPtr routing, RouteResetType type)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingResetNetwork(routing, type, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void CullRouteDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("IntersectionAppearance*")] ref IntPtr startApp, [NativeType("IntersectionAppearance*")] ref IntPtr finalApp,
            [NativeType("const int *")] IntPtr cancelHandle,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingCullRoute", CallingConvention = CallingConvention.Cdecl)]
        private static CullRouteDelegate _interop_RoutingCullRoute;

        /// <summary>
        /// Arguments are matched by position, so legRoutes fills the delegate's startApp slot and
        /// legTimes fills finalApp, both typed as IntersectionAppearance* refs. cancelHandle is a
        /// const int* and is shared in kind with CalculateMatrix, AddStopNode, InitNetwork,
        /// CalculateRoute, AddStreetLinksAroundLocations and ReplayJournal. The memory it points to
        /// must stay valid for the whole call.
        /// </summary>
        internal static void CullRoute(IntPtr routing, ref IntPtr legRoutes, ref IntPtr legTimes,
            IntPtr cancelHandle)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingCullRoute(routing, ref legRoutes, ref legTimes, cancelHandle, out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate int QueryLinkInfoDelegate(FeatureInfo street, uint link,
            ref GBMarshalHelper.gb_address result, uint[] points, ref int num_points, uint max_points,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_SyraLorQueryLinkInfo", CallingConvention = CallingConvention.Cdecl)]
        private static QueryLinkInfoDelegate _interop_SyraLorQueryLinkInfo;

        /// <summary>
        /// points is a blittable uint array, so the marshaller pins it and values written natively
        /// are visible afterward. max_points is sent independently of points.Length, so with a
        /// uint[100] buffer the caller passes at most 100. num_points goes by ref, so it carries a
        /// value in and may come back changed. The int result is returned as is.
        /// </summary>
        internal static int QueryLinkInfo(FeatureInfo street, uint link, ref GBMarshalHelper.gb_address result, uint[] points, ref int num_points, uint max_points)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            int ret = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_SyraLorQueryLinkInfo(street, link, ref result, points, ref num_points, max_points,
                out delegateError, out delegateErrorMessage);

            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate int QueryStreetLinksWithinRectangleDelegate(ref Rectangle rect, [MarshalHint(UnmanagedType.FunctionPtr)] RouteLinkCallback cb, IntPtr userObj,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_SyraLor_Routing_InflatingBoxesNetworkBuilder_QueryStreetLinksWithinRectangle", CallingConvention = CallingConvention.Cdecl)]
        private static QueryStreetLinksWithinRectangleDelegate _interop_SyraLor_Routing_InflatingBoxesNetworkBuilder_QueryStreetLinksWithinRectangle;

        /// <summary>
        /// rect is passed by ref, so the native side gets the caller's Rectangle by address.
        /// userObj travels as an opaque IntPtr that this class never reads. cb needs to outlive
        /// this call only if the native side keeps the function pointer.
        /// </summary>
        internal static int QueryStreetLinksWithinRectangle(ref Rectangle rect, RouteLinkCallback cb, IntPtr userObj)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            int ret = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_SyraLor_Routing_InflatingBoxesNetworkBuilder_QueryStreetLinksWithinRectangle(ref rect, cb, userObj,
                out delegateError, out delegateErrorMessage);

            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate int QueryStreetLinkRouteClassDelegate([NativeType("uint64")] ulong linkid, Rectangle rect, out NewClassificationData ncData,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_SyraLor_Routing_FixedBoxNetworkBuilder_QueryStreetLinkRouteClass", CallingConvention = CallingConvention.Cdecl)]
        private static QueryStreetLinkRouteClassDelegate _interop_SyraLor_Routing_FixedBoxNetworkBuilder_QueryStreetLinkRouteClass;

        /// <summary>
        /// Here the Rectangle is passed by value, unlike QueryStreetLinksWithinRectangle, so the
        /// native side works on a copy. ncData is an out struct that the caller may read after the
        /// call.
        /// </summary>
        internal static int  QueryStreetLinkRouteClass(ulong linkid, Rectangle rect, out NewClassificationData ncData)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            int ret = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_SyraLor_Routing_FixedBoxNetworkBuilder_QueryStreetLinkRouteClass(linkid, rect, out ncData,
                out delegateError, out delegateErrorMessage);

            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate IntPtr CreateRoutingDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_CreateRouting", CallingConvention = CallingConvention.Cdecl)]
        private static CreateRoutingDelegate _interop_CreateRouting;

        /// <summary>
        /// Takes no input and returns a new Router* handle as IntPtr. An IntPtr has no finalizer,
        /// so nothing releases the router unless DeleteRouting is later called with this handle.
        /// </summary>
        internal static IntPtr CreateRouting()
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_CreateRouting(out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate void DeleteRoutingDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_DeleteRouting", CallingConvention = CallingConvention.Cdecl)]
        private static DeleteRoutingDelegate _interop_DeleteRouting;

        /// <summary>
        /// After this call the caller's IntPtr still holds the same value. Passing it to any other
        /// method here afterward sends a handle the native side has already been asked to delete.
        /// </summary>
        internal static void DeleteRouting(IntPtr routing)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_DeleteRouting(routing, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void ClearNetworkDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingClearNetwork", CallingConvention = CallingConvention.Cdecl)]
        private static ClearNetworkDelegate _interop_RoutingClearNetwork;

        /// <summary>
        /// Needs only the router handle. Compare ResetNetwork, which takes the same handle plus a
        /// RouteResetType.
        /// </summary>
        internal static void ClearNetwork(IntPtr routing)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingClearNetwork(routing, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void SetOnLinkDoneDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [MarshalHint(UnmanagedType.FunctionPtr)] Route.RouteCostCallback del,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetOnLinkDone", CallingConvention = CallingConvention.Cdecl)]
        private static SetOnLinkDoneDelegate _interop_RoutingSetOnLinkDone;

        /// <summary>
        /// Registers the callback on a router, not on a strategy. As with other callbacks here, the
        /// delegate must stay referenced for as long as the native side may call it.
        /// </summary>
        internal static void SetOnLinkDone(IntPtr routing, Route.RouteCostCallback del)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetOnLinkDone(routing, del, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void SetStrategyCustomFuncDelegate([NativeType("RoutingStrategy*")] IntPtr UnmanagedStrategy, [MarshalHint(UnmanagedType.FunctionPtr)] RouteCostEvaluator value, IntPtr customObj,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetStrategyCustomFunc", CallingConvention = CallingConvention.Cdecl)]
        private static SetStrategyCustomFuncDelegate _interop_RoutingSetStrategyCustomFunc;

        /// <summary>
        /// customObj travels beside the evaluator as an opaque IntPtr. This class never
        /// dereferences it, so its meaning and lifetime are the caller's concern.
        /// </summary>
        internal static void SetStrategyCustomFunc(IntPtr UnmanagedStrategy, RouteCostEvaluator value, IntPtr customObj)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetStrategyCustomFunc(UnmanagedStrategy, value, customObj, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        /// <summary>
        /// The managed type is TimeConstraintCallback, while the NativeType hint names
        /// KeyAccessPredicate. The delegate's parameter list therefore has to match that native
        /// predicate signature exactly, or calls through the pointer will misread their arguments.
        /// </summary>
        private delegate void SetStrategyKeyAccessPredicateDelegate([NativeType("RoutingStrategy*")] IntPtr UnmanagedStrategy,
            [NativeType("KeyAccessPredicate")] [MarshalHint(UnmanagedType.FunctionPtr)] TimeConstraintCallback value,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetStrategyKeyAccessPredicate", CallingConvention = CallingConvention.Cdecl)]
        private static SetStrategyKeyAccessPredicateDelegate _interop_RoutingSetStrategyKeyAccessPredicate;

        internal static void SetStrategyKeyAccessPredicate(IntPtr UnmanagedStrategy, TimeConstraintCallback value)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetStrategyKeyAccessPredicate(UnmanagedStrategy, value, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void SetRouteProgressDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            [MarshalHint(UnmanagedType.FunctionPtr)] RouteProgressHolder.RouteProgressCallback progress,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetRouteProgress", CallingConvention = CallingConvention.Cdecl)]
        private static SetRouteProgressDelegate _interop_RoutingSetRouteProgress;

        /// <summary>
        /// Installs a progress callback on the router. The delegate type is nested in
        /// RouteProgressHolder, and the caller must keep the instance alive while routing may
        /// report progress.
        /// </summary>
        internal static void SetRouteProgress(IntPtr routing, RouteProgressHolder.RouteProgressCallback progress)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetRouteProgress(routing, progress, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void BuildStopNodesDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, RouteStopFullUnmanaged[] stops, int numStops,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingBuildStopNodes", CallingConvention = CallingConvention.Cdecl)]
        private static BuildStopNodesDelegate _interop_RoutingBuildStopNodes;

        /// <summary>
        /// stops is a managed array and numStops is sent separately without comparison to
        /// stops.Length, so numStops must not exceed the array's length.
        /// </summary>
        internal static void BuildStopNodes(IntPtr routing, RouteStopFullUnmanaged[] stops, int numStops)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingBuildStopNodes(routing, stops, numStops, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void CalculateMatrixDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, RouteStopFullUnmanaged[] stops, int numStops, ref RouteStopFullUnmanaged aStop, int stopNum,
                    [NativeType("RoutingStrategy*")] IntPtr strat, bool CalcTimeDist, int maxStops, [NativeType("SyraLor::Routing::LinkCost")] LinkCost maxCost, bool obeyConstraints, [NativeType("const int *")] IntPtr cancelHandle,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingCalculateMatrix", CallingConvention = CallingConvention.Cdecl)]
        private static CalculateMatrixDelegate _interop_RoutingCalculateMatrix;

        /// <summary>
        /// Arguments go through in the delegate's order, with calcTimeDist filling the CalcTimeDist
        /// slot. aStop goes by ref, so the native side can write into the caller's struct, and
        /// stopNum is forwarded unchecked. maxCost is a LinkCost passed by value. FreeStopCosts
        /// takes a RouteStopFullUnmanaged by ref together with a time-and-distance flag.
        /// </summary>
        internal static void CalculateMatrix(IntPtr routing, RouteStopFullUnmanaged[] stops, int numStops, ref RouteStopFullUnmanaged aStop, int stopNum, IntPtr strat,
            bool calcTimeDist, int maxStops, LinkCost maxCost, bool obeyConstraints,
            IntPtr cancelHandle)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingCalculateMatrix(routing, stops, numStops, ref aStop, stopNum, strat,
                calcTimeDist, maxStops, maxCost, obeyConstraints, cancelHandle, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void FreeStopCostsDelegate(ref RouteStopFullUnmanaged stop, bool calcTimeAndDist,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingFreeStopCosts", CallingConvention = CallingConvention.Cdecl)]
        private static FreeStopCostsDelegate _interop_RoutingFreeStopCosts;

        /// <summary>
        /// Takes the stop by ref, so the native side works on the caller's own struct rather than a
        /// copy, and any field changes it makes are visible afterward.
        /// </summary>
        internal static void FreeStopCosts(ref RouteStopFullUnmanaged stop, bool calcTimeAndDist)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingFreeStopCosts(ref stop, calcTimeAndDist, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate int AddRouteStopDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, LatLon loc, LatLon other, bool quick,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingAddRouteStop", CallingConvention = CallingConvention.Cdecl)]
        private static AddRouteStopDelegate _interop_RoutingAddRouteStop;

        /// <summary>
        /// Sends two LatLon values by value plus the quick flag, and returns the native int
        /// unchanged.
        /// </summary>
        internal static int AddRouteStop(IntPtr routing, LatLon loc, LatLon other, bool quick)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            int ret = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingAddRouteStop(routing, loc, other, quick, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private unsafe delegate void AddStopNodeDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("RouteStopFull*")] void* _stop, int stopIndex, bool isWaypoint, [NativeType("const int *")] IntPtr cancelHandle,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingAddStopNode", CallingConvention = CallingConvention.Cdecl)]
        private static AddStopNodeDelegate _interop_RoutingAddStopNode;

        /// <summary>
        /// _stop points at one RouteStopFullUnmanaged and is forwarded as void*. The struct must be
        /// pinned or live outside the managed heap for the duration of the call. stopIndex and
        /// isWaypoint are forwarded as given.
        /// </summary>
        internal unsafe static void AddStopNode(IntPtr routing, RouteStopFullUnmanaged* _stop, int stopIndex, bool isWaypoint, IntPtr cancelHandle)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingAddStopNode(routing, _stop, stopIndex, isWaypoint, cancelHandle, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private unsafe delegate void InitNetworkDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("RouteStopFull*")] void* _stops, int numStops,
                   [NativeType("RoutingStrategy*")] IntPtr strat, bool quick, RouteTypes routeType, [NativeType("const int *")] IntPtr cancelHandle,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingInitNetwork", CallingConvention = CallingConvention.Cdecl)]
        private static InitNetworkDelegate _interop_RoutingInitNetwork;

        /// <summary>
        /// stops is a raw pointer to numStops consecutive RouteStopFullUnmanaged structs, so the
        /// block must hold at least that many. routeType crosses as an enum integer, and the
        /// strategy handle is passed alongside.
        /// </summary>
        internal unsafe static void InitNetwork(IntPtr routing, RouteStopFullUnmanaged* stops, int numStops,
            IntPtr strat, bool quick, RouteTypes routeType, IntPtr cancelHandle)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingInitNetwork(routing, stops, numStops,
                strat, quick, routeType, cancelHandle, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        private delegate int CalculateRouteDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("RoutingStrategy*")] IntPtr strategy, int startLegIndex, int numberOfLegs,
            int legStartSecs, RouteTypes routeType, [NativeType("SyraLor::Routing::LinkCost")] LinkCost maxCost, int maxMemoryUsage,
            [NativeType("IntersectionAppearance*")] ref IntPtr startAppPtr, [NativeType("IntersectionAppearance*")] ref IntPtr endAppPtr, ref double seconds,
            bool illegal_retry, [NativeType("LinkConstraintData**")] ref IntPtr violations, out int culled, [NativeType("const int *")] IntPtr cancelHandle,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingCalculateRoute", CallingConvention = CallingConvention.Cdecl)]
        private static CalculateRouteDelegate _interop_RoutingCalculateRoute;

        /// <summary>
        /// seconds is ref, so the caller supplies a starting value and reads back whatever the
        /// native side leaves in it. startAppPtr, endAppPtr and violations are also ref. violations
        /// receives a LinkConstraintData**, the same pointer type that GetConstraints fills and
        /// FreeConstraints accepts. culled is out, so C# treats it as assigned after the call. The
        /// int result is returned unchanged.
        /// </summary>
        internal static int CalculateRoute(IntPtr routing, IntPtr strategy, int startLegIndex, int numberOfLegs,
            int legStartSecs, RouteTypes routeType, LinkCost maxCost, int maxMemoryUsage,
            ref IntPtr startAppPtr, ref IntPtr endAppPtr, ref double seconds,
            bool illegal_retry, ref IntPtr violations, out int culled,
            IntPtr cancelHandle)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            int ret = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingCalculateRoute(routing, strategy, startLegIndex, numberOfLegs,
                legStartSecs, routeType, maxCost, maxMemoryUsage,
                ref startAppPtr, ref endAppPtr, ref seconds,
                illegal_retry, ref violations, out culled, cancelHandle, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private unsafe delegate void AddStreetLinksAroundLocationsDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("RouteStopFull*")] void* _stops, int numStops,
            bool quick, [NativeType("const int *")] IntPtr cancelHandle,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingAddStreetLinksAroundLocations", CallingConvention = CallingConvention.Cdecl)]
        private static AddStreetLinksAroundLocationsDelegate _interop_RoutingAddStreetLinksAroundLocations;

        /// <summary>
        /// Same pointer rules as InitNetwork: stops must address at least numStops structs and stay
        /// in place until the call returns.
        /// </summary>
        internal unsafe static void AddStreetLinksAroundLocations(IntPtr routing, RouteStopFullUnmanaged* stops, int numStops, bool quick,
            IntPtr cancelHandle)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingAddStreetLinksAroundLocations(routing, stops, numStops,
                quick, cancelHandle, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private unsafe delegate int WriteNetworkToFileDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("RoutingStrategy*")] IntPtr strategy, Rectangle bounds, byte* _filename,
            bool includeTurnCosts, bool includeConstraints,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingWriteNetworkToFile", CallingConvention = CallingConvention.Cdecl)]
        private static WriteNetworkToFileDelegate _interop_RoutingWriteNetworkToFile;

        /// <summary>
        /// ret is declared outside the fixed block so it is still in scope after the bytes are
        /// unpinned. If ThrowIfError throws, leaving the block still unpins the array, and the
        /// return is skipped.
        /// </summary>
        internal unsafe static int WriteNetworkToFile(IntPtr routing, IntPtr strategy, Rectangle bounds, String _filename,
            bool includeTurnCosts, bool includeConstraints)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            int ret = 0;
            // Encodes the name with an added '\0' terminator, as the other file-name wrappers do,
            // and pins the array only for the call inside this block.
            fixed (byte* filenameBytes = Encoding.UTF8.GetBytes(_filename + '\0'))
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                ret = _interop_RoutingWriteNetworkToFile(routing, strategy, bounds, filenameBytes, includeTurnCosts, includeConstraints,
                    out delegateError, out delegateErrorMessage);
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            }
            return ret;
        }

        private delegate void GetIntersectionDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("Intersection*")] IntPtr start,
            ref IntersectionUnmanaged iu,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetIntersection", CallingConvention = CallingConvention.Cdecl)]
        private static GetIntersectionDelegate _interop_RoutingGetIntersection;

        /// <summary>
        /// Fills the caller's IntersectionUnmanaged through iu for the Intersection* start. The
        /// struct's layout must match the native one.
        /// </summary>
        internal static void GetIntersection(IntPtr routing, IntPtr start,
            ref IntersectionUnmanaged iu)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingGetIntersection(routing, start, ref iu, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate IntPtr GetIntersectionAtPointDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, LatLon loc,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetIntersectionAtPoint", CallingConvention = CallingConvention.Cdecl)]
        private static GetIntersectionAtPointDelegate _interop_RoutingGetIntersectionAtPoint;

        /// <summary>
        /// Returns an Intersection handle as IntPtr for a LatLon. The result is handed back without
        /// any check for IntPtr.Zero, so callers test it themselves if needed.
        /// </summary>
        internal static IntPtr GetIntersectionAtPoint(IntPtr routing, LatLon loc)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingGetIntersectionAtPoint(routing, loc, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate IntPtr QueryIntersectionAtPointDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, LatLon loc,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingQueryIntersectionAtPoint", CallingConvention = CallingConvention.Cdecl)]
        private static QueryIntersectionAtPointDelegate _interop_RoutingQueryIntersectionAtPoint;

        /// <summary>
        /// Same signature as GetIntersectionAtPoint but bound to a different entry point. Which of
        /// the two suits a caller depends on native behavior, not on anything in this wrapper.
        /// </summary>
        internal static IntPtr QueryIntersectionAtPoint(IntPtr routing, LatLon loc)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingQueryIntersectionAtPoint(routing, loc, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate IntPtr UnmanagedProfileDelegate(bool useAllSuperLinks,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingUnmanagedProfile", CallingConvention = CallingConvention.Cdecl)]
        private static UnmanagedProfileDelegate _interop_RoutingUnmanagedProfile;

        /// <summary>
        /// Returns a RoutingProfile* handle built with the given flag. DeleteProfile takes that
        /// same handle type, and nothing here releases it automatically.
        /// </summary>
        internal static IntPtr UnmanagedProfile(bool useAllSuperLinks)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingUnmanagedProfile(useAllSuperLinks, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate IntPtr UnmanagedStrategyFastestDelegate(
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingUnmanagedStrategyFastest", CallingConvention = CallingConvention.Cdecl)]
        private static UnmanagedStrategyFastestDelegate _interop_RoutingUnmanagedStrategyFastest;

        /// <summary>
        /// Takes no input and returns a RoutingStrategy* handle. DeleteStrategy accepts this handle
        /// type.
        /// </summary>
        internal static IntPtr UnmanagedStrategyFastest()
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingUnmanagedStrategyFastest(out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate IntPtr UnmanagedStrategyShortestDelegate(
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingUnmanagedStrategyShortest", CallingConvention = CallingConvention.Cdecl)]
        private static UnmanagedStrategyShortestDelegate _interop_RoutingUnmanagedStrategyShortest;

        /// <summary>
        /// Same shape as UnmanagedStrategyFastest, bound to a different entry point. It also hands
        /// back a RoutingStrategy* for DeleteStrategy.
        /// </summary>
        internal static IntPtr UnmanagedStrategyShortest()
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingUnmanagedStrategyShortest(out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate IntPtr UnmanagedStrategyForPedestrianDelegate(
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingUnmanagedStrategyForPedestrian", CallingConvention = CallingConvention.Cdecl)]
        private static UnmanagedStrategyForPedestrianDelegate _interop_RoutingUnmanagedStrategyForPedestrian;

        /// <summary>
        /// Third strategy factory of the same shape. The returned handle has no managed owner until
        /// the caller stores it.
        /// </summary>
        internal static IntPtr UnmanagedStrategyForPedestrian()
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingUnmanagedStrategyForPedestrian(out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate void DeleteProfileDelegate([NativeType("RoutingProfile*")] IntPtr profile,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingDeleteProfile", CallingConvention = CallingConvention.Cdecl)]
        private static DeleteProfileDelegate _interop_RoutingDeleteProfile;

        /// <summary>
        /// The profile handle is passed by value, so the caller's copy is unchanged and should not
        /// be reused after this call.
        /// </summary>
        internal static void DeleteProfile(IntPtr profile)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingDeleteProfile(profile, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void DeleteStrategyDelegate([NativeType("RoutingStrategy*")] IntPtr strategy,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingDeleteStrategy", CallingConvention = CallingConvention.Cdecl)]
        private static DeleteStrategyDelegate _interop_RoutingDeleteStrategy;

        /// <summary>
        /// Takes only the strategy handle, with no router. Strategies from any of the three
        /// factories above share this one delete path.
        /// </summary>
        internal static void DeleteStrategy(IntPtr strategy)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingDeleteStrategy(strategy, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void GetIntersectionInfoDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, LatLon loc, ref GBMarshalHelper.gb_address gba,
            ref GBMarshalHelper.GbEdgeInfo gei,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetIntersectionInfo", CallingConvention = CallingConvention.Cdecl)]
        private static GetIntersectionInfoDelegate _interop_RoutingGetIntersectionInfo;

        /// <summary>
        /// Both gba and gei are ref structs that the native side can fill for the given location.
        /// Their managed layouts come from GBMarshalHelper and must match the native ones.
        /// </summary>
        internal static void GetIntersectionInfo(IntPtr routing, LatLon loc, ref GBMarshalHelper.gb_address gba,
            ref GBMarshalHelper.GbEdgeInfo gei)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingGetIntersectionInfo(routing, loc, ref gba, ref gei, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void SetRecordJournalDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, int shouldRecord,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetRecordJournal", CallingConvention = CallingConvention.Cdecl)]
        private static SetRecordJournalDelegate _interop_RoutingSetRecordJournal;

        /// <summary>
        /// shouldRecord is an int, not a bool, and is forwarded unchanged.
        /// </summary>
        internal static void SetRecordJournal(IntPtr routing, int shouldRecord)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetRecordJournal(routing, shouldRecord, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private unsafe delegate void SetJournalFileDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            byte* _filename,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetJournalFile", CallingConvention = CallingConvention.Cdecl)]
        private static SetJournalFileDelegate _interop_RoutingSetJournalFile;

        /// <summary>
        /// Uses the same pin-and-terminate pattern as DumpNetwork. A non-ASCII name such as "é.log"
        /// needs 7 bytes: two for é, four for .log and one for the terminator.
        /// </summary>
        internal unsafe static void SetJournalFile(IntPtr routing, string filename)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            fixed (byte* _filename = Encoding.UTF8.GetBytes(filename + '\0'))
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                _interop_RoutingSetJournalFile(routing, _filename, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            }
        }

        private delegate void ReplayJournalDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("RoutingStrategy*")] IntPtr strat, out int numStops,
            [NativeType("const int *")] IntPtr cancelHandle,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingReplayJournal", CallingConvention = CallingConvention.Cdecl)]
        private static ReplayJournalDelegate _interop_RoutingReplayJournal;

        /// <summary>
        /// numStops is out and is read back after the native call. cancelHandle must stay valid
        /// throughout.
        /// </summary>
        internal static void ReplayJournal(IntPtr routing, IntPtr strat,
            out int numStops, IntPtr cancelHandle)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingReplayJournal(routing, strat, out numStops, cancelHandle, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void GetFullStopsDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("RouteStopFull*")] IntPtr stops,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetFullStops", CallingConvention = CallingConvention.Cdecl)]
        private static GetFullStopsDelegate _interop_RoutingGetFullStops;

        /// <summary>
        /// stops is a caller-supplied RouteStopFull* buffer with no count argument. The buffer has
        /// to be large enough for however many stops the native side writes.
        /// </summary>
        internal static void GetFullStops(IntPtr routing, IntPtr stops)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingGetFullStops(routing, stops, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void ResumeJournalDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingResumeJournal", CallingConvention = CallingConvention.Cdecl)]
        private static ResumeJournalDelegate _interop_RoutingResumeJournal;

        /// <summary>
        /// Takes only the router handle.
        /// </summary>
        internal static void ResumeJournal(IntPtr routing)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingResumeJournal(routing, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void EndJournalDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("RouteStopFull*")] IntPtr fullStops, int numStops,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingEndJournal", CallingConvention = CallingConvention.Cdecl)]
        private static EndJournalDelegate _interop_RoutingEndJournal;

        /// <summary>
        /// Passes a RouteStopFull* block and its count. numStops must not exceed the number of
        /// structs at fullStops.
        /// </summary>
        internal static void EndJournal(IntPtr routing, IntPtr fullStops, int numStops)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingEndJournal(routing, fullStops, numStops, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void EnsureIntersectionExistsDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, LatLon loc,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingEnsureIntersectionExists", CallingConvention = CallingConvention.Cdecl)]
        private static EnsureIntersectionExistsDelegate _interop_RoutingEnsureIntersectionExists;

        /// <summary>
        /// Sends one LatLon by value and returns nothing. Any result stays inside the native
        /// router.
        /// </summary>
        internal static void EnsureIntersectionExists(IntPtr routing, LatLon loc)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingEnsureIntersectionExists(routing, loc, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void EnhanceShortestRoutingDelegate([NativeType("RoutingStrategy*")] IntPtr routing, int boolval,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategyEnhanceShortestRouting", CallingConvention = CallingConvention.Cdecl)]
        private static EnhanceShortestRoutingDelegate _interop_RoutingStrategyEnhanceShortestRouting;

        /// <summary>
        /// The NativeType hint marks the first argument as a RoutingStrategy* even though the
        /// parameter is named routing, so a strategy handle is what goes here. boolval is an int
        /// forwarded as is.
        /// </summary>
        internal static void EnhanceShortestRouting(IntPtr routing, int boolval)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategyEnhanceShortestRouting(routing, boolval, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void ExtraProcessingRatioDelegate([NativeType("RoutingStrategy*")] IntPtr routing, float val,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategyExtraProcessingRatio", CallingConvention = CallingConvention.Cdecl)]
        private static ExtraProcessingRatioDelegate _interop_RoutingStrategyExtraProcessingRatio;

        /// <summary>
        /// As with EnhanceShortestRouting, the first argument is a strategy handle. val is a 32-bit
        /// float, so a double such as 0.1 is narrowed by the caller's cast to about 0.100000001.
        /// </summary>
        internal static void ExtraProcessingRatio(IntPtr routing, float val)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategyExtraProcessingRatio(routing, val, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate IntPtr CreateNetworkIteratorDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingCreateNetworkIterator", CallingConvention = CallingConvention.Cdecl)]
        private static CreateNetworkIteratorDelegate _interop_RoutingCreateNetworkIterator;

        /// <summary>
        /// Returns an iterator handle as IntPtr. NetworkIteratorNext advances it and
        /// DeleteNetworkIterator releases it.
        /// </summary>
        internal static IntPtr CreateNetworkIterator(IntPtr routing)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingCreateNetworkIterator(routing, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate void DeleteNetworkIteratorDelegate([NativeType("NetworkIterator*")] IntPtr iIter,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingDeleteNetworkIterator", CallingConvention = CallingConvention.Cdecl)]
        private static DeleteNetworkIteratorDelegate _interop_RoutingDeleteNetworkIterator;

        /// <summary>
        /// Takes only the iterator, with no router, and leaves the caller's IntPtr unchanged.
        /// </summary>
        internal static void DeleteNetworkIterator(IntPtr iIter)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingDeleteNetworkIterator(iIter, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate IntPtr NetworkIteratorNextDelegate([NativeType("NetworkIterator&")] IntPtr iIter, [NativeType("SyraLor::Routing::Router*")] IntPtr routing,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingNetworkIteratorNext", CallingConvention = CallingConvention.Cdecl)]
        private static NetworkIteratorNextDelegate _interop_RoutingNetworkIteratorNext;

        /// <summary>
        /// The NativeType hint says NetworkIterator&amp;, but the value crosses as the IntPtr that
        /// CreateNetworkIterator returned, along with the router handle. Each call returns one
        /// IntPtr as is.
        /// </summary>
        internal static IntPtr NetworkIteratorNext(IntPtr iIter, IntPtr routing)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingNetworkIteratorNext(iIter, routing, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate void SetLinkEditsDelegate([NativeType("RoutingStrategy*")] IntPtr strat, [NativeType("LinkEditDatabase*")] IntPtr linkEdits,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategySetLinkEdits", CallingConvention = CallingConvention.Cdecl)]
        private static SetLinkEditsDelegate _interop_RoutingStrategySetLinkEdits;

        /// <summary>
        /// Sends a strategy handle and a LinkEditDatabase* handle, such as one from LinkEditCreate.
        /// </summary>
        internal static void SetLinkEdits(IntPtr strat, IntPtr linkEdits)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategySetLinkEdits(strat, linkEdits, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate IntPtr LinkEditCreateDelegate(
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_LinkEditCreate", CallingConvention = CallingConvention.Cdecl)]
        private static LinkEditCreateDelegate _interop_LinkEditCreate;

        /// <summary>
        /// Returns a LinkEditDatabase* handle. LinkEditBuild, LinkEditLookup, SetLinkEdits and
        /// LinkEditDelete all take that same handle type.
        /// </summary>
        internal static IntPtr LinkEditCreate()
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_LinkEditCreate(out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate void LinkEditBuildDelegate([NativeType("LinkEditDatabase*")] IntPtr native, [NativeType("TransactionalRepository*")] IntPtr transactionalRepo,
            [NativeType("LinkEditDatabase::WarningDelegate")] Zennetia.SyraLor.Routing.LinkEdit.CompiledLinkEdits.WarningDelegate warnDel,
            [NativeType("LinkEditDatabase::PolygonQueryDelegate")] Zennetia.SyraLor.Routing.LinkEdit.CompiledLinkEdits.PolygonQueryDelegate polyDel,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_LinkEditBuild", CallingConvention = CallingConvention.Cdecl)]
        private static LinkEditBuildDelegate _interop_LinkEditBuild;

        /// <summary>
        /// Passes two managed delegates and a TransactionalRepository* handle. Both delegates are
        /// nested in CompiledLinkEdits, and the caller must keep them alive for as long as native
        /// code may call them.
        /// </summary>
        internal static void LinkEditBuild(IntPtr native, IntPtr transactionalRepo,
            Zennetia.SyraLor.Routing.LinkEdit.CompiledLinkEdits.WarningDelegate warnDel,
            Zennetia.SyraLor.Routing.LinkEdit.CompiledLinkEdits.PolygonQueryDelegate polyDel)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_LinkEditBuild(native, transactionalRepo, warnDel, polyDel, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate int LinkEditLookupDelegate([NativeType("LinkEditDatabase*")] IntPtr native, ulong linkid, Zennetia.SyraLor.Traffic.TrafficDirectionType direction,
            out int out_speed,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_LinkEditLookup", CallingConvention = CallingConvention.Cdecl)]
        private static LinkEditLookupDelegate _interop_LinkEditLookup;

        /// <summary>
        /// Looks up one 64-bit link id in one direction. out_speed is assigned after the call, and
        /// the int result is returned unchanged for the caller to interpret.
        /// </summary>
        internal static int LinkEditLookup(IntPtr native, ulong linkid, Zennetia.SyraLor.Traffic.TrafficDirectionType direction, out int out_speed)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            int ret = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_LinkEditLookup(native, linkid, direction, out out_speed, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate void LinkEditDeleteDelegate([NativeType("LinkEditDatabase*")] IntPtr native,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_LinkEditDelete", CallingConvention = CallingConvention.Cdecl)]
        private static LinkEditDeleteDelegate _interop_LinkEditDelete;

        /// <summary>
        /// Takes only the database handle. Strategies given this handle through SetLinkEdits still
        /// hold that same pointer value afterward.
        /// </summary>
        internal static void LinkEditDelete(IntPtr native)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_LinkEditDelete(native, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void ClassifyLinksDelegate(LinkClassifierParams parameters, int numRadii, uint[] radii,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_SyraLor_Routing_LinkClassifier_Classify", CallingConvention = CallingConvention.Cdecl)]
        private static ClassifyLinksDelegate _interop_SyraLor_Routing_LinkClassifier_Classify;

        /// <summary>
        /// radii is a managed uint array and numRadii is sent separately, so numRadii must not
        /// exceed radii.Length. parameters goes by value.
        /// </summary>
        internal static void ClassifyLinks(LinkClassifierParams parameters, int numRadii, uint[] radii)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_SyraLor_Routing_LinkClassifier_Classify(parameters, numRadii, radii, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void QuerySuperLinkInfoDelegate(Rectangle rec, [MarshalHint(UnmanagedType.FunctionPtr)] IntPtr handle,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingQuerySuperLinkInfo", CallingConvention = CallingConvention.Cdecl)]
        private static QuerySuperLinkInfoDelegate _interop_RoutingQuerySuperLinkInfo;

        /// <summary>
        /// handle is already an IntPtr yet is still marked FunctionPtr, so the caller passes an
        /// address obtained beforehand, for example from Marshal.GetFunctionPointerForDelegate. The
        /// delegate behind that address must stay referenced during the call.
        /// </summary>
        internal static void QuerySuperLinkInfo(Rectangle rec, IntPtr handle)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingQuerySuperLinkInfo(rec, handle, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private unsafe delegate void RTreeIdxToWKTDelegate(byte* _iBaseName, uint iRepoId,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_SyraLor_Routing_Utils_RTreeIdxToWKT", CallingConvention = CallingConvention.Cdecl)]
        private static RTreeIdxToWKTDelegate _interop_SyraLor_Routing_Utils_RTreeIdxToWKT;

        /// <summary>
        /// Encodes iBaseName with an added terminator and pins it for the call. iRepoId is a uint
        /// passed as given.
        /// </summary>
        internal unsafe static void RTreeIdxToWKT(String iBaseName, uint iRepoId)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            fixed (byte* _iBaseName = Encoding.UTF8.GetBytes(iBaseName + '\0'))
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                _interop_SyraLor_Routing_Utils_RTreeIdxToWKT(_iBaseName, iRepoId, out delegateError, out delegateErrorMessage);
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            }
        }

        private delegate void SetAllowedVehicleTypesDelegate([NativeType("RoutingStrategy*")] IntPtr strat, int funcClass, VehicleType vt,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategySetAllowedVehicleTypes", CallingConvention = CallingConvention.Cdecl)]
        private static SetAllowedVehicleTypesDelegate _interop_RoutingStrategySetAllowedVehicleTypes;

        /// <summary>
        /// Sets a VehicleType value for one funcClass on the strategy. funcClass is forwarded
        /// unchecked.
        /// </summary>
        internal static void SetAllowedVehicleTypes(IntPtr strat, int funcClass, VehicleType vt)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategySetAllowedVehicleTypes(strat, funcClass, vt, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void GetAllowedVehicleTypesDelegate([NativeType("RoutingStrategy*")] IntPtr strat, int funcClass, out VehicleType vt,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingStrategyGetAllowedVehicleTypes", CallingConvention = CallingConvention.Cdecl)]
        private static GetAllowedVehicleTypesDelegate _interop_RoutingStrategyGetAllowedVehicleTypes;

        /// <summary>
        /// Reads the VehicleType for one funcClass into an out value, which is assigned after the
        /// call.
        /// </summary>
        internal static void GetAllowedVehicleTypes(IntPtr strat, int funcClass, out VehicleType vt)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingStrategyGetAllowedVehicleTypes(strat, funcClass, out vt, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void CopyIllegalLinksDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr sourceRouting, [NativeType("SyraLor::Routing::Router*")] IntPtr destRouting, int legIndex,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingCopyIllegalLinks", CallingConvention = CallingConvention.Cdecl)]
        private static CopyIllegalLinksDelegate _interop_RoutingCopyIllegalLinks;

        /// <summary>
        /// Takes two router handles, source first, then the destination. Swapping them reverses the
        /// direction of the copy. legIndex is forwarded unchecked.
        /// </summary>
        internal static void CopyIllegalLinks(IntPtr sourceRouting, IntPtr destRouting, int legIndex)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingCopyIllegalLinks(sourceRouting, destRouting, legIndex, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void GetCalcInfoDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("RouteCalcInfo*")] IntPtr info,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingGetCalcInfo", CallingConvention = CallingConvention.Cdecl)]
        private static GetCalcInfoDelegate _interop_RoutingGetCalcInfo;

        /// <summary>
        /// info is a caller-supplied RouteCalcInfo* that the native side fills, so it must point to
        /// memory of that layout and stay valid during the call.
        /// </summary>
        internal static void GetCalcInfo(IntPtr routing, IntPtr info)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingGetCalcInfo(routing, info, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate IntPtr UnmanagedBehaviorDijkstraDelegate(
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingUnmanagedBehaviorDijkstra", CallingConvention = CallingConvention.Cdecl)]
        private static UnmanagedBehaviorDijkstraDelegate _interop_RoutingUnmanagedBehaviorDijkstra;

        /// <summary>
        /// Takes no input and returns an AbstractRouterBehavior* handle for SetBehavior and
        /// DeleteBehavior.
        /// </summary>
        internal static IntPtr UnmanagedBehaviorDijkstra()
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingUnmanagedBehaviorDijkstra(out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }

        private delegate IntPtr UnmanagedBehaviorContractionHierarchyDelegate(
            [MarshalHint(UnmanagedType.FunctionPtr)] ContractionHierarchyRoute.ContractionHierarchyCallback func,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingUnmanagedBehaviorContractionHierarchy", CallingConvention = CallingConvention.Cdecl)]
        private static UnmanagedBehaviorContractionHierarchyDelegate _interop_RoutingUnmanagedBehaviorContractionHierarchy;

        /// <summary>
        /// Like UnmanagedBehaviorDijkstra, but also receives a callback marshalled as a function
        /// pointer. The caller must keep func referenced for as long as the returned behavior may
        /// invoke it.
        /// </summary>
        internal static IntPtr UnmanagedBehaviorContractionHierarchy(ContractionHierarchyRoute.ContractionHierarchyCallback func)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            IntPtr ret = new IntPtr();
            GBError delegateError;
            IntPtr delegateErrorMessage;
            ret = _interop_RoutingUnmanagedBehaviorContractionHierarchy(func, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
            return ret;
        }


        private delegate void SetBehaviorDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, [NativeType("AbstractRouterBehavior*")] IntPtr UnmanagedBehavior,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetBehavior", CallingConvention = CallingConvention.Cdecl)]
        private static SetBehaviorDelegate _interop_RoutingSetBehavior;

        /// <summary>
        /// Puts a behavior handle on a router. Deleting that behavior through DeleteBehavior while
        /// the router still holds it would leave the router with a released handle.
        /// </summary>
        internal static void SetBehavior(IntPtr routing, IntPtr UnmanagedBehavior)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetBehavior(routing, UnmanagedBehavior, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }


        private delegate void DeleteBehaviorDelegate([NativeType("AbstractRouterBehavior*")] IntPtr behavior,
            out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingDeleteBehavior", CallingConvention = CallingConvention.Cdecl)]
        private static DeleteBehaviorDelegate _interop_RoutingDeleteBehavior;

        /// <summary>
        /// Takes only the behavior handle. The caller's IntPtr keeps its value after the call.
        /// </summary>
        internal static void DeleteBehavior(IntPtr behavior)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingDeleteBehavior(behavior, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private delegate void BehaviorSetPropertiesDelegate([NativeType("AbstractRouterBehavior*")] IntPtr behavior, bool allowsFallback, bool allowsDetour,
         out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_BehaviorSetProperties", CallingConvention = CallingConvention.Cdecl)]
        private static BehaviorSetPropertiesDelegate _interop_BehaviorSetProperties;

        /// <summary>
        /// Sends two bools for a behavior handle and returns nothing.
        /// </summary>
        internal static void BehaviorSetProperties(IntPtr behavior, bool allowsFallback, bool allowsDetour)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_BehaviorSetProperties(behavior, allowsFallback, allowsDetour, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        private unsafe delegate void SetCustomRoutingAccessKeysDelegate([NativeType("SyraLor::Routing::Router*")] IntPtr routing, void* _customRoutingAccessKeys,
         out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport(_syralorrouting, EntryPoint = "_interop_RoutingSetCustomRoutingAccessKeys", CallingConvention = CallingConvention.Cdecl)]
        private static SetCustomRoutingAccessKeysDelegate _interop_RoutingSetCustomRoutingAccessKeys;

        /// <summary>
        /// The typed CustomRoutingAccessKeyList pointer converts implicitly to the delegate's
        /// void*. The list must stay pinned or unmanaged until the call returns.
        /// </summary>
        internal unsafe static void SetCustomRoutingAccessKeys(IntPtr routing, RoutingNativeBridge.CustomRoutingAccessKeyList* _customRoutingAccessKeys)
        {
            if (Settings.LoadError != null)
            {
                throw Settings.LoadError;
            }
            GBError delegateError;
            IntPtr delegateErrorMessage;
            _interop_RoutingSetCustomRoutingAccessKeys(routing, _customRoutingAccessKeys, out delegateError, out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        #endregion
    }
}

#pragma warning restore 108
