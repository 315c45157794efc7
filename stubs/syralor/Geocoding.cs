// Stand-in for the native syralor engine: the streets a caller registers with a map file (AddStreet) and the
// geocoder over them: the structured forward search (SyraLorGeocode), the reverse geocoder (the nearest street
// and its house number), the links of a street (one between each two of its points) and the file type and time
// zone these paths ask for. A map file's data is seen through the repository that has the file open (the
// thread's, else the default one), and a map file holds the countries of the streets registered with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace SyraLor.StandIn
{
    internal static unsafe partial class Exports
    {
        /// <summary>
        /// A street of a map file: its house numbers run from First at its first point to Last at its
        /// last; it is driven both ways at Speed (km/h), a road link between each two of its points.
        /// </summary>
        internal class MapStreet
        {
            public string File, Name, City, State, Postcode;
            public Country Country;
            public int First, Last;
            public double Speed = 50;
            public LatLon[] Points;
            // the names as zero-terminated UTF-8, kept for the process: the engine's strings
            internal IntPtr name, city, state, postcode;
        }

        private static readonly List<MapStreet> streets = new List<MapStreet>();
        private static int nextAllocator;

        internal static void AddStreet(MapStreet street)
        {
            lock (padlock)
            {
                street.File = Path.GetFullPath(street.File);
                street.name = StringUtil.ToNativeUtf8(street.Name);
                street.city = StringUtil.ToNativeUtf8(street.City ?? string.Empty);
                street.state = StringUtil.ToNativeUtf8(street.State ?? string.Empty);
                street.postcode = StringUtil.ToNativeUtf8(street.Postcode ?? string.Empty);
                streets.Add(street);
                for (int i = 0; i + 1 < street.Points.Length; i++)
                    AddRoadLink(street.Points[i], street.Points[i + 1], street.Speed, streets.Count - 1, i);
            }
        }

        /// <summary>The map files a repository holds (itself, or those of the repositories it holds).</summary>
        private static IEnumerable<Repo> MapFiles(IntPtr repos)
        {
            if (repos == IntPtr.Zero)
                yield break;
            Repo repo = Repository(repos);
            if (repo.Subs == null && repo.FileName != null)
                yield return repo;
            if (repo.Subs != null)
                foreach (IntPtr sub in repo.Subs)
                    foreach (Repo file in MapFiles(sub))
                        yield return file;
        }

        private static bool OnFile(string registered, Repo file)
        {
            return string.Equals(registered, file.FileName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The map files open in the thread's (else the default) repository.</summary>
        private static IEnumerable<Repo> OpenFiles()
        {
            return MapFiles(threadRepository != IntPtr.Zero ? threadRepository : defaultRepository);
        }

        private static List<FeatureInfo> OpenStreets()
        {
            var found = new List<FeatureInfo>();
            lock (padlock)
                foreach (Repo file in OpenFiles())
                    for (int i = 0; i < streets.Count; i++)
                        if (OnFile(streets[i].File, file))
                            found.Add(new FeatureInfo { file = file.Id, offset = (uint)i });
            return found;
        }

        /// <summary>States longer than two letters are kept whole; postcodes are kept as text.</summary>
        internal static CountryFileStructure _interop_SyraLorGetFileType(int file_no, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var structure = CountryFileStructure.PCStringFollow;
            IntPtr repos;
            lock (padlock)
                if (repositoriesById.TryGetValue((uint)file_no, out repos))
                    foreach (Repo file in MapFiles(repos))
                        foreach (MapStreet street in streets)
                            if (street.State != null && street.State.Length > 2 && OnFile(street.File, file))
                                structure |= CountryFileStructure.FullStateNames;
            return structure;
        }

        /// <summary>An allocator: a number its blocks are filed under (see _interop_Allocator_Alloc).</summary>
        internal static IntPtr _interop_CreateGeocoderAllocator(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return NewAllocator();
        }

        private static IntPtr NewAllocator()
        {
            return new IntPtr(Interlocked.Increment(ref nextAllocator));
        }

        internal static void _interop_DeleteGeocoderAllocator(IntPtr allocator, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            FreeAllocator(allocator);
        }

        private static void FreeAllocator(IntPtr allocator)
        {
            List<IntPtr> blocks;
            lock (allocations)
                if (allocations.TryGetValue(allocator, out blocks))
                    allocations.Remove(allocator);
            if (blocks != null)
                foreach (IntPtr block in blocks)
                    Marshal.FreeHGlobal(block);
        }

        private static IntPtr Alloc(IntPtr allocator, int size)
        {
            GBError error;
            IntPtr message;
            return _interop_Allocator_Alloc(allocator, size, out error, out message);
        }

        private static bool Same(IntPtr text, string value)
        {
            return text == IntPtr.Zero || string.Equals(StringUtil.FromNativeUtf8(text), value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The streets of the searched files (a -1-terminated list of file numbers; none: every open file)
        /// named as the query's street, in its postcode (ZIP searches), city (CITY searches) and state
        /// where these are given. With a house number, the street must have it; the row is the point at
        /// that number, interpolated along the street between its first and last numbers; without one,
        /// the middle of the street. A query without a street finds nothing: the data holds streets only.
        /// </summary>
        internal static int _interop_SyraLorGeocode(IntPtr allocator, ref gb_geocode_addr address, void* _searchFiles, void* _result, SEARCH_TYPE search_type,
            int requestId, IntPtr currentRequestId, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            var files = new List<uint>();
            for (int* f = (int*)_searchFiles; f != null && *f != -1; f++)
                files.Add((uint)*f);
            bool byZip = search_type == SEARCH_TYPE.ZIP || search_type == SEARCH_TYPE.ZIP_NONUM || search_type == SEARCH_TYPE.ZIP_WITHSUFFIX;
            bool byCity = search_type == SEARCH_TYPE.CITY || search_type == SEARCH_TYPE.CITY_NONUM;
            bool withNumber = search_type == SEARCH_TYPE.ZIP || search_type == SEARCH_TYPE.CITY || search_type == SEARCH_TYPE.STREET;
            var rows = new List<gb_geocode_addr>();
            if (address.street != IntPtr.Zero)
                foreach (FeatureInfo at in OpenStreets())
                {
                    MapStreet s = streets[(int)at.offset];
                    int number = withNumber ? address.number : (s.First + s.Last) / 2;
                    if ((files.Count > 0 && !files.Contains(at.file)) || !Same(address.street, s.Name) || (byZip && !Same(address.post_code, s.Postcode))
                        || (byCity && !Same(address.city, s.City)) || !(Same(address.state, s.State) || Same(address.state_short, s.State))
                        || number < Math.Min(s.First, s.Last) || number > Math.Max(s.First, s.Last))
                        continue;
                    int segment;
                    LatLon point = PointAlong(s.Points, s.Last == s.First ? 0 : (number - s.First) / (double)(s.Last - s.First), out segment);
                    rows.Add(new gb_geocode_addr
                    {
                        street_offset = at, file_no = (int)at.file, number = withNumber ? number : 0, min_number = Math.Min(s.First, s.Last),
                        max_number = Math.Max(s.First, s.Last), street = s.name, city = s.city, state = s.state, post_code = s.postcode,
                        lat = point._y, lon = point._x, country = (int)s.Country, file_type = _interop_SyraLorGetFileType((int)at.file, out error, out message),
                    });
                }
            var result = (gb_geocode_addr*)Alloc(allocator, rows.Count * sizeof(gb_geocode_addr));
            for (int i = 0; i < rows.Count; i++)
                result[i] = rows[i];
            *(gb_geocode_addr**)_result = result;
            return rows.Count;
        }

        /// <summary>The point at a fraction of the length of a line, and the segment it lies on.</summary>
        private static LatLon PointAlong(LatLon[] line, double fraction, out int segment)
        {
            double left = fraction * Length(line, line.Length - 1);
            for (segment = 0; segment + 2 < line.Length; segment++)
            {
                double step = line[segment].DistanceTo(line[segment + 1], DistanceUnit.METERS);
                if (left <= step)
                    break;
                left -= step;
            }
            if (line.Length == 1)
                return line[0];
            double length = line[segment].DistanceTo(line[segment + 1], DistanceUnit.METERS);
            return Between(line[segment], line[segment + 1], length == 0 ? 0 : Math.Min(1, left / length));
        }

        /// <summary>The length in metres of a line up to its given point.</summary>
        private static double Length(LatLon[] line, int upTo)
        {
            double meters = 0;
            for (int i = 0; i < upTo; i++)
                meters += line[i].DistanceTo(line[i + 1], DistanceUnit.METERS);
            return meters;
        }

        private static LatLon Between(LatLon a, LatLon b, double t)
        {
            return LatLon.FromXY((uint)Math.Round(a._x + t * ((double)b._x - a._x)), (uint)Math.Round(a._y + t * ((double)b._y - a._y)));
        }

        /// <summary>The point of a line (or a ring, closed) nearest to p, the segment it lies on and its distance in metres.</summary>
        private static LatLon Snap(LatLon[] line, bool ring, LatLon p, out int segment, out double meters)
        {
            LatLon best = line[0];
            meters = line[0].DistanceTo(p, DistanceUnit.METERS);
            segment = 0;
            double k = Math.Cos(p.Lat * Math.PI / 180);
            for (int i = 0; i + 1 < line.Length + (ring ? 1 : 0); i++)
            {
                LatLon a = line[i], b = line[(i + 1) % line.Length];
                double dx = (b.Lon - a.Lon) * k, dy = b.Lat - a.Lat, squared = dx * dx + dy * dy;
                double t = squared == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.Lon - a.Lon) * k * dx + (p.Lat - a.Lat) * dy) / squared));
                LatLon q = Between(a, b, t);
                double d = q.DistanceTo(p, DistanceUnit.METERS);
                if (d < meters)
                {
                    best = q;
                    meters = d;
                    segment = i;
                }
            }
            return best;
        }

        /// <summary>The open street nearest to p, with the point of it nearest to p and that point's segment.</summary>
        private static bool NearestStreet(LatLon p, out FeatureInfo at, out LatLon point, out int segment, out double meters)
        {
            at = FeatureInfo.Empty;
            point = LatLon.Empty;
            segment = 0;
            meters = double.MaxValue;
            foreach (FeatureInfo candidate in OpenStreets())
            {
                int i;
                double d;
                LatLon q = Snap(streets[(int)candidate.offset].Points, false, p, out i, out d);
                if (d < meters)
                {
                    at = candidate;
                    point = q;
                    segment = i;
                    meters = d;
                }
            }
            return meters != double.MaxValue;
        }

        /// <summary>The house number at a point of a street, by its distance along it from the first number to the last.</summary>
        private static int NumberAt(MapStreet street, int segment, LatLon point)
        {
            double length = Length(street.Points, street.Points.Length - 1);
            double along = Length(street.Points, segment) + street.Points[segment].DistanceTo(point, DistanceUnit.METERS);
            return length == 0 ? street.First : (int)Math.Round(street.First + (street.Last - street.First) * along / length);
        }

        /// <summary>The address of a street at a house number: region and postcode as text (flags 1 and 2 of file_type).</summary>
        private static void FillAddress(ref GBMarshalHelper.gb_address address, FeatureInfo at, int number)
        {
            MapStreet street = streets[(int)at.offset];
            address.offset = address.street_offset = at;
            address.file_type = 1 | 2;
            address.street_number = number;
            address.country = (int)street.Country;
            address.street_name = address.street = street.name;
            address.city = street.city;
            address.state = address.region = street.state;
            address.post_code = street.postcode;
        }

        /// <summary>The nearest open street to the location, at the house number there; 0 when no street is open.</summary>
        internal static int _interop_SyraLor_ReverseGeoCoder_Rgc(ref GBMarshalHelper.gb_address result, LatLon location, out GBError error, out IntPtr message)
        {
            GBMarshalHelper.GbEdgeInfo edge = default(GBMarshalHelper.GbEdgeInfo);
            var args = new GBMarshalHelper.ReverseGeocodeInteropArgs { location = location };
            return _interop_SyraLor_ReverseGeoCoder_RgcFull(ref result, ref edge, ref args, out error, out message);
        }

        /// <summary>As Rgc, with the link matched: its street and number, the point on it and the distance (m) to it.</summary>
        internal static int _interop_SyraLor_ReverseGeoCoder_RgcFull(ref GBMarshalHelper.gb_address result, ref GBMarshalHelper.GbEdgeInfo extra,
            ref GBMarshalHelper.ReverseGeocodeInteropArgs args, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            FeatureInfo at;
            LatLon point;
            int segment;
            double meters;
            if (!NearestStreet(args.location, out at, out point, out segment, out meters))
                return 0;
            MapStreet street = streets[(int)at.offset];
            FillAddress(ref result, at, NumberAt(street, segment, point));
            extra.link = at;
            extra.linkNo = (uint)segment;
            extra.pointNo = segment;
            extra.snapped = point;
            extra.distance = (int)Math.Round(meters);
            extra.speed = (uint)street.Speed;
            extra.heading = (int)Math.Round(MathUtil.GetHeading(street.Points[segment], street.Points[segment + 1]));
            return 1;
        }

        /// <summary>
        /// Link linkno of a street: its two points, flags (Route.cs), the street's name and postcode, and its
        /// house numbers at each end on both sides; points and flags are freed by UnrefLink.
        /// </summary>
        internal static void _interop_SyraLorBuildLink(FeatureInfo linkid, uint linkno, ref UnmanagedStreetLink result, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            MapStreet street = streets[(int)linkid.offset];
            LatLon a = street.Points[linkno], b = street.Points[linkno + 1];
            result.linkid = linkid;
            result.linkno = linkno;
            result.num_points = 2;
            result.points = Marshal.AllocHGlobal(2 * sizeof(LatLon) + 16);
            ((LatLon*)result.points)[0] = a;
            ((LatLon*)result.points)[1] = b;
            WriteFlags((byte*)(result.flags = result.points + 2 * sizeof(LatLon)), linkid);
            result.num_names = 1;
            result.names = street.name;
            result.laddr_ref = result.raddr_ref = NumberAt(street, (int)linkno, a);
            result.laddr_nref = result.raddr_nref = NumberAt(street, (int)linkno, b);
            result.lpostcode = result.rpostcode = street.postcode;
        }

        internal static void _interop_SyraLorUnrefLink(ref UnmanagedStreetLink result, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            Marshal.FreeHGlobal(result.points);
            result.points = IntPtr.Zero;
        }

        /// <summary>The registered data names no time zones: every zone is GMT.</summary>
        internal static void _interop_GetTimeZone(int posix, int localTime, out Zennetia.SyraLor.TimeZone zone, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            zone = Zennetia.SyraLor.TimeZone.GMT;
        }
    }
}
