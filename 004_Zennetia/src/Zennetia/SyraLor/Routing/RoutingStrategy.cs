using System;
using System.Xml;
using System.Collections;
using System.Globalization;
using System.Xml.Serialization;
using System.Collections.Generic;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.GeoFence;
using Zennetia.SyraLor.Routing.LinkEdit;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Traffic;
using Support;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// Base for all strategies: each option setter stores the value in a managed field and also
    /// pushes it into the native strategy at once, so the getters and the native state stay in
    /// step. Subclasses supply the native handle and release it.
    /// </summary>
    [JSONSerializable]
    public abstract class RoutingStrategy : IDisposable
    {
        /// <summary>
        /// Upper bound in seconds for the turn penalties accepted by RoutingStrategyFastest: 300 s,
        /// which is five minutes.
        /// </summary>
        protected const int ConstraintViolationMaxPenaltySeconds = 300;
        /// <summary>
        /// Native costs count hundredths of a second, so seconds are multiplied by 100 before they
        /// reach native code. An 80 s penalty is sent as 8000.
        /// </summary>
        protected const uint RoutingCostSecondsMultiplier = 100;

        /// <summary>
        /// Until changed, U-turns and toll roads are allowed and the processing ratio is 1, its
        /// lowest valid value.
        /// </summary>
        private bool m_allowUTurns = true;
        private float m_extraProcessingRatio = 1f;
        private bool m_obeyPreferredConstraints;
        private RoadCrossingBehavior m_roadCrossingBehavior;
        private bool m_enhancedShortestRouting;

        private LinkEdit.CompiledLinkEdits m_LinkEdits;

        /// <summary>
        /// Per-country profiles. GetProfile falls back to m_defaultProfile for a country with no
        /// entry here.
        /// </summary>
        protected Dictionary<Country, RoutingProfile> _profiles = new Dictionary<Country, RoutingProfile>();
        private bool m_useTollRoads = true;

        /// <summary>
        /// Valid functional classes are 1 to 6 inclusive. Any other value throws
        /// InvalidFunctionalClassException before native code is reached.
        /// </summary>
        private static void CheckFunctionalClass(int funcClass)
        {
            if (funcClass > 6 || funcClass < 1)
                throw new InvalidFunctionalClassException();
        }

        /// <summary>
        /// Setting this member overrides the default ability for functional classes 1 to 6 to be
        /// acccessed by heavy vehicles. Setting this can influence the results returned. Any
        /// idea about how and when to use this is probably also a good idea to ask ZENNETIA support first.
        /// </summary>
        [OptionalMember, Serialize]
        internal VehicleType[] allowedVehicleTypes
        {
            // Returns a new six-element array each call, with index 0 holding class 1 and index 5
            // holding class 6. Changing the array does not change the strategy.
            get
            {
                var allowed = new VehicleType[6];
                for (int i = 1; i <= 6; i++)
                    RoutingNativeMethods.GetAllowedVehicleTypes(UnmanagedStrategy, i, out allowed[i - 1]);
                return allowed;
            }
            // Expects at least six elements, where value[i - 1] applies to class i. A null or
            // shorter array throws partway through, after the earlier classes have already been
            // applied.
            set
            {
                for (int i = 1; i <= 6; i++)
                    RoutingNativeMethods.SetAllowedVehicleTypes(UnmanagedStrategy, i, value[i - 1]);
            }
        }

        /// <summary>
        /// Setting this member overrides the default ability for functional classes 1 to 6 to be
        /// acccessed by heavy vehicles. Setting this can influence the results returned. Any
        /// idea about how and when to use this is probably also a good idea to ask ZENNETIA support first.
        /// </summary>
        public void SetAllowedVehicleTypes(int funcClass, VehicleType vehicleType)
        {
            CheckFunctionalClass(funcClass);
            RoutingNativeMethods.SetAllowedVehicleTypes(UnmanagedStrategy, funcClass, vehicleType);

        }

        /// <summary>
        /// Setting this member overrides the default ability for functional classes 1 to 6 to be
        /// acccessed by heavy vehicles. Setting this can influence the results returned. Any
        /// idea about how and when to use this is probably also a good idea to ask ZENNETIA support first.
        /// </summary>
        public VehicleType GetAllowedVehicleTypes(int funcClass)
        {
            CheckFunctionalClass(funcClass);
            RoutingNativeMethods.GetAllowedVehicleTypes(UnmanagedStrategy, funcClass, out var allowed);
            return allowed;
        }

        /// <summary>
        /// Write-only member filled from serialized Base64 text. A null value leaves the link edits
        /// untouched, as does a call on a thread where Repository.IsCurrentThreadGeoStream is true.
        /// </summary>
        [OptionalMember, Serialize]
        internal string LinkEditBytesCompressed
        {
            set
            {
                if (value != null && !Repository.IsCurrentThreadGeoStream)
                    SetLinkEdits(value);
            }
        }

        /// <summary>
        /// Invalid Base64 throws FormatException from Convert, which is not wrapped. Only the
        /// IOException below is turned into a LinkEditException.
        /// </summary>
        private void SetLinkEdits(string linkEditsCompressed)
        {
            byte[] linkEditBytes = Convert.FromBase64String(linkEditsCompressed);
            try
            {
                using (var tfs = new TempFile())
                {
                    // The stream is closed before Create opens the path, so every byte is written
                    // out before it is read back.
                    using (var fs = new System.IO.FileStream(tfs.FilePath, System.IO.FileMode.Open))
                    {
                        var bw = new System.IO.BinaryWriter(fs);
                        bw.Write(linkEditBytes);
                    }
                    // Create runs inside the TempFile block, while the file still exists.
                    LinkEdits = CompiledLinkEdits.Create(tfs.FilePath);
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new LinkEditException("The LinkEditBytes feature requires that the server has permissions to create and write a file in the user's %temp% directory. See inner Exception for more info.", ex);
            }
        }

        /// <summary>
        /// Assigning null clears the native edits by passing IntPtr.Zero. Otherwise the native
        /// strategy receives the handle of the compiled edits.
        /// </summary>
        public CompiledLinkEdits LinkEdits
        {
            get
            {
                return m_LinkEdits;
            }
            set
            {
                m_LinkEdits = value;
                if (m_LinkEdits == null)
                    RoutingNativeMethods.SetLinkEdits(UnmanagedStrategy, IntPtr.Zero);
                else
                    RoutingNativeMethods.SetLinkEdits(UnmanagedStrategy, m_LinkEdits.handle);
            }
        }

        #region Custom RouteKeepOut function

        /// <summary>
        /// Native callback shape. It returns 1 when the location lies inside the keep-out fence and
        /// 0 otherwise.
        /// </summary>
        [NativeType("RouteKeepOutFunc")]
        internal delegate int StrategyCostFunc(LatLon location);

        private IGeoFence m_keepOut;

        [Serialize, OptionalMember]
        public IGeoFence KeepOut
        {
            get { return m_keepOut; }
            set
            {
                m_keepOut = value;
                // If there is a new ignore link function set it
                m_keepOutDelegate = (m_keepOut == null)
                    ? null : (loc => m_keepOut.Contains(loc) ? 1 : 0);
                // The delegate passed here is also held in m_keepOutDelegate, so it stays
                // reachable while native code keeps the function pointer. A delegate that is only
                // passed as an argument could be garbage-collected.
                RoutingNativeMethods.SetKeepout(UnmanagedStrategy, m_keepOutDelegate);
            }
        }

        StrategyCostFunc m_keepOutDelegate;
        #endregion

        #region Cost

        /// <summary>
        /// Seconds unless a subclass overrides it. RoutingStrategyShortest reports Meters.
        /// </summary>
        public virtual RouteCostUnits CostUnits { get { return RouteCostUnits.Seconds; } }

        #endregion

        #region Simple custom routing

        /// <summary>
        /// Adapter with the native callback's signature. It packs the per-link data into a
        /// CustomRoutingInfo and forwards linkCost by ref, so the user function's changes go back
        /// to native code.
        /// </summary>
        internal void CallSimpleCustom(
            LatLon LinkStart,
            LatLon LinkEnd,
            float length,
            IntPtr flags,
            IntPtr lastFlags,
            ulong link_id,
            LinkCost cumulativeCost,
            ref LinkCost linkCost,
            FeatureInfo streetOffset,
            uint linkNo,
            long ctime,
            int timezone,
            IntPtr uObj)
        {
            m_customSimple(new CustomRoutingInfo(LinkStart, LinkEnd, length, flags, lastFlags, link_id, cumulativeCost, streetOffset, linkNo,
                ctime, timezone), ref linkCost);
        }

        /// <summary>
        /// Kept in a field for the same reachability reason as the keep-out delegate. It is created
        /// once and reused each time a function is assigned.
        /// </summary>
        internal RouteCostEvaluator customInt;
        RouteCustomCostFunc m_customSimple;

        /// <summary>
        /// Uses a function for applying custom costs to routes.
        /// </summary>
        /// <example>
        /// Special characteristics of every link/segment (lat/lon, length, flags, link_id, offset info, etc.)
        /// are made available on a per-link basis.   By observation of this information, you can apply
        /// special costs (by adjusting <paramref name="%linkCost%"/>  (setting a value >0).  To disallow
        /// a particular segment, set cost to maximum long value (0x7FFFFFFF).  Cumulative routeCost is
        /// available at time of adjustment.  You can also access the time &amp; time zone of travel.
        ///
        /// </example>
        public RouteCustomCostFunc CustomCostFunction
        {
            get { return m_customSimple; }
            set
            {
                // Native code always gets the same adapter. Replacing one non-null function with
                // another only changes m_customSimple.
                if (value != null)
                {
                    if (customInt == null)
                        customInt = CallSimpleCustom;
                    RoutingNativeMethods.SetStrategyCustomFunc(UnmanagedStrategy, customInt, IntPtr.Zero);
                }
                else
                    RoutingNativeMethods.SetStrategyCustomFunc(UnmanagedStrategy, null, IntPtr.Zero);
                // Assigning null unregisters the native callback before the field is cleared.
                m_customSimple = value;
            }
        }
        #endregion

        #region DateTime Estimation

        /// <summary>
        /// Manually calulate a date time after a route cost
        /// </summary>
        /// <param name="start">The starting point</param>
        /// <param name="cost">The length of time</param>
        /// <returns>The time after the cost elapses</returns>
        public DateTime CalculateTimeAfter(DateTime start, LinkCost cost)
        {
            // Time is in hundredths of a second and integer division drops the remainder. A Time
            // of 12345 adds 123 s.
            return start + new TimeSpan(0, 0, (int)(cost.Time / RoutingCostSecondsMultiplier));
        }

        #endregion

        #region Profiles

        /// <summary>
        /// Gets or sets the <see cref="RoutingProfile"/> to be used by the <see cref="RoutingStrategy"/>
        /// </summary>
        /// <remarks>
        /// Adding a segment to a Route with a HeavyVehicleRousingStrategy will
        /// override the HeavyVehicleRouteSegment limitations with the profile limitations
        /// </remarks>
        [Serialize, OptionalMember]
        protected Hashtable Profiles
        {
            // The getter returns a copy keyed by Country. The setter needs string keys naming
            // Country members, matched case-insensitively, and sends each entry through
            // SetProfile.
            get
            {
                return new Hashtable(_profiles);
            }
            set
            {
                foreach (DictionaryEntry kvp in value)
                    SetProfile((Country)Enum.Parse(typeof(Country), (string)kvp.Key, true), (RoutingProfile)kvp.Value);
            }
        }

        protected RoutingProfile m_profile;
        protected RoutingProfile m_defaultProfile;

        /// <summary>
        /// The default is registered natively under Country.Unknown. GetProfile returns it for any
        /// country without its own entry.
        /// </summary>
        public RoutingProfile DefaultProfile
        {
            get { return m_defaultProfile; }
            set
            {
                m_defaultProfile = value;
                RoutingNativeMethods.SetStrategyProfile(UnmanagedStrategy, Country.Unknown, value.UnmanagedProfile);
            }
        }

        [Obsolete("Use DefaultProfile")]
        public void SetProfile(RoutingProfile profile)
        {
            DefaultProfile = profile;
        }

        public void SetProfile(Country[] countries, RoutingProfile profile)
        {
            foreach (var country in countries)
                SetProfile(country, profile);
        }

        public void SetProfile(Country country, RoutingProfile profile)
        {
            RoutingProfile existing = null;

            // Compares references through object casts, so an overloaded == on RoutingProfile is
            // not used. Assigning the same instance again skips the native call.
            if (!_profiles.TryGetValue(country, out existing) || existing != profile)
            {
                _profiles[country] = profile;
                RoutingNativeMethods.SetStrategyProfile(UnmanagedStrategy, country, profile.UnmanagedProfile);
            }
        }

        public RoutingProfile GetProfile(Country country)
        {
            RoutingProfile profile;

            if (!_profiles.TryGetValue(country, out profile))
                profile = m_defaultProfile;

            return profile;
        }

        /// <summary>
        /// Counts only per-country entries. A default profile alone leaves this false.
        /// </summary>
        internal bool HasProfiles { get { return _profiles != null && _profiles.Count > 0; } }

        #endregion

        #region Additional Options

        /// <summary>
        /// Gets or sets whether the <see cref="RoutingStrategyShortest"/> allows the route to turn around.
        /// </summary>
        [OptionalMember, Serialize]
        public bool AllowUTurns
        {
            get
            {
                return m_allowUTurns;
            }
            set
            {
                m_allowUTurns = value;
                RoutingNativeMethods.AllowUTurns(UnmanagedStrategy, m_allowUTurns);
            }
        }

        /// <summary>
        /// Setting this memeber to true will force routes to consider or avoid links with road restrictions
        /// </summary>
        /// <remarks>
        /// Setting ObeyPreferredConstraints to true will force the Router bject to respect the A.ttributes.PreferArterial
        /// and A.ttributes.PreferLocal attributes.<br />
        /// </remarks>
        [Serialize, OptionalMember]
        public bool ObeyPreferredConstraints
        {
            get
            {
                return m_obeyPreferredConstraints;
            }
            set
            {
                m_obeyPreferredConstraints = value;
                RoutingNativeMethods.ObeyPreferredConstraints(UnmanagedStrategy, m_obeyPreferredConstraints);
            }
        }

        /// <summary>
        /// Gets or sets road crossing behavior 
        /// </summary>
        [Serialize, OptionalMember]
        public RoadCrossingBehavior RoadCrossingBehavior
        {
            get
            {
                return m_roadCrossingBehavior;
            }
            set
            {
                m_roadCrossingBehavior = value;
                // The enum is passed as its integer value, so the native side reads it by number.
                RoutingNativeMethods.ForbidRoadCrossing(UnmanagedStrategy, (int)m_roadCrossingBehavior);
            }
        }


        /// <summary>
        /// Protected here. RoutingStrategyShortest exposes it as EnhanceRoute.
        /// </summary>
        [Serialize, OptionalMember]
        protected bool EnhancedShortestRouting
        {
            get { return m_enhancedShortestRouting; }
            set
            {
                m_enhancedShortestRouting = value;
                RoutingNativeMethods.EnhanceShortestRouting(UnmanagedStrategy, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Defaults to true, meaning a crossing at traffic signals carries no penalty. Only
        /// RoutingStrategyFastest's setter can change it.
        /// </summary>
        protected bool freeTrafficSignalCrossing = true;

        /// <summary>
        /// Gets or sets whether the <see cref="RoutingStrategyShortest"/> uses toll roads or avoids them.
        /// </summary>
        [OptionalMember, Serialize]
        public bool UseTollRoads
        {
            get
            {
                return m_useTollRoads;
            }
            set
            {
                m_useTollRoads = value;
                RoutingNativeMethods.SetTollRoads(UnmanagedStrategy, m_useTollRoads ? 1 : 0);
            }
        }

        [Serialize, OptionalMember]
        public float ExtraProcessingRatio
        {
            get
            {
                return m_extraProcessingRatio;
            }
            set
            {
                // Accepts 1 to 100 inclusive. A value outside that range throws and the stored
                // ratio stays as it was. Native code gets the square root: 1 sends 1, 4 sends 2
                // and 100 sends 10.
                if (value < 1 || value > 100)
                    throw new InvalidProcessingRatioException();
                m_extraProcessingRatio = value;

                //We use the square root of the value so that the UI user gets
                //a better feel for how processing affects the routing speed.
                //So that doubling processing ratio will cause a 41% increase in
                //speed
                RoutingNativeMethods.ExtraProcessingRatio(UnmanagedStrategy, (float)Math.Sqrt(value));
            }
        }
        #endregion

        private KeyAccessPredicate _keyAccessPredicate;

        /// <summary>
        /// This is not a value type, so there's no loss of thread-safety since reference-swaps are atomic.
        /// </summary>
        public KeyAccessPredicate KeyAccessPredicate
        {
            get { return _keyAccessPredicate; }
            set
            {
                // Native code always receives the same wrapper, even for null. The wrapper reads
                // the property at call time, so a null predicate makes it return 0.
                _keyAccessPredicate = value;
                RoutingNativeMethods.SetStrategyKeyAccessPredicate(UnmanagedStrategy, m_keyAccessPredicateInt);
            }
        }

        /// <summary>
        /// Readonly and assigned once in the constructor. This keeps the callback reachable for the
        /// whole life of the strategy.
        /// </summary>
        private readonly TimeConstraintCallback m_keyAccessPredicateInt;

        private int InvokeKeyAccessDelegate(LatLon constraintStart, LatLon constraintEnd, ulong linkId, ulong time, TimeZone timezone)
        {
            // Returns 1 only when a predicate is set and it returns true. The native time value
            // goes through TimeConverter.FromUnixTime first.
            return (KeyAccessPredicate == null || !KeyAccessPredicate(constraintStart, constraintEnd, linkId, TimeConverter.FromUnixTime(time), timezone)) ? 0 : 1;
        }

        protected RoutingStrategy()
        {
            m_keyAccessPredicateInt = InvokeKeyAccessDelegate;
        }

        [OptionalMember, Serialize]
        internal TrafficRouting Traffic
        {
            get { return m_traffic; }
            // A non-null value installs a link-speed override from the traffic's native handle.
            // Null removes the override.
            set
            {
                m_traffic = value;
                if (m_traffic != null)
                    NativeTrafficMethods.SetLinkSpeedOverride(m_traffic.Traffic.native, UnmanagedStrategy);
                else
                    NativeTrafficMethods.RemoveLinkSpeedOverride(UnmanagedStrategy);
            }
        }

        /// <summary>
        /// Penalties are stored in whole seconds. The internal centisecond accessors below convert
        /// by 100.
        /// </summary>
        protected uint _uTurnPenaltySeconds;
        protected uint crossingTurnPenaltySeconds;
        TrafficRouting m_traffic;

        internal uint InternalUTurnPenaltyCentiseconds
        {
            get { return _uTurnPenaltySeconds * RoutingCostSecondsMultiplier; }
            // Division truncates. Setting 8050 stores 80 s, which then reads back as 8000.
            set { _uTurnPenaltySeconds = value / RoutingCostSecondsMultiplier; }
        }

        internal uint InternalCrossingTurnPenaltyCentiseconds
        {
            get { return crossingTurnPenaltySeconds * RoutingCostSecondsMultiplier; }
            set { crossingTurnPenaltySeconds = value / RoutingCostSecondsMultiplier; }
        }

        internal bool CrossAtTrafficSignalsUnpenalized
        {
            get { return freeTrafficSignalCrossing; }
        }

        #region XML Import/Export

        /// <summary>
        /// The node must be an XmlElement, or the cast throws. A missing or unknown Type attribute
        /// throws XmlException.
        /// </summary>
        public static RoutingStrategy FromXml(XmlNode node)
        {
            XmlElement nodeElement = (XmlElement)node;

            RoutingStrategy result;
            string strType = nodeElement.GetAttribute("Type");
            switch (strType)
            {
                case "Fastest":
                    result = new RoutingStrategyFastest();
                    break;
                case "Shortest":
                    result = new RoutingStrategyShortest();
                    break;
                case "Pedestrian":
                    result = new RoutingStrategyForPedestrian();
                    break;
                default:
                    throw new System.Xml.XmlException(String.Format("Unknown strategy name : {0}", strType));
            }

            // Boolean.Parse accepts "true" or "false" in any case and throws FormatException on
            // anything else.
            if (nodeElement.HasAttribute("AllowUTurns"))
                result.AllowUTurns = Boolean.Parse(nodeElement.GetAttribute("AllowUTurns"));

            // The boolean form is applied first. RoadCrossingBehavior is read afterwards, so when
            // both attributes are present the enum attribute wins.
            if (nodeElement.HasAttribute("ForbidRoadCrossing"))
            {
                bool forbidRoadCrossing = Boolean.Parse(nodeElement.GetAttribute("ForbidRoadCrossing"));
                if (forbidRoadCrossing)
                {
                    result.RoadCrossingBehavior = RoadCrossingBehavior.Forbidden;
                }
                else
                {
                    result.RoadCrossingBehavior = RoadCrossingBehavior.Allowed;
                }
            }

            if (nodeElement.HasAttribute("RoadCrossingBehavior"))
            {
                result.RoadCrossingBehavior = (RoadCrossingBehavior)Enum.Parse(typeof(RoadCrossingBehavior), nodeElement.GetAttribute("RoadCrossingBehavior"), true);
            }

            if (nodeElement.HasAttribute("UseTollRoads"))
                result.UseTollRoads = Boolean.Parse(nodeElement.GetAttribute("UseTollRoads"));

            if (nodeElement.HasAttribute("ObeyPreferredConstraints"))
                result.ObeyPreferredConstraints = Boolean.Parse(nodeElement.GetAttribute("ObeyPreferredConstraints"));

            // Penalty attributes are read only for RoutingStrategyFastest and ignored for other
            // types. They pass through that class's setters, which apply the 0 to 300 s range and
            // the license checks.
            if (result is RoutingStrategyFastest)
            {
                if (nodeElement.HasAttribute("UTurnPenalty"))
                    (result as RoutingStrategyFastest).UTurnPenalty = TimeSpan.FromSeconds(Double.Parse(nodeElement.GetAttribute("UTurnPenalty")));
                if (nodeElement.HasAttribute("CrossingTurnPenalty"))
                    (result as RoutingStrategyFastest).CrossingTurnPenalty = TimeSpan.FromSeconds(Double.Parse(nodeElement.GetAttribute("CrossingTurnPenalty")));
                if (nodeElement.HasAttribute("CrossAtTrafficSignalsUnpenalised"))
                    (result as RoutingStrategyFastest).CrossAtTrafficSignalsUnpenalized = Boolean.Parse(nodeElement.GetAttribute("CrossAtTrafficSignalsUnpenalised"));
                // This attribute is the inverse of the previous one. It is read later, so it wins
                // when both are present, and it is the only one that ToXml writes.
                if (nodeElement.HasAttribute("PenalizeCrossingAtTrafficSignals"))
                    (result as RoutingStrategyFastest).CrossAtTrafficSignalsUnpenalized = !Boolean.Parse(nodeElement.GetAttribute("PenalizeCrossingAtTrafficSignals"));
            }
            return result;

        }


        /// <summary>
        /// Appends one Strategy element under parent, which must belong to a document. Any type
        /// other than Fastest or Shortest is written as Pedestrian. Road crossing is written as the
        /// enum name, never as ForbidRoadCrossing.
        /// </summary>
        public void ToXml(XmlElement parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlElement node = doc.CreateElement("Strategy");
            parent.AppendChild(node);

            if (this is RoutingStrategyFastest)
                node.SetAttribute("Type", "Fastest");
            else if (this is RoutingStrategyShortest)
                node.SetAttribute("Type", "Shortest");
            else
                node.SetAttribute("Type", "Pedestrian");
            node.SetAttribute("AllowUTurns", AllowUTurns.ToString().ToLower(CultureInfo.InvariantCulture));
            node.SetAttribute("RoadCrossingBehavior", RoadCrossingBehavior.ToString());
            node.SetAttribute("UseTollRoads", UseTollRoads.ToString().ToLower(CultureInfo.InvariantCulture));
            node.SetAttribute("ObeyPreferredConstraints", ObeyPreferredConstraints.ToString().ToLower(CultureInfo.InvariantCulture));

            if (this is RoutingStrategyFastest)
            {
                RoutingStrategyFastest strat = this as RoutingStrategyFastest;
                node.SetAttribute("UTurnPenalty", strat.UTurnPenalty.TotalSeconds.ToString());
                node.SetAttribute("CrossingTurnPenalty", strat.CrossingTurnPenalty.TotalSeconds.ToString());
                node.SetAttribute("PenalizeCrossingAtTrafficSignals",
                    (!strat.CrossAtTrafficSignalsUnpenalized).ToString().ToLowerInvariant());
            }
        }

        #endregion
 
        #region Hashcode

        /// <summary>
        /// Mixes the type name with four options using multiplier 17. Profiles, keep-out, link
        /// edits, custom cost, traffic and ExtraProcessingRatio do not contribute, so strategies
        /// that differ only in those get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int h = GetType().ToString().GetHashCode();
            h *= 17; h += AllowUTurns.GetHashCode();
            h *= 17; h += RoadCrossingBehavior.GetHashCode();
            h *= 17; h += UseTollRoads.GetHashCode();
            h *= 17; h += ObeyPreferredConstraints.GetHashCode();
            return h;
        }

        #endregion

        public abstract void Dispose();

        /// <summary>
        /// Subclasses create the native strategy lazily on first access.
        /// </summary>
        internal abstract IntPtr UnmanagedStrategy { get; }
    }
}
