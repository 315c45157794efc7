using System;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Exceptions;
using Support;

namespace Zennetia.SyraLor.Traffic
{
    /// <summary>
    /// The Traffic class is used to represent a collection of TrafficSources that can
    /// be used as part of a Routing Context.  They provide live and historical traffic
    /// for routing, and instantaneous travel times and traffic speeds for a particular link
    /// 
    /// The Traffic class implements IDisposable, so it is important to make sure that it either
    /// goes out of scope, or you call Dispose() explicitly when you are finished with it.
    /// </summary>
    [JSONSerializable]
    public class Traffic: IDisposable
    {
        /// <summary>
        /// Holding the adapted sources keeps them reachable while their unmanaged pointers are
        /// registered with the native object.
        /// </summary>
        internal INativeTrafficSource[] traffics;
        private DateTime expires;
        internal IntPtr native;

        /// <summary>
        /// Serialized only for formats up to StopAtVersion 3.6.0.0.
        /// </summary>
        [Serialize(StopAtVersion="3.6.0.0")]
        private bool disposed;

        /// <summary>
        /// Leaves native unset, so a subclass must call Initialize before the object is used.
        /// </summary>
        protected internal Traffic()
        {}
        /// <summary>
        /// Creates a new instance of Traffic object that currently maps loaded live traffic and
        /// historical traffic.
        /// </summary>
        /// <param name="sources">The collection of traffic sources from which to create this</param>
        /// <returns>A new instance of a Traffic object</returns>
        public Traffic(IGenericTrafficSource[] sources)
            : this(sources, DateTime.MaxValue)
		{}
        /// <summary>
        /// Creates a new instance of Traffic object with an expiration
        /// </summary>
        /// <param name="sources">The collection of traffic sources from which to create this</param>
        /// <param name="expires">The date-time at which the traffic is out of date</param>
        /// <returns>A new instance of a Traffic object</returns>
        public Traffic(IGenericTrafficSource[] sources, DateTime expires)
        {
            Initialize(sources, expires);
        }
        /// <summary>
        /// Called when the traffic is deserialized
        /// </summary>
        protected virtual void OnDeserialize() { }
        /// <summary>
        /// This function shouldn't be called, since this version of Traffic only supports
        /// routing
        /// </summary>
        protected virtual void OnSerialize() {
            // Reading DeserializedDetectionProperty during serialization lands here. Because of
            // that, only subclasses that override this method, such as GeostreamTraffic, can be
            // serialized.
            throw new TrafficException("Cannot use Traffic class with GeoStream servers. Use GeoStreamTraffic instead.");
        }

		/// <summary>
		/// This property carries no data. Its getter and setter are hooks that run OnSerialize and
		/// OnDeserialize when the serializer reads or writes it.
		/// </summary>
		[Serialize]
		internal bool DeserializedDetectionProperty { 
			get { OnSerialize(); return true; }
			set { OnDeserialize(); }
		}

        /// <summary>
        /// The licence is checked before the native object is created. A null source throws only
        /// after earlier sources are registered, and Dispose still frees native. An empty array
        /// gives traffic with no sources.
        /// </summary>
        protected void Initialize(IGenericTrafficSource[] sources, DateTime expires)
        {
            SyraLorLicense.CheckCanUseTraffic();
            native = NativeTrafficMethods.CreateTraffic();
            this.expires = expires;
            this.traffics = new INativeTrafficSource[sources.Length];
            for (int i = 0; i < sources.Length; i++)
            {
                IGenericTrafficSource source = sources[i];
                if (source == null)
                {
                    throw new TrafficException("Please call GetLatestTraffic instead to obtain the traffic instance.");
                }
                // Sources are adapted and registered in array order, and traffics keeps the same
                // indices.
                INativeTrafficSource nativeSource = TrafficSourceAdapterFactory.AsNativeTrafficSource(source);
                NativeTrafficMethods.RegisterTrafficSource(this.native, nativeSource.UnmanagedSource);
                this.traffics[i] = nativeSource;
            }
        }
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                NativeTrafficMethods.DeleteTraffic(this.native);
                disposed = true;
            }
        }
        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        ~Traffic(){
            Dispose(false);
        }
		/// <summary>
		/// Gets the expected speed for a road link with id linkId (See IGenericMapSource).  If no traffic information available in map
		/// the road speed limit is used.  Note that if the link of interest is a single TMC section then it's likely that a link id 
		/// of [TMC_link_id] /2 will be calculated
		/// </summary>
        /// <param name="link_id">The id of the link in the syralor map</param>
        /// <param name="direction">The direction of traffic</param>
        /// <param name="time">The time for which you need the traffic speed</param>
        /// <param name="units">The units for which you want the value back.</param>
        public double GetSpeed(UInt64 link_id, TrafficDirectionType direction, DateTime time, SpeedUnit units)
        {
			// No time zone is passed, so the native side receives no time zone pointer.
			return GetSpeedInt(null, link_id, time, null, units, direction);
        }
        /// <summary>
		/// Gets the expected speed for a road link with id linkId (See IGenericMapSource).  If no traffic information available in map
		/// the road speed limit is used.  Note that if the link of interest is a single TMC section then it's likely that a link id 
		/// of [TMC_link_id] /2 will be calculated
		/// </summary>
		/// <param name="time">The departure time that should be used for the calculation.
		/// This time should either be UTC, and timeZone should be set, or in the local timeZone, and the timeZone parameter set
		/// to TimeZone.none</param>
		/// <param name="timeZone">The timeZone that the departure time is local for.  Use TimeZone.None if the departure time
		/// is in UTC, or in another time frame where it does not need to be converted in order for traffic to be accurate</param>
        public double GetSpeed(UInt64 link_id, TrafficDirectionType direction, DateTime time, TimeZone timeZone, SpeedUnit units)
		{
			return GetSpeedInt(null, link_id, time, timeZone, units, direction);
        }
		/// <summary>
		/// Gets the expected speed for a road link with id linkId (See IGenericMapSource).  If no traffic information available in map
		/// the road speed limit is used.  Note that if the link of interest is a single TMC section then it's likely that a link id 
		/// of [TMC_link_id] /2 will be calculated
		/// </summary>
		/// <param name="time">The departure time that should be used for the calculation.
		/// This time should either be UTC, and timeZone should be set, or in the local timeZone, and the timeZone parameter set
		/// to TimeZone.none</param>
		public double GetSpeed(UInt64 link_id, DateTime time, SpeedUnit units)
		{
			return GetSpeedInt(null, link_id, time, null, units, TrafficDirectionType.NotSpecified);
		}
		/// <summary>
		/// Gets the expected speed for a road link with id linkId (See IGenericMapSource).  If no traffic information available in map
		/// the road speed limit is used.  Note that if the link of interest is a single TMC section then it's likely that a link id 
		/// of [TMC_link_id] /2 will be calculated
		/// </summary>
		/// <param name="time">The departure time that should be used for the calculation.
		/// This time should either be UTC, and timeZone should be set, or in the local timeZone, and the timeZone parameter set
		/// to TimeZone.none</param>
		/// <param name="timeZone">The timeZone that the departure time is local for.  Use TimeZone.None if the departure time
		/// is in UTC, or in another time frame where it does not need to be converted in order for traffic to be accurate</param>
		public double GetSpeed(UInt64 link_id, DateTime time, TimeZone timeZone, SpeedUnit units)
		{
			return GetSpeedInt(null, link_id, time, timeZone, units, TrafficDirectionType.NotSpecified);
		}

	    /// <summary>
	    /// Returns -1 when the native call supplies no speed. The check comes before conversion
	    /// because converting -1 would yield a different negative value. A result of 60 mph asked
	    /// for in km/h comes back as about 96.6.
	    /// </summary>
	    unsafe internal double GetSpeedInt(FeatureInfo? optOffset, ulong link_id, DateTime time, TimeZone? timeZone, SpeedUnit units, TrafficDirectionType directionType)
	    {
			LinkInfo info = new LinkInfo();
			info.offset = optOffset ?? FeatureInfo.Unknown;
			info.linkId = link_id;
			if (timeZone.HasValue)
			{
				// The time zone is copied to a local and its address stored. That pointer is only
				// valid until this method returns, so the native call must stay inside it.
				TimeZone value = timeZone.Value;
				info.timeZonePtr = (IntPtr)(&value);
			}
			info.direction = directionType;
			info.time = (UInt64) TimeConverter.ToNativeTime(time);
			info.routeFlagsPtr = new IntPtr(0);
			// The -1 preset means a link the native side leaves untouched reads as "no data".
			info.trafficSpeedMph = -1;

			NativeTrafficMethods.FillLinkSpeedsMph(this.native, &info, 1);

			if (info.trafficSpeedMph < 0)
			{
			    return -1;
			}

	        return MathUtil.ConvertUnits(info.trafficSpeedMph, Zennetia.SyraLor.SpeedUnit.MilesPerHour,units);
	    }
		/// <summary>
	    /// Gets the expected speed for a road link with id linkId (See IGenericMapSource).  This method
	    /// allows you to query a single instance of a TrafficSource.  If no traffic information available in map
	    /// the road speed limit is used.  Note that if the link of interest is a single TMC section then it's likely that a link id 
	    /// of [TMC_link_id] /2 will be calculated
	    /// </summary>
	    /// <param name="date">The departure time that should be used for the calculation.</param>
	    internal static unsafe TrafficInfo GetTrafficSourceLinkSpeed(IntPtr nativeTrafficSource, String[] tmc, DateTime date, TimeZone? timeZone)
	    {
	        LinkInfo info = new LinkInfo();
            // At most MAX_TMCS_PER_LINK (16) codes are written and any extras are dropped. The
            // codes go into LinkInfo's fixed tmcs buffer of 16.
            for (int i = 0; i < tmc.Length && i < MAX_TMCS_PER_LINK; i++)
                *(info.tmcs + i) = LinkIdToTMC.PackTMC(tmc[i]);
			info.time = (UInt64)TimeConverter.ToNativeTime(date);

			if (timeZone.HasValue)
			{
				TimeZone value = timeZone.Value;
			    // This pointer is only valid within this method, like the one in GetSpeedInt.
			    info.timeZonePtr = (IntPtr) (&value);
			}
			info.routeFlagsPtr = new IntPtr(0);
			info.trafficSpeedMph = -1;
	        NativeTrafficMethods.FillSourceLinkSpeedsMph(nativeTrafficSource, &info, 1);
	        // Unlike GetSpeedInt, "no data" is returned as null rather than -1.
	        if (info.trafficSpeedMph >= 0)
	        {
	            return new TrafficInfo(info.trafficSpeedMph);
	        }
	        return null;
	    }

		/// <summary>
		/// Batch form: the caller owns numLinkInfos structs behind linkInfos. Speeds are written in
		/// mph with no sentinel handling or unit conversion.
		/// </summary>
		internal unsafe void GetSpeedInt(LinkInfo* linkInfos, int numLinkInfos)
	    {
	        NativeTrafficMethods.FillLinkSpeedsMph(this.native, linkInfos, numLinkInfos);
	    }

        public DateTime Expires { get { return expires; } }
        internal const int MAX_TMCS_PER_LINK = 16;
    }

    /// <summary>
    /// GeoStreamTraffic is a specific type of traffic for use with GeoStream servers.
    /// 
    /// It does not support route calculation, but can be used for the GetSpeed traffic method.
    /// </summary>
    [JSONSerializable]
    public class GeostreamTraffic: Traffic
    {
        /// <summary>
        /// A placeholder source that gives Initialize one registered source. Any attempt to use it
        /// for local routing throws.
        /// </summary>
        class UnsupportedTrafficSource : ITrafficSource
        {
            public TrafficInfo GetTrafficInfo(string tmc, DateTime time)
            {
                throw new TrafficException("Cannot use GeoStreamTraffic for locally calculated routes");
            }

            public TrafficInfo GetTrafficInfo(string tmc, DateTime time, TimeZone timezone)
            {
                throw new TrafficException("Cannot use GeoStreamTraffic for locally calculated routes");
            }

            public DateTime CreatedTime
            {
                get { throw new TrafficException("Cannot use GeoStreamTraffic for locally calculated routes"); }
            }
        }

        private string m_trafficSource;

        private GeostreamTraffic() { }

		public GeostreamTraffic(string trafficSource)
        {
            m_trafficSource = trafficSource;
            Initialize(new ITrafficSource[]{ new UnsupportedTrafficSource() },DateTime.MaxValue);
        }

        [Serialize]
        private string TrafficSource
        {
            get { return m_trafficSource; }
            // Assigning this (including during deserialization) fetches the latest traffic for the
            // named source and registers that traffic's sources here. The temporary t is disposed
            // once they have been copied.
            set {
                m_trafficSource = value;
                using (Traffic t = GeostreamTrafficFactory.Create(m_trafficSource).GetLatestTraffic())
                {
                    Initialize(t.traffics, DateTime.MaxValue);
                }
            }
        }

        /// <summary>
        /// The empty overrides let GeostreamTraffic pass the serialization hooks that the base
        /// class refuses.
        /// </summary>
        protected override void OnDeserialize()
        {
        }
        protected override void OnSerialize()
        {
        }

    }
}
