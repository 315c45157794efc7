/*
 * Declares internal support types: bit-flag and state enums, plain structs for points, basemap
 * ranges and chained feature records, two service interfaces and several callback delegate
 * signatures. None of them holds behaviour of its own. They connect only through their signatures.
 * ITimeCostEstimator takes an EventKind and a ToggleMode along with a time and a start and end,
 * and IRoutingService adds an error event to the lazy route calculator interface it extends.
 */
using System;

namespace Support {

    [Flags]
    internal enum ComponentFlags
    {
        None = 0,

        /// <summary>
        /// The true argument makes any use of LegacyFlag a compile error, so code cannot name bit 1
        /// through this member, while Option2, Option4 and Option8 use the higher bits.
        /// </summary>
        [Obsolete("Small values cannot be deterministically supported and result in incosistent results.", true)]
        LegacyFlag = 1,

        Option2 = 2,
        Option4 = 4,
        Option8 = 8,

        /// <summary>
        /// Bitwise OR is idempotent, so the repeated Option2 adds nothing: 2 | 4 | 2 | 8 = 14.
        /// </summary>
        CombinedA = Option2 | Option4 | Option2 | Option8,

        /// <summary>
        /// An alias with the same value 14, so ToString on 14 may print either name.
        /// </summary>
        CombinedB = CombinedA,
        /// <summary>
        /// 4 | 8 = 12 here, and 2 | 8 = 10 on the next line, matching the numbers in the two names.
        /// </summary>
        Mixed12 = Option4 | Option8,
        Mixed10 = Option2 | Option8,
    }

    internal enum Step
    {
        /// <summary>
        /// Unset is 0, so a Step field that has never been assigned reads as Unset.
        /// </summary>
        Unset = 0,
        First = 1,
        Second = 2,
        Third = 3,
    }

    internal struct IntPoint
    {
        public int X;
        public int Y;
    }

    internal struct BasemapEntry
    {
        internal int Start;
        internal int End;
        internal Zennetia.SyraLor.BasemapLayer Layer;
    }

    internal struct FeatureRecord {
        public System.IntPtr NamePointer;
        public Zennetia.SyraLor.FeatureInfo Info;
        public ushort Flags;
        public ushort Kind;
        /// <summary>
        /// Points to another FeatureRecord, so records can be chained one after another; reading or
        /// writing this field needs an unsafe context.
        /// </summary>
        public unsafe FeatureRecord* Next;
        public System.IntPtr DataPointer;
        public uint Offset;
        public uint Length;
    }

    internal enum EventKind
    {
        None = 0,
        Raised = 1,
        // The route cost (rather than the travel time) asked of an ITimeCostEstimator.
        Cost = 2,
    }

    internal enum SearchPhase
    {
        Idle = 0,
        Searching = 1,
        Complete = 2,
    }

    internal interface ITimeCostEstimator
    {
        double EstimateCost(System.DateTime time, int start, int end, EventKind kind, ToggleMode mode);
        void Reset();
    }

    internal interface IRoutingService : Zennetia.SyraLor.Navigation.ILazyRouteCalculator {
        event Zennetia.SyraLor.Internal.ExceptionHandler ErrorOccurred;
    }

    internal enum IndexType
    {
        BTree,
        RTree
    }

    internal enum ToggleState3
    {
        Disabled = 0,
        Enabled = 1,
    }

    internal enum PlaybackState
    {
        Stopped = 0,
        Playing = 1,
        Paused = 2,
    }

    [NativeType("ReturnLink")]
    internal delegate void NativeLinkCallback(System.IntPtr name, int num_names, int flags, uint start_x, uint start_y, System.IntPtr points, int pt_cnt, int z_start, int z_end, int lref, int ldelta, int rref, int rdelta, ulong linkid, System.IntPtr lzip, System.IntPtr rzip, int tznum, Zennetia.SyraLor.LinkExtraData extraData);

    internal delegate Guid AuthenticateHandler(string username, string password, Guid loginToken);

    [NativeType("DebugCb")]
    internal delegate int DebugStepHandler(int pc, int[] para, int[] heap, int lineno);

    /// <summary>
    /// The result type comes first in the type parameters, unlike Func, so Combiner&lt;int, string,
    /// bool&gt; takes a string and a bool and returns an int.
    /// </summary>
    internal delegate TResult Combiner<TResult, TFirst, TSecond>(TFirst arg1, TSecond arg2);
}
