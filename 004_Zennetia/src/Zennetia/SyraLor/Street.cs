/*
 * Models a street loaded either from a native record (the constructor that takes a
 * GBMarshalHelper.gb_street) or from serialized data (RemoteStreet). It exposes the street's
 * names, can split each name into sections such as prefix, base name and suffix, and derives a
 * street type and a bounding box from its flags and points. Links and point addresses are loaded
 * lazily on first access, either from DataQueryClient when Repository.IsOnline or from local data
 * otherwise. Cross-street discovery builds on Links: it runs DataQuery.QueryStreets near link
 * points and records each crossing street in a dictionary keyed by its joined names.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Threading;
using Zennetia.SyraLor.IO;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Util;
using Support;

namespace Zennetia.SyraLor
{
    [JSONSerializable]
    public partial class Street : IMapFeature
    {
        /// <summary>
        /// Lazy cache built by InitializeNameInfoArray, with one NameInformation per entry in
        /// Nameids.
        /// </summary>
        NameInformation[] _nameInfoArray;

        /// <summary>
        /// Street names in slot order; the native constructor keeps this array index-aligned with
        /// Nameids.
        /// </summary>
        [Serialize(SerializeAs = "names")]
        internal string[] Names;

        /// <summary>
        /// Name ids parallel to Names, so Nameids[i] belongs to Names[i].
        /// </summary>
        internal uint[] Nameids;

        [Unobfuscated]
        [Serialize(SerializeAs = "leftzip")]
        internal uint LeftZip;

        [Serialize(SerializeAs = "rightzip")]
        [Unobfuscated]
        internal uint RightZip;

        /// <summary>
        /// Raw flag bits; the low three bits and bit 128 feed StreetType.
        /// </summary>
        [Serialize]
        internal int Flags;

        [Serialize]
        public LatLon[] Points;

        /// <summary>
        /// Identifies the street's record; Equals, GetHashCode, GetCrossViaRamp and local link
        /// loading all depend on it.
        /// </summary>
        [Serialize(SerializeAs = "link_id")]
        [Unobfuscated]
        internal FeatureInfo FeatureInfo;

        /// <summary>
        /// Number of links to build from local data when Links is first read offline.
        /// </summary>
        [Serialize(SerializeAs = "num_links")]
        [Unobfuscated]
        uint _numLinks;

        /// <summary>
        /// Cached links, filled by Links on first access or set directly by
        /// RemoteStreet.Deserialize.
        /// </summary>
        [Serialize(SerializeAs = "m_links", StopAtVersion = "3.9.3.2")]
        protected StreetLink[] _links;

        /// <summary>
        /// Cached result of PointAddresses; null until first read.
        /// </summary>
        protected List<PointAddress> _pointAddresses;

        internal Street() { }

        /// <summary>
        /// Reads up to eight name slots by reflection, using the field names names0..7, nameid0..7
        /// and Names0_info..Names7_info, and stops at the first slot whose string id is
        /// IntPtr.Zero. For example, if slots 0 and 1 are filled and slot 2 is empty, the street
        /// gets two names, and anything in slots 3 to 7 is ignored.
        /// </summary>
        internal Street(GBMarshalHelper.gb_street st)
        {
            // unmarshal the name strings
            var a = new List<string>();
            var ids = new List<uint>();
            var infos = new List<GBMarshalHelper.gb_name_info>();

            var ty = typeof(GBMarshalHelper.gb_street);
            for (int i = 0; i < 8; i++)
            {
                var namesField = ty.GetField("names" + i);
                var idsField = ty.GetField("nameid" + i);
                var infoField = ty.GetField("Names" + i + "_info");
                var name = (GBMarshalHelper.gb_string)namesField.GetValue(st);
                var nameid = (uint)idsField.GetValue(st);
                var info = (GBMarshalHelper.gb_name_info)infoField.GetValue(st);

                if (name.stringId == IntPtr.Zero)
                    break;

                infos.Add(info);
                ids.Add(nameid);
                a.Add(StringUtil.ResolveSyraLorString(name));
            }

            Names = a.ToArray();
            Nameids = ids.ToArray();
            Flags = st.flags;

            // Points are rebuilt from the raw point buffer and its count; the last argument is
            // true when bit 0x0008 of flags2 is set.
            Points = GBMarshalHelper.DeDeltaPoints(
                ref st.points,
                st.num_points,
                0,
                0,
                ((st.flags2 & 0x0008) != 0));

            FeatureInfo = st.offset;
            _numLinks = st.num_links;
            LeftZip = st.leftzip;
            RightZip = st.rightzip;
        }

        public string[] Name { get { return Names; } }

        /// <summary>
        /// Compare the given street name to this Street's name.
        /// </summary>
        /// <param name="streetName">The street name to compare too.</param>
        internal bool IsNamed(string streetName)
        {
            // Exact, case-sensitive match against any of the names; a street with no names matches
            // only the empty string.
            return Name.Contains(streetName) || (Name.Length==0 && streetName == string.Empty);
        }

        /// <summary>
        /// Splits name nameIndex into its sections using the name info for that index, optionally
        /// passing each section through StringUtil.Normalize.
        /// </summary>
        [Unobfuscated]
        internal StreetAddressMatch GetNameInfo(int nameIndex, NormalizeStreetName normalize = NormalizeStreetName.Yes)
        {
            var nameInfo = NameInfo[nameIndex];

            var mno = nameInfo.mno;

            // With no extra name info, a new MoreNameInformation replaces the one carried in the
            // record before the sections are extracted.
            if (nameInfo.hasNameInfo == 0)
            {
                mno = new MoreNameInformation();
            }
            Function<string, string> normalizeFunction = x => StringUtil.Normalize(x);
            Function<string, string> nonNormalize = x => x;

            return ExtractNameInfo(Name[nameIndex], nameInfo.baseLen, nameInfo.baseLoc, mno, normalize == NormalizeStreetName.Yes ? normalizeFunction : nonNormalize);
        }

        internal static StreetAddressMatch ExtractNameInfo(string whole_name, int basenameLen, int basenameLoc, MoreNameInformation mno)
        {
            return ExtractNameInfo(whole_name, basenameLen, basenameLoc, mno, new Function<string, string>(StringUtil.Normalize));
        }

        /// <summary>
        /// Positions and lengths in mno, basenameLoc and basenameLen are byte offsets into the
        /// UTF-8 encoding of whole_name, not character indexes. For example, in "É St" the "St"
        /// starts at byte 3 even though it is character 2, because É takes two bytes. A section
        /// whose length is zero becomes an empty string and is not normalized.
        /// </summary>
        internal static StreetAddressMatch ExtractNameInfo(string whole_name, int basenameLen, int basenameLoc, MoreNameInformation mno, Function<string, string> normalize)
        {
            var wholeBytes = Encoding.UTF8.GetBytes(whole_name);

            var matcher = new StreetAddressMatch();
            if (mno.prefix.len != 0)
            {
                matcher.prefix = normalize(Encoding.UTF8.GetString(ByteString.Substring(wholeBytes, mno.prefix.pos, mno.prefix.len)));
            }
            else
            {
                matcher.prefix = string.Empty;
            }

            if (mno.typBef.len != 0)
            {
                matcher.bf_type = normalize(Encoding.UTF8.GetString(ByteString.Substring(wholeBytes, mno.typBef.pos, mno.typBef.len)));
            }
            else
            {
                matcher.bf_type = string.Empty;
            }

            if (basenameLen != 0)
            {
                matcher.name = normalize(Encoding.UTF8.GetString(ByteString.Substring(wholeBytes, basenameLoc, basenameLen)));
            }
            else
            {
                matcher.name = string.Empty;
            }

            if (mno.typAft.len != 0)
            {
                matcher.af_type = normalize(Encoding.UTF8.GetString(ByteString.Substring(wholeBytes, mno.typAft.pos, mno.typAft.len)));
            }
            else
            {
                matcher.af_type = string.Empty;
            }

            if (mno.suffix.len != 0)
            {
                matcher.suffix = normalize(Encoding.UTF8.GetString(ByteString.Substring(wholeBytes, mno.suffix.pos, mno.suffix.len)));
            }
            else
            {
                matcher.suffix = string.Empty;
            }

            // Location fields have no source in a street name, so they are set to empty values
            // rather than left null.
            matcher.postcode = string.Empty;
            matcher.region = string.Empty;
            matcher.city = string.Empty;
            matcher.subregion = new string[] { };

            return matcher;
        }

        /// <summary>
        /// Returns the raw sections of name without normalizing them. If ninfo.hasNameInfo is zero,
        /// only the base name is read and the other four sections stay empty. As in
        /// ExtractNameInfo, positions are UTF-8 byte offsets.
        /// </summary>
        internal static void GetStreetNameSections(string name, GBMarshalHelper.gb_name_info ninfo, out string prefix, out string typbef, out string bn, out string typaft, out string suffix)
        {
            prefix = string.Empty;
            typbef = string.Empty;
            bn = string.Empty;
            typaft = string.Empty;
            suffix = string.Empty;

            var whole = Encoding.UTF8.GetBytes(name);
            if (ninfo.hasNameInfo != 0)
            {
                prefix = Encoding.UTF8.GetString(ByteString.Substring(whole, ninfo.mno.prefix.pos, ninfo.mno.prefix.len));
                typbef = Encoding.UTF8.GetString(ByteString.Substring(whole, ninfo.mno.typBef.pos, ninfo.mno.typBef.len));
                typaft = Encoding.UTF8.GetString(ByteString.Substring(whole, ninfo.mno.typAft.pos, ninfo.mno.typAft.len));
                suffix = Encoding.UTF8.GetString(ByteString.Substring(whole, ninfo.mno.suffix.pos, ninfo.mno.suffix.len));
            }
            bn = Encoding.UTF8.GetString(ByteString.Substring(whole, ninfo.baseLoc, ninfo.baseLen));
        }
       
        /// <summary>
        /// Builds the cache on first read, so every later read returns the same array instance.
        /// </summary>
        public NameInformation[] NameInformation
        {
            get
            {
                InitializeNameInfoArray();

                return _nameInfoArray;
            }
        }

        /// <summary>
        /// Projects each cached NameInformation to its gb_name_info; a new array is allocated on
        /// every read, while the cache it reads from is shared.
        /// </summary>
        GBMarshalHelper.gb_name_info[] NameInfo
        {
            get
            {
                InitializeNameInfoArray();

                return ArrayUtils.ConvertAll<NameInformation, GBMarshalHelper.gb_name_info>(_nameInfoArray, x => x.nameInfo);
            }
        }

        void InitializeNameInfoArray()
        {
            if (_nameInfoArray == null)
            {
                // The lambda receives an index into Nameids and pairs each name with its id and
                // with the file taken from FeatureInfo.
                _nameInfoArray = ArrayUtils.ForeachIndexIn<uint, NameInformation>(Nameids, x =>
                {
                    var item = new NameInformation(Names[x], (int)FeatureInfo.file, Nameids[x]);
                    return item;
                });
            }
        }

        public override string ToString()
        {
            if (Names != null && Names.Length > 0)
            {
                return Names[0];
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a single bit taken from the low three flag bits, which are clamped to 4. Bit 128
        /// forces the bit to 0. Examples: Flags = 3 gives (StreetType)8; Flags = 6 is clamped to 4,
        /// giving 16; Flags = 0x86 has bit 128 set, giving 1.
        /// </summary>
        public StreetType StreetType
        {
            get
            {
                // Figure out the type
                var streetType = (Flags & 7);

                if ((Flags & 128) == 128) // dummy streets
                    streetType = 0;
                else if (streetType > 4)
                    streetType = 4;

                return (StreetType)(1 << streetType);
            }
        }

        public virtual Rectangle BoundingBox
        {
            get
            {
                var boundingBox = new Rectangle();
                // The box starts inverted, with its minimums at uint.MaxValue and its maximums at
                // 0, so the first point sets both corners. A street with no points keeps the
                // inverted box.
                boundingBox.x1 = boundingBox.y1 = uint.MaxValue;
                boundingBox.x2 = boundingBox.y2 = 0;

                BoundsHelper.ExpandBounds(ref boundingBox, Points);

                return boundingBox;
            }
        }

        public virtual StreetLink[] Links
        {
            get
            {
                // Locking on Points means concurrent first reads load the links only once.
                lock (Points)
                {
                    if (_links == null)
                    {
                        if (Repository.IsOnline)
                            _links = DataQueryClient.QueryStreetLinks(Points);
                        else
                        {
                            // Offline, link i is looked up from the street's FeatureInfo and index
                            // i, for i from 0 to _numLinks - 1.
                            _links = new LocalStreetLink[_numLinks];
                            for (uint i = 0; i < _numLinks; i++)
                			{
                	             _links[i] = LocalStreetLink.GetStreetLink(FeatureInfo, i);
                			}
                        }
                    }
                }

                return _links;
            }
        }

        public virtual List<PointAddress> PointAddresses
        {
            get
            {
                if (_pointAddresses == null)
                {
                    _pointAddresses = new List<PointAddress>();

                    // Link ids are de-duplicated first, so a link that appears several times is
                    // queried for point addresses only once.
                    var distinctLinks = ArrayUtils.Distinct<ulong>(ArrayUtils.ConvertAll<StreetLink, ulong>(Links, o => o.LinkId));

                    foreach (var linkId in distinctLinks)
                    {
                        PointAddress[] pointAddressesForLink;
                        if (Repository.IsOnline)
                        {
                            pointAddressesForLink = DataQueryClient.QueryPointAddress(linkId);
                        }
                        else
                        {
                            pointAddressesForLink = SyraLorQueryApi.GetLinkPointAddresses(linkId);
                        }

                        _pointAddresses.AddRange(pointAddressesForLink);
                    }
                }

                return _pointAddresses;
            }
        }

        /// <summary>
        /// Checks the first point of every link plus the last point of the final link. Three
        /// chained links therefore give four points to test. The shared crosses dictionary records
        /// each cross-street name only once, so a point is added only when it yields a street that
        /// has not been recorded yet.
        /// </summary>
        internal List<LatLon> GetIntersections()
        {
            var crosses = new Dictionary<string, CrossStreetPair>();
            var intersections = new List<LatLon>();
            for (int i = 0; i < Links.Length; i++)
            {
                GetCrossAtPoint(crosses, this, Links[i].FirstPoint, intersections);
                if (i == Links.Length - 1)
                {
                    GetCrossAtPoint(crosses, this, Links[i].LastPoint, intersections);
                }
            }

            return intersections;
        }

        internal List<CrossStreetPair> GetCrossStreetData()
        {
            var crosses = new Dictionary<string, CrossStreetPair>();
            var rampCross = new Dictionary<string, CrossStreetPair>();
            return GetCrossStreetData(crosses, rampCross);
        }

        /// <summary>
        /// Direct crossings are gathered into crosses, and roundabout and ramp connections into
        /// rampCross. The merge afterwards adds a rampCross entry only if its name key is not
        /// already in crosses, so direct crossings take priority. Callers can pass in dictionaries
        /// that already hold entries to exclude or extend them.
        /// </summary>
        internal List<CrossStreetPair> GetCrossStreetData(Dictionary<string, CrossStreetPair> crosses, Dictionary<string, CrossStreetPair> rampCross)
        {
            foreach (var link in Links)
            {
                GetCrossAtLink(link, crosses, rampCross);
            }

            foreach (var key in rampCross.Keys)
            {
                if (!crosses.ContainsKey(key))
                {
                    crosses.Add(key, rampCross[key]);
                }
            }

            return new List<CrossStreetPair>(crosses.Values);
        }

        /// <summary>
        /// Finds streets near the link's points that share a point with the link, ignoring Z.
        /// Streets whose first link has INTERINTER set, and the link's own street, are left out. A
        /// crossing street is recorded under its joined names only when those names are non-empty
        /// and not yet present. crossList keeps every crossing found, including unnamed ones, for
        /// the ramp pass that follows.
        /// </summary>
        void GetCrossAtLink(StreetLink link, Dictionary<string, CrossStreetPair> crosses, Dictionary<string, CrossStreetPair> rampCross)
        {
            var nearbyStreets = DataQuery.QueryStreets(link.Points, StreetType.ALL);
            var crossList = new List<CrossStreetPair>();
            foreach (Street nearbyStreet in nearbyStreets)
            {
                if (!nearbyStreet.Links[0].Flags.INTERINTER && nearbyStreet != link.Street)
                {
                    string allNames = GetAllNames(nearbyStreet);
                    LatLon result;
                    if (Crosses(link, nearbyStreet, out result))
                    {
                        var newCross = new CrossStreetPair(nearbyStreet, result);

                        if (!string.IsNullOrEmpty(allNames) && !crosses.ContainsKey(allNames))
                        {
                            crosses.Add(allNames, newCross);
                        }
                        crossList.Add(newCross);
                    }
                }
            }

            // Do roundabouts and intersections
            GetCrossViaIntersection(link.Street, nearbyStreets, rampCross);

            //Do ramps
            foreach (var crossesInArea in crossList)
            {
                var links = crossesInArea.Street.Links;
                if (links.Length > 0 && links[0].Flags.RAMP)
                {
                    GetCrossViaRamp(link.Street, crossesInArea, rampCross);
                }
            }
        }

        /// <summary>
        /// For each other street that has a ROUNDABOUT or INTERINTER link, a shared point with
        /// original starts a walk from that point through the connected links; the walk records the
        /// streets it reaches in rampCross.
        /// </summary>
        void GetCrossViaIntersection(Street original, Street[] streets, Dictionary<string, CrossStreetPair> rampCross)
        {
            foreach (var nearbyStreet in streets)
            {
                if (nearbyStreet != original)
                {
                    foreach (var otherLink in nearbyStreet.Links)
                    {
                        var connectedLinks = new List<StreetLink>();
                        if (otherLink.Flags.ROUNDABOUT || otherLink.Flags.INTERINTER)
                        {
                            LatLon result;
                            if (Crosses(nearbyStreet, original, out result))
                            {
                                // connectedLinks is created afresh for each link, so each walk
                                // starts with no links visited.
                                GetConnectingEnds(original, rampCross, connectedLinks, result);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks out from intersection through links that end at it. A ROUNDABOUT or INTERINTER
        /// link is followed to its other end. Any other named street that ends there is recorded
        /// with this intersection point. connectedLinks holds the link ids already followed, which
        /// stops the recursion from circling a roundabout forever.
        /// </summary>
        void GetConnectingEnds(Street original, Dictionary<string, CrossStreetPair> crosses, List<StreetLink> connectedLinks, LatLon intersection)
        {
            var nearbyStreets = DataQuery.QueryStreets(new BoundingBox(new[] { intersection }), StreetType.ALL);
            foreach (var nearbyStreet in nearbyStreets)
            {
                if (nearbyStreet != original)
                {
                    foreach (var link in nearbyStreet.Links)
                    {
                        if (IntersectAtEnds(link, intersection))
                        {
                            var name = GetAllNames(nearbyStreet);

                            if (link.Flags.ROUNDABOUT || link.Flags.INTERINTER)
                            {
                                if (!connectedLinks.Exists(c => c.LinkId == link.LinkId))
                                {
                                    connectedLinks.Add(link);
                                    GetConnectingEnds(original, crosses, connectedLinks, AlternateEnd(link, intersection));
                                }
                            }
                            else if (!crosses.ContainsKey(name) && !string.IsNullOrEmpty(name))
                            {
                                crosses.Add(name, new CrossStreetPair(nearbyStreet, intersection));
                            }
                        }


                    }
                }

            }
        }

        /// <summary>
        /// Returns the end of link that differs from latlon; if latlon is neither end, FirstPoint
        /// is returned.
        /// </summary>
        LatLon AlternateEnd(StreetLink link, LatLon latlon)
        {
            LatLon alternateEnd = link.FirstPoint;
            if (alternateEnd == latlon)
            {
                alternateEnd = link.LastPoint;
            }

            return alternateEnd;
        }

        bool IntersectAtEnds(StreetLink link, LatLon intersection)
        {
            return (link.FirstPoint == intersection || link.LastPoint == intersection);
        }

        /// <summary>
        /// Tests each link of otherStreet against every point of street and returns the first
        /// shared point. result stays LatLon.Empty when nothing is shared.
        /// </summary>
        bool Crosses(Street street, Street otherStreet, out LatLon result)
        {

            result = LatLon.Empty;
            foreach (StreetLink otherLink in otherStreet.Links)
            {
                if (Crosses(otherLink, street, out result))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reached for a cross street whose first link is a ramp. Among the ramp ends found around
        /// the crossing, only those whose Intersection equals it exactly are used. Streets near
        /// each end location, other than the cross street and originalStreet (compared by
        /// FeatureInfo), are recorded. They are recorded at the original crossing point, not at the
        /// ramp end location.
        /// </summary>
        void GetCrossViaRamp(Street originalStreet, CrossStreetPair crossStreet, Dictionary<string, CrossStreetPair> rampCross)
        {
            var rampEnds = GBMarshalHelper.QueryRampEnds(new BoundingBox(new[] { crossStreet.Intersection }));
            foreach (var rampEnd in rampEnds)
            {
                if (crossStreet.Intersection == rampEnd.Intersection)
                {
                    var locations = rampEnd.RampEndLocations;
                    foreach (var latLon in locations)
                    {
                        var nearbyStreets = DataQuery.QueryStreets(new BoundingBox(new[] { latLon }), StreetType.ALL);

                        foreach (var street in nearbyStreets)
                        {
                            if (crossStreet.Street.FeatureInfo != street.FeatureInfo && originalStreet.FeatureInfo != street.FeatureInfo)
                            {
                                var name = GetAllNames(street);
                                if (!string.IsNullOrEmpty(name) && !rampCross.ContainsKey(name))
                                {
                                    rampCross.Add(GetAllNames(street), new CrossStreetPair(street, crossStreet.Intersection));
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Compares every link point against every street point using EqualsNoZ, so the test is
        /// quadratic and a match ignores the Z level. The first match in link point order is
        /// returned.
        /// </summary>
        bool Crosses(StreetLink link, Street street, out LatLon result)
        {
            result = LatLon.Empty;
            foreach (LatLon linkPoint in link.Points)
            {
                foreach (LatLon point in street.Points)
                {
                    if (linkPoint.EqualsNoZ(point))
                    {
                        result = linkPoint;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// outIntersections may be null, in which case only crosses is updated.
        /// </summary>
        void GetCrossAtPoint(Dictionary<string, CrossStreetPair> crosses, Street street, LatLon point, List<LatLon> outIntersections)
        {
            var isCross = GetCrossAtPoint(crosses, street, point);

            if (outIntersections != null)
            {
                if (isCross)
                {
                    outIntersections.Add(point);
                }
            }
        }

        bool GetCrossAtPoint(Dictionary<string, CrossStreetPair> crosses, Street street, LatLon point)
        {
            var box = new BoundingBox();
            // Z is stripped before the query, so the box and the later equality tests use the
            // point without its Z level.
            point = point.WithNoZLevel;
            box.Add(point);
            var nearbyStreets = DataQuery.QueryStreets(box, StreetType.ALL);
            var isCross = false;
            foreach (Street nearbyStreet in nearbyStreets)
            {
                // Skips every street whose name list matches street's, including street itself.
                var sameName = HaveSameName(street, nearbyStreet);
                if (!sameName)
                {
                    var name = GetAllNames(nearbyStreet);

                    if (nearbyStreet.Links[0].Flags.ROUNDABOUT)
                    {
                        bool isConnectedToClick = false;
                        // A roundabout counts as attached when any of its links starts at the
                        // point, or when its last link ends there.
                        for (int j = 0; j < nearbyStreet.Links.Length; j++)
                        {
                            if (nearbyStreet.Links[j].FirstPoint == point)
                            {
                                isConnectedToClick = true;
                                break;
                            }
                            if (j == nearbyStreet.Links.Length - 1 &&
                                nearbyStreet.Links[j].LastPoint == point)
                            {
                                isConnectedToClick = true;
                                break;
                            }
                        }

                        if (isConnectedToClick)
                        {
                            isCross = isCross || GetCrossAtRoundabout(crosses, nearbyStreet, street);
                        }
                    }
                    else if (!crosses.ContainsKey(name))
                    {
                        isCross = isCross || CheckCrossesPoint(crosses, point, nearbyStreet, name);
                    }
                }
            }

            return isCross;
        }

        /// <summary>
        /// Only named streets are recorded, and only at an exact point match. Dictionary.Add throws
        /// on a duplicate key, so callers check ContainsKey(key) before calling.
        /// </summary>
        bool CheckCrossesPoint(Dictionary<string, CrossStreetPair> crosses, LatLon point, Street cross, string key)
        {
            if (cross.Names.Length > 0)
            {
                for (int i = 0; i < cross.Points.Length; i++)
                {
                    if (cross.Points[i] == point)
                    {
                        crosses.Add(key, new CrossStreetPair(cross, point));
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the first point of each roundabout link as that link's node and queries streets
        /// around all of them. Each nearby street not named like street is recorded at the first
        /// node it passes through.
        /// </summary>
        bool GetCrossAtRoundabout(Dictionary<string, CrossStreetPair> crosses, Street roundabout, Street street)
        {
            var roundaboutBoundingBox = new BoundingBox();
            var roundaboutPoints = new LatLon[roundabout.Links.Length];
            var isCross = false;
            for (int i = 0; i < roundabout.Links.Length; i++)
            {
                roundaboutPoints[i] = roundabout.Links[i].FirstPoint;
                roundaboutBoundingBox.Add(roundaboutPoints[i]);
            }
            var nearbyRoundaboutStreets = DataQuery.QueryStreets(roundaboutBoundingBox, StreetType.ALL);
            foreach (var closeStreet in nearbyRoundaboutStreets)
            {
                if (closeStreet != roundabout && !HaveSameName(closeStreet, street))
                {
                    var name = GetAllNames(closeStreet);
                    if (!crosses.ContainsKey(name))
                    {
                        foreach (var roundaboutPoint in roundaboutPoints)
                        {
                            if (CheckCrossesPoint(crosses, roundaboutPoint, closeStreet, name))
                            {
                                isCross = true;
                                break;
                            }
                        }
                    }
                }
            }
            return isCross;
        }

        /// <summary>
        /// Order-sensitive comparison: ["A", "B"] and ["B", "A"] differ, while two streets with no
        /// names count as the same.
        /// </summary>
        static bool HaveSameName(Street street, Street cross)
        {
            var sameName = false;
            if (cross.Names.Length == street.Names.Length)
            {
                sameName = true;
                for (int j = 0; j < cross.Names.Length; j++)
                {
                    if (cross.Names[j] != street.Names[j])
                    {
                        sameName = false;
                        break;
                    }
                }
            }

            return sameName;
        }

        /// <summary>
        /// Joins trimmed names with ", ", so [" Main St", "Hwy 1 "] becomes "Main St, Hwy 1". A
        /// street with no names gives the empty string, which most callers treat as having no key.
        /// </summary>
        static string GetAllNames(Street cross)
        {
            var allNames = new StringBuilder();
            for (int j = 0; j < cross.Names.Length; j++)
            {
                if (j > 0)
                {
                    allNames.Append(", ");
                }
                allNames.Append(cross.Name[j].Trim());
            }
            return allNames.ToString();
        }

        /// <summary>
        /// SetType makes this data deserialize as a RemoteStreet. Reading BoundingBox and Links
        /// here computes them, which can trigger the lazy link query. The key strings must match
        /// the ones RemoteStreet.Deserialize reads.
        /// </summary>
        internal void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.SetType(typeof(RemoteStreet));
            info.AddValue("BoundingBox", BoundingBox);
            info.AddValue("Flags", Flags);
            info.AddValue("links", Links);
            info.AddValue("Name", Name);
            info.AddValue("Points", Points);
        }

        /// <summary>
        /// Two streets are equal when their FeatureInfo values compare equal with ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            var that = obj as Street;

            if (that == null)
                return false;

            return that.FeatureInfo == this.FeatureInfo;
        }

        public override int GetHashCode()
        {
            // Equal FeatureInfo values share an offset, so equal streets hash alike, keeping
            // Equals and GetHashCode consistent.
            return (int)this.FeatureInfo.offset; // offset within file, unique.
        }

        /// <summary>
        /// Chooses, in GetNameInfo, whether name sections pass through StringUtil.Normalize.
        /// </summary>
        [Unobfuscated]
        internal enum NormalizeStreetName
        {
            [Unobfuscated]
            No = 0,
            [Unobfuscated]
            Yes = 1
        }
    }

    /// <summary>
    /// A street rebuilt from serialized data. Its bounding box comes from the stored value, and its
    /// links are filled in up front, so Links never queries for them.
    /// </summary>
    [Unobfuscated]
    [JSONSerializable]
    class RemoteStreet : Street
    {
        [Serialize(SerializeAs = "m_BoundingBox")]
        Rectangle _boundingBox;

        public RemoteStreet()
        {
        }

        /// <summary>
        /// Copies the untyped object arrays into typed arrays. Names are taken from the first link,
        /// so the stored links array must contain at least one entry.
        /// </summary>
        public void Deserialize(SerializationInfo info, StreamingContext context)
        {
            _boundingBox = (Rectangle)info.GetValue("BoundingBox", typeof(Rectangle));

            Flags = info.GetInt32("Flags");

            var encoded = (object[])info.GetValue("links", typeof(object[]));
            _links = new StreetLink[encoded.Length];
            for (int i = 0; i < encoded.Length; i++)
            {
                _links[i] = (StreetLink)encoded[i];
            }

            Names = _links[0].Names;

            var encodedNames = (object[])info.GetValue("Points", typeof(object[]));
            Points = new LatLon[encodedNames.Length];
            for (int i = 0; i < encodedNames.Length; i++)
            {
                Points[i] = (LatLon)encodedNames[i];
            }
        }

        /// <summary>
        /// Returns the stored rectangle instead of recomputing it from Points.
        /// </summary>
        public override Rectangle BoundingBox
        {
            get
            {
                return _boundingBox;
            }
        }
    }
}
