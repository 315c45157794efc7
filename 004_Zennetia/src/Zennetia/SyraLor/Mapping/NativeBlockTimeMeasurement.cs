/*
 * Mirrors a native timing record for one rendering block: the rendering stage, a line number, and
 * the query, filter and render times.
 */
using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Mapping
{
    [MakeNativeStruct("blockTimeMeasurement.h", "BlockTimeMeasurement")]
    internal struct NativeBlockTimeMeasurement
    {
        [CustomNativeName("stage")]
        internal RenderingStage Stage;
        [CustomNativeName("lineno")]
        internal int LineNo;
        [CustomNativeName("queryTime")]
        internal uint QueryTime;
        [CustomNativeName("filterTime")]
        internal uint FilterTime;
        [CustomNativeName("renderTime")]
        internal uint RenderTime;
        /// <summary>
        /// Next points to another record, so the records form a singly linked native list.
        /// </summary>
        [CustomNativeType("BlockTimeMeasurement*")]
        [CustomNativeName("next")]
        internal IntPtr Next;
    }
}
