using System;
using Support;
using Zennetia.SyraLor.Navigation;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// Describes one link of a computed route. Flags, time zone, time and extra data are built
    /// lazily on first read and cached, so each costs at most one lookup per instance.
    /// </summary>
    public class CustomRoutingInfo
    {
        private uint m_directionsHash;
        private FeatureInfo m_FeatureInfo;
        private IntPtr m_FlagDataStart;
        private IntPtr m_FlagDataEnd;
        private RouteFlag m_Flags;
        private RouteFlag m_LastFlags;
        private long m_time;
        private DateTime m_cachedTime;
        private int index;

        private bool m_timezoneSet;
        private TimeZone? m_timezone;
        private LinkExtraData? m_extraData;

        /// <summary>
        /// The language parameter is kept as the feature info used for native lookups, and
        /// directionsUnits is stored as the index for the time zone lookup.
        /// </summary>
        internal CustomRoutingInfo(LatLon start, LatLon end, float length, IntPtr flagDataStart, IntPtr flagDataEnd, ulong linkId,
                                   LinkCost cost, FeatureInfo language, uint directions, long time, int directionsUnits)
        {
            Start = start;
            End = end;
            Length = length;
            LinkId = linkId;
            CumulativeCost = cost;
            m_directionsHash = directions;
            m_FlagDataStart = flagDataStart;
            m_FlagDataEnd = flagDataEnd;
            m_FeatureInfo = language;
            m_time = time;
            index = directionsUnits;
            m_timezoneSet = false;
            m_cachedTime = DateTime.MinValue;
            m_Flags = null;
            m_LastFlags = null;
        }

        /// <summary>
        /// Identifier of the data file the link came from, passed to every RouteFlag and TimeZone
        /// lookup for this link.
        /// </summary>
        private int fileResultId { get { return (int)m_FeatureInfo.file; } }

        /// <summary>
        /// Start coordinate for the link
        /// </summary>
        public LatLon Start { get; private set; }

        /// <summary>
        /// End coordinate for the link
        /// </summary>
        public LatLon End  { get; private set; }

        /// <summary>
        /// Length of the link in meters
        /// </summary>
        public float Length { get; private set; }

        /// <summary>
        /// The internal linkId
        /// </summary>
        public ulong LinkId { get; private set; }

        /// <summary>
        /// The Cost of the link
        /// </summary>
        public LinkCost CumulativeCost { get; private set; }

        /// <summary>
        /// RouteFlags starting from the beginning of the link
        /// </summary>
        public RouteFlag Flags
        {
            get
            {
                // Built once from the start pointer at offset 0 and reused afterwards, so callers
                // share the same RouteFlag instance.
                if (m_Flags == null)
                {
                    m_Flags = new RouteFlag(fileResultId, m_FlagDataStart, 0);
                }

                return m_Flags;
            }
        }

        /// <summary>
        /// RouteFlags ending from the end of the link, going backwards.
        /// </summary>
        public RouteFlag LastFlags
        {
            get
            {
                if (m_LastFlags == null)
                {
                    // Same caching as Flags, but reads from the end pointer so the flags are
                    // walked backwards from the link end.
                    m_LastFlags = new RouteFlag(fileResultId, m_FlagDataEnd, 0);
                }

                return m_LastFlags;
            }
        }

        /// <summary>
        /// Gets the tz time offset along the link.  
        /// </summary>
        public TimeZone? Timezone
        {
            get
            {
                // A separate flag is needed because the lookup may return null, and a null result
                // must still count as cached so it is not looked up again.
                if (!m_timezoneSet)
                {
                    m_timezone = TimeZone.GetTimeZone(fileResultId, index);
                    m_timezoneSet = true;
                }
                return m_timezone;
            }
        }

        /// <summary>
        /// Gets the time at the Start of the link in DateTime format
        /// </summary>
        public DateTime Time
        {
            get
            {
                // MinValue marks "not yet computed". Because m_time is seconds since the Unix
                // epoch, a link whose time comes out to exactly MinValue would be recomputed on
                // every read.
                if (m_cachedTime == DateTime.MinValue)
                {
                    // m_time is Unix seconds, so a value of 86400 gives 1970-01-02 00:00 UTC. The
                    // result always has DateTimeKind.Utc.
                    m_cachedTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(m_time);
                }
                return m_cachedTime;
            }
        }

        /// <summary>
        /// Gets any extra data that can be associated with the link
        /// </summary>
        public LinkExtraData ExtraData
        {
            get
            {
                // The nullable wrapper marks whether the native call has run yet. Whatever the
                // call writes to the out value is cached, even a default value.
                if (!m_extraData.HasValue)
                {                    
                    LinkExtraData data;                    
                    NativeBindings.GetLinkExtraData(m_FeatureInfo, m_directionsHash, out data);
                    m_extraData = data;
                }

                return m_extraData.Value;
            }

        }
    }
}
