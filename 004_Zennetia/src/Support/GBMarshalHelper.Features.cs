using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Support;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using LineString = Zennetia.SyraLor.Geometry.LineString;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// The feature side of the marshal helper: addresses, streets and map features built from
    /// what the native queries return.
    /// </summary>
    internal static unsafe partial class GBMarshalHelper
    {
        /// <summary>A label the native labeller placed: one of its three kinds.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeLabelInfo
        {
            /// <summary>
            /// Sequential layout: the field order and types here must match the native struct. The
            /// same holds for the structs below.
            /// </summary>
            public Mapping.LabelType labelType;
            public NativePolyLabel* polyLabel;
            public NativeLineLabel* lineLabel;
            public NativePointLabel* pointLabel;
        }

        /// <summary>Screen points of a line label, as a count and an array.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeScreenPointList
        {
            /// <summary>
            /// The count is an int here but a uint in NativeScreenPoints, following each native
            /// struct.
            /// </summary>
            public int Count;
            public IntPoint* Points;
        }

        /// <summary>Screen points of a point label.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeScreenPoints
        {
            public uint num_points;
            public IntPoint* points;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeLineLabel
        {
            public gb_string name;
            public NativeScreenPointList* points;
            public bool hasMapLocation;
            public NativeLineString* latLonPoints;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativePointLabel
        {
            public gb_string name;
            public NativeScreenPoints* points;
            public bool hasMapLocation;
            public NativeLineString* latLonPoints;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativePolyLabel
        {
            public IntPtr id;
            public IntPoint loc;
            public bool hasLatLons;
            public long ll_loc;
        }

        internal partial struct gb_address
        {
            /// <summary>The names of the street, each with its highway and direction flags.</summary>
            internal Address.NameInfo[] NameInfos
            {
                get
                {
                    var result = new List<Address.NameInfo>();
                    // With name_count above zero the names come from the consecutive native
                    // strings. Otherwise the single street_name is used.
                    string[] all = name_count > 0
                        ? ExtractConsecutiveNativeStrings((uint)name_count, names)
                        : new[] { StringUtil.ResolveSyraLorString(street_name) };
                    for (int i = 0; i < all.Length; i++)
                    {
                        // Empty names are skipped, but i still counts them, so the flags stay
                        // aligned with the string index.
                        if (string.IsNullOrEmpty(all[i]))
                            continue;
                        var info = new Address.NameInfo(all[i]);
                        if (name_infos != IntPtr.Zero)
                        {
                            // There is one 32-bit flag word per name, at byte offset i * 4.
                            int flags = Marshal.ReadInt32(name_infos, i * sizeof(int));
                            // Bit 0 is the highway flag and bits 1 to 3 the direction. For
                            // example, flags 11 gives highway true and direction (11 >> 1) & 7 =
                            // 5.
                            info.IsHighwayName = (flags & 1) != 0;
                            info.DirectionOnSign = (Address.DirectionOnSign)((flags >> 1) & 7);
                        }
                        result.Add(info);
                    }
                    return result.ToArray();
                }
            }
        }

        internal static LineString MarshalLineString(NativeLineString* native)
        {
            // There is one LatLon per native point. Zero points gives an empty line string.
            var points = new LatLon[native->num_points];
            for (int i = 0; i < points.Length; i++)
                points[i] = native->points[i];
            return new LineString(points);
        }

        /// <summary>Copies a feature header built on the stack into native memory.</summary>
        internal class FeatureMarshaler
        {
            private readonly int size;

            internal FeatureMarshaler(int size)
            {
                this.size = size;
            }

            internal IntPtr ObjectMallocNative(IntPtr source)
            {
                // source must hold at least size bytes. The returned block comes from the global
                // heap.
                IntPtr target = Marshal.AllocHGlobal(size);
                Buffer.MemoryCopy(source.ToPointer(), target.ToPointer(), size, size);
                return target;
            }
        }

        /// <summary>
        /// Point features carry no extra header, so they use the bare NativeFeature size.
        /// </summary>
        internal static readonly Dictionary<FeatureType, FeatureMarshaler> marshalHelpers = new Dictionary<FeatureType, FeatureMarshaler>
        {
            { FeatureType.Line, new FeatureMarshaler(sizeof(NativeLine)) },
            { FeatureType.Polygon, new FeatureMarshaler(sizeof(NativePolygon)) },
            { FeatureType.Point, new FeatureMarshaler(sizeof(NativeFeature)) },
        };

        #region Addresses

        internal static Address gb_addressToAddress(gb_address address)
        {
            return new Address(address);
        }

        internal static AddressEx gb_addressToAddressEx(gb_address address)
        {
            return ToAddressEx(new Address(address));
        }

        private static AddressEx ToAddressEx(Address a)
        {
            // The highway flag of each name becomes 1 or 0 in NameDesc.
            return new AddressEx(a.Number, Array.ConvertAll(a.ExtendedNameInfo, n => new AddressEx.NameDesc(n.Name, n.IsHighwayName ? 1 : 0)),
                a.City, a.Region, a.PostalCode, a.Country);
        }

        internal static Address ReverseGeocode(LatLon location)
        {
            var address = new gb_address();
            // A zero return means no address was found, so the result is null.
            if (NativeBindings.ReverseGeocode(ref address, location) == 0)
                return null;
            return gb_addressToAddress(address);
        }

        internal static Address ReverseGeocode(double latitude, double longitude)
        {
            return ReverseGeocode(new LatLon(latitude, longitude));
        }

        internal static ReverseGeocodeResult ReverseGeoCodeFull(ReverseGeoCodeArgs args, ReverseGeocodeMode mode)
        {
            var address = new gb_address();
            var edge = new GbEdgeInfo();
            var interop = new ReverseGeocodeInteropArgs { location = args.Location, mode = mode };
            // A zero return gives a null result. IsExact holds only when the snapped distance is
            // exactly 0.
            if (NativeBindings.ReverseGeocodeFull(ref address, ref edge, ref interop) == 0)
                return null;
            // The native strings are read once; the extended address is taken from the same Address.
            Address plain = gb_addressToAddress(address);
            return new ReverseGeocodeResult
            {
                Address = plain,
                ExtendedAddress = ToAddressEx(plain),
                Position = edge.snapped,
                Feature = edge.link,
                Id = edge.linkNo,
                Distance = edge.distance,
                IsExact = edge.distance == 0,
            };
        }

        #endregion

        #region Streets

        internal static Street QueryStreet(FeatureInfo info)
        {
            gb_street* street = NativeBindings.LookupStreet(info);
            // An unknown link throws instead of returning null.
            if (street == null)
                throw new StreetLinkNotFoundException(string.Format("No street at {0}.", info));
            return new Street(*street);
        }

        internal static Street[] QueryStreets(Rectangle rect, StreetType mask)
        {
            void* road;
            NativeBindings.QueryStreets(out road, ref rect, (int)mask);
            return CollectStreets(road);
        }

        internal static Street[] QueryStreets(LatLon[] points, StreetType mask)
        {
            void* road;
            // The array is pinned only while the native query call runs.
            fixed (LatLon* p = points)
            {
                NativeBindings.QueryStreetsAtPoints(out road, new IntPtr(p), points.Length, (int)mask);
            }
            return CollectStreets(road);
        }

        /// <summary>Walks a native street query to its end and releases it.</summary>
        private static Street[] CollectStreets(void* road)
        {
            var result = new List<Street>();
            try
            {
                gb_street* street;
                // NextStreet returns null at the end of the query.
                while ((street = NativeBindings.NextStreet(road)) != null)
                    result.Add(new Street(*street));
            }
            finally
            {
                // The query is cleaned up even when building a Street throws.
                NativeBindings.CleanupQueryStreets(road);
            }
            return result.ToArray();
        }

        internal static RampEnds[] QueryRampEnds(BoundingBox box)
        {
            var rect = box.Rectangle;
            // The rectangle is copied to a local because a property cannot be passed by ref.
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryRampEnds(out h, out r, ref rect), ToRampEnds).ToArray();
        }

        internal static LatLon GetPointAlongLinkFromNumber(FeatureInfo info, int number, out int index)
        {
            return NativeBindings.GetPointAlongLinkFromNumber(info, number, out index);
        }

        #endregion

        #region Feature queries

        internal delegate void QueryCall(out IntPtr handle, out IntPtr results);

        /// <summary>
        /// Runs one native feature query: the results are a native list of NativeFeature
        /// pointers, each converted while the query handle still owns them; the handle is
        /// released afterwards.
        /// </summary>
        internal static List<T> QueryFeatures<T>(QueryCall query, Func<IntPtr, T> convert)
        {
            IntPtr handle, results;
            query(out handle, out results);
            var list = new List<T>();
            try
            {
                // A zero results pointer gives an empty list, but the handle is still ended.
                if (results != IntPtr.Zero)
                    list.AddRange(MarshalList(*(NativeList*)results.ToPointer(), convert));
            }
            finally
            {
                // EndQuery runs only after every result is converted, since the handle owns the
                // native features.
                if (handle != IntPtr.Zero)
                    NativeBindings.EndQuery(handle);
            }
            return list;
        }

        private static string FeatureName(NativeFeature* feature)
        {
            // A null name pointer gives null, not an empty string.
            return feature->name == IntPtr.Zero ? null : StringUtil.FromNativeUtf8(feature->name);
        }

        internal static Polygon ToPolygon(IntPtr ptr)
        {
            var feature = (NativeFeature*)ptr.ToPointer();
            var native = (NativePolygon*)feature->data.ToPointer();
            var rings = MarshalList(native->rings, r => MarshalLineString((NativeLineString*)r.ToPointer()));
            var polygon = new Polygon(new Geometry.Polygon(rings));
            polygon.m_name = FeatureName(feature);
            polygon.Flags = (int)feature->flags;
            return polygon;
        }

        internal static Line ToLine(IntPtr ptr)
        {
            var feature = (NativeFeature*)ptr.ToPointer();
            var native = (NativeLine*)feature->data.ToPointer();
            var lines = new LineString[native->count];
            // native->count is used as a long both for the array size and for the index.
            for (long i = 0; i < native->count; i++)
                lines[i] = MarshalLineString((NativeLineString*)native->polylines[i].ToPointer());
            var line = new Line(lines);
            line.m_name = FeatureName(feature);
            line.Flags = (int)feature->flags;
            return line;
        }

        internal static PointFeature ToPoint(IntPtr ptr)
        {
            var feature = (NativeFeature*)ptr.ToPointer();
            var native = (NativeLineString*)feature->data.ToPointer();
            var point = new PointFeature(MarshalLineString(native).Points);
            point.m_name = FeatureName(feature);
            point.Flags = (int)feature->flags;
            return point;
        }

        internal static PointAddress ToPointAddress(IntPtr ptr)
        {
            var feature = (NativeFeature*)ptr.ToPointer();
            var native = (NativeLineString*)feature->data.ToPointer();
            var result = new PointAddress();
            // PointAddress keeps its address, link and locations private; they are set by name.
            typeof(PointAddress).GetField("address", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(result, FeatureName(feature));
            typeof(PointAddress).GetField("linkId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(result, feature->link);
            typeof(PointAddress).GetField("geometries", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(result, MarshalLineString(native).Points);
            return result;
        }

        private static RampEnds ToRampEnds(IntPtr ptr)
        {
            var feature = (NativeFeature*)ptr.ToPointer();
            var points = MarshalLineString((NativeLineString*)feature->data.ToPointer()).Points;
            var result = new RampEnds();
            // The first point is the intersection, the rest are the ends of its ramps.
            typeof(RampEnds).GetProperty("Intersection").SetValue(result, points.Length > 0 ? points[0] : LatLon.Empty);
            typeof(RampEnds).GetProperty("RampEndLocations").SetValue(result, ArrayUtils.Skip(points, 1));
            return result;
        }

        private static byte[] Utf8(string text)
        {
            // null is sent as an empty name. For example, "ab" becomes 3 bytes, the last being the
            // terminator.
            return Encoding.UTF8.GetBytes((text ?? string.Empty) + '\0');
        }

        internal static Polygon[] QueryPolygons(BoundingBox box, string name, double expansionRatio)
        {
            var rect = box.Rectangle;
            byte[] table = Utf8(name);
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryPolygons(out h, out r, table, expansionRatio, ref rect), ToPolygon).ToArray();
        }

        internal static Polygon[] FindNearestPolygons(LatLon location, string name, double expansionRatio)
        {
            byte[] table = Utf8(name);
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryPolygonsNearest(out h, out r, table, expansionRatio, location), ToPolygon).ToArray();
        }

        internal static Line[] QueryLines(BoundingBox box, string name, double expansionRatio)
        {
            var rect = box.Rectangle;
            byte[] table = Utf8(name);
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryLines(out h, out r, table, expansionRatio, ref rect), ToLine).ToArray();
        }

        internal static Line[] FindNearestLines(LatLon location, string name, double expansionRatio)
        {
            byte[] table = Utf8(name);
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryLinesNearest(out h, out r, table, expansionRatio, location), ToLine).ToArray();
        }

        internal static PointFeature[] QueryPoints(BoundingBox box, string name, uint max)
        {
            var rect = box.Rectangle;
            byte[] table = Utf8(name);
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryPoints(out h, out r, table, max, ref rect), ToPoint).ToArray();
        }

        internal static PointFeature[] FindNearestPoints(LatLon location, string name, uint max)
        {
            byte[] table = Utf8(name);
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryPointsNearest(out h, out r, table, max, location), ToPoint).ToArray();
        }

        internal static PointAddress[] QueryPointAddressesDisplay(BoundingBox box)
        {
            var rect = box.Rectangle;
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryPointAddressesDisplay(out h, out r, ref rect), ToPointAddress).ToArray();
        }

        /// <summary>The point addresses of one link; the list is built by the native side's own allocator.</summary>
        internal static PointAddress[] GetLinkPointAddresses(ulong linkId)
        {
            IntPtr results = NativeBindings.GetPointAddressList(IntPtr.Zero, linkId);
            // A zero pointer means the link has no point addresses, so an empty array is returned.
            if (results == IntPtr.Zero)
                return new PointAddress[0];
            return MarshalList(*(NativeList*)results.ToPointer(), ToPointAddress);
        }

        internal static Line[] QueryCustomLines(uint[] offsets, string table, uint fileNum, double expansionRatio)
        {
            byte[] name = Utf8(table);
            // The offsets go with their length, and fileNum picks the file the offsets refer to.
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryCustomLinesOffsets(out h, out r, name, expansionRatio, fileNum, offsets, offsets.Length), ToLine).ToArray();
        }

        internal static PointFeature[] QueryCustomPoints(uint[] offsets, string table, uint fileNum)
        {
            byte[] name = Utf8(table);
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryCustomPointsOffsets(out h, out r, name, fileNum, offsets, offsets.Length), ToPoint).ToArray();
        }

        internal static Polygon[] QueryCustomPolygons(uint[] offsets, string table, uint fileNum, double expansionRatio)
        {
            byte[] name = Utf8(table);
            return QueryFeatures((out IntPtr h, out IntPtr r) => NativeBindings.QueryCustomPolygonsOffsets(out h, out r, name, expansionRatio, fileNum, offsets, offsets.Length), ToPolygon).ToArray();
        }

        #endregion

        #region Drill-down searches

        /// <summary>
        /// The location of the city named name inside bounds: the first point feature of that
        /// name the map holds there, or LatLon.Empty when there is none.
        /// </summary>
        internal static LatLon GetCityLocation(int[] files, string name, string region, Country country, BoundingBox bounds)
        {
            // Without a name or bounds no query is run.
            if (string.IsNullOrEmpty(name) || bounds == null)
                return LatLon.Empty;
            // The name is lowered with the invariant culture, and at most one point is asked for.
            // The first point with a geometry wins.
            foreach (PointFeature point in QueryPoints(bounds, name.ToLower(System.Globalization.CultureInfo.InvariantCulture), 1))
            {
                if (point.Geometries.Length > 0)
                    return point.Geometries[0];
            }
            return LatLon.Empty;
        }

        /// <summary>
        /// The streets of file fileId whose names start with searchName, searched by the native
        /// street search in the fake zips zipIds (or in the whole file when inRegion is false).
        /// Streets of the same name are merged into one StreetData; names met before (in seen)
        /// are not returned again. Stops early when cancelled or past maxResults.
        /// </summary>
        internal static SearchResult GetStreetsFromFakeZip(uint fileId, bool inRegion, uint[] zipIds, int maxResults, GeocodeContext.CancelFlag cancel,
            string searchName, out StreetData[] found, bool matchAddress, string postcode, Set<string> aliases, Dictionary<string, StreetData> seen)
        {
            found = new StreetData[0];
            // The country comes from the first zip. Without zips it is the default Country.
            Country country = zipIds.Length > 0 ? (Country)NativeBindings.GetCountryForFakeZip(fileId, zipIds[0]) : default(Country);
            var root = new StreetData(country, new[] { searchName }, null) { FileId = fileId, MatchAddressText = matchAddress };
            SearchResult result = SearchResult.SearchCompleted;

            // The native name and the pinned zips are released in the finally below, on every path
            // out.
            IntPtr name = StringUtil.ToNativeUtf8(searchName);
            GCHandle zips = GCHandle.Alloc(zipIds, GCHandleType.Pinned);
            // When inRegion is false, no zip list is passed and the whole file is searched. A
            // negative maxResults is sent as 0.
            var search = new gb_searchStreetParams
            {
                file = fileId,
                name = name,
                zips = inRegion ? zips.AddrOfPinnedObject() : IntPtr.Zero,
                numZips = inRegion ? zipIds.Length : 0,
                maxResults = (uint)Math.Max(0, maxResults),
            };
            try
            {
                uint count = NativeBindings.SearchStreetCount(ref search);
                for (uint i = 0; i < count; i++)
                {
                    // Cancellation is checked before each street. The finally still cleans up, and
                    // found stays empty.
                    if (cancel != null && cancel.IsCancelled)
                        return SearchResult.SearchCancelled;
                    gb_street* street = NativeBindings.NextStreet(search.handle.ToPointer());
                    // The loop stops when the street list ends before count is reached.
                    if (street == null)
                        break;
                    root.FindStreet(street->offset.offset);
                    // The limit trips only when exceeded. With maxResults 50, the 51st distinct
                    // street stops the loop, and 0 means no limit here.
                    if (maxResults > 0 && root.NumberOfIndividualStreets > maxResults)
                    {
                        result = SearchResult.TooManyResults;
                        break;
                    }
                }
            }
            finally
            {
                NativeBindings.SearchStreetCleanup(ref search);
                zips.Free();
                NativeMemory.FreeGlobal(name);
            }

            var streets = new List<StreetData>();
            foreach (StreetData street in root.IndividualStreets)
            {
                // When a postcode is given, streets without it are dropped.
                if (!string.IsNullOrEmpty(postcode) && Array.IndexOf(street.Postcodes, postcode) < 0)
                    continue;
                string key = street.DisplayName;
                // seen is keyed by display name across calls. The first street of a name wins and
                // later ones are not returned.
                if (seen.ContainsKey(key))
                    continue;
                seen[key] = street;
                if (aliases != null)
                    aliases.Add(key);
                streets.Add(street);
            }
            found = streets.ToArray();
            return result;
        }

        #endregion

        #region Fake zips

        private static readonly Dictionary<ulong, FakeZip> fakeZipCache = new Dictionary<ulong, FakeZip>();

        internal static FakeZip ReadFakeZipCached(uint file, int zip)
        {
            // The file goes in the high 32 bits and the zip in the low 32. For example, file 3 and
            // zip 7 give 0x0000000300000007.
            ulong key = ((ulong)file << 32) | (uint)zip;
            // ReadFakeZip runs inside the lock, so each key is read from native code once even
            // with concurrent callers.
            lock (fakeZipCache)
            {
                FakeZip result;
                if (!fakeZipCache.TryGetValue(key, out result))
                {
                    result = ReadFakeZip(file, zip);
                    fakeZipCache[key] = result;
                }
                return result;
            }
        }

        private static FakeZip ReadFakeZip(uint file, int zip)
        {
            var address = new gb_address();
            IntPtr city = IntPtr.Zero;
            // This is a fixed 4-byte buffer for the state. Trailing zero bytes are trimmed when it
            // is used.
            byte[] state = new byte[4];
            NativeBindings.GetCityState((int)file, zip, ref city, state, ref address);
            // Without native regions, the state text and the city name stand in as the regions.
            return new FakeZip
            {
                Postcode = StringUtil.ResolveSyraLorString(address.post_code),
                Regions = address.region_count > 0 ? address.Regions : new[] { Encoding.ASCII.GetString(state).TrimEnd('\0'), StringUtil.ResolveSyraLorString(city) },
                Subregions = address.SubRegions,
            };
        }

        #endregion
    }
}
