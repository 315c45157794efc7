/*
 * Encodes stop locations as base64 binary text in a Stops element on an XML request. Every
 * location is reverse geocoded in one bulk call, and all results are checked before any bytes are
 * written. The payload is then a two-letter country code followed by one fixed-size record per
 * stop. Each record holds the supplied point, the matched point, the ends of the matched street
 * link, and distances and times derived from that link.
 */
using System;
using System.IO;
using System.Xml;

namespace Support
{
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Geometry;

    internal static class StopsEncoder
    {
        internal static void WriteStops(XmlElement el, LatLon[] Locations)
        { WriteStops(el, Locations, null); }

        /// <summary>
        /// With no locations, the payload holds only the country code.
        /// </summary>
        internal static void WriteStops(XmlElement el, Country country)
        { WriteStops(el, new LatLon[0], country); }

        internal static void WriteStops(XmlElement el, LatLon[] Locations, Country? country)
        {
            var doc = el.OwnerDocument;
            var stops = doc.CreateElement("Stops");
            stops.SetAttribute("encoding", "triadis");
            stops.SetAttribute("version", "1.1");
            // The element is attached before the payload is built, so an exception while encoding
            // leaves an empty Stops child on el.
            el.AppendChild(stops);

            var bits = GetStreamForSnappedLocations(Locations, country);
            stops.InnerText = Convert.ToBase64String(bits, 0, bits.Length);
        }

        private static byte[] GetStreamForSnappedLocations(LatLon[] Locations, Country? country)
        {
            // Snapping considers vehicle-accessible links only; recs is indexed the same way as
            // Locations.
            var geoCodes = Array.ConvertAll(Locations, ll => new ReverseGeoCodeArgs(ll)
            {
                Mode = ReverseGeoCodeMode.VehiclesAllowedOnly
            });
            var recs = GeoCoder.BulkReverseGeoCodeFull(geoCodes);

            using (var mstr = new MemoryStream())
            using (var bw = new BinaryWriter(mstr))
            {
                // A country passed in applies to every stop; otherwise the first stop's geocoded
                // country is used.
                if (country == null) country = Country.Unknown;

                // Check this before starting to write any data just incase it throws.
                for (int j = 0; j < Locations.Length; j++)
                {
                    if (Locations[j] == LatLon.Empty)
                        throw new NotSupportedException("Stops cannot be empty.");
                    if (recs[j] == null)
                        throw new NotSupportedException("Unable to reverse geocode stop at " + Locations[j]);
                    if (recs[j].Address.Country == Country.Unknown)
                        throw new NotSupportedException("Country unknown for stop at " + Locations[j]);
                    if (country == Country.Unknown)
                        country = recs[j].Address.Country;
                }

                // Country code is for all stops.

                bw.Write(CountryToIso3166.ToString(country.Value).ToCharArray(), 0, 2);
                // Each record is four Int64 points plus nine UInt64 values, 104 bytes in all, so
                // three stops add 312 bytes after the country code.
                for (int j = 0; j < Locations.Length; j++)
                {
                    // Set up all of the default values for the stuff to write out.
                    var matched = Locations[j];
                    var startp = Locations[j];
                    var endp = Locations[j];
                    double sideOfStreetOffsetDist = 0;
                    double distFromSupplied = 0;
                    double distFromStart = 0;
                    double proferredSpeed = 0;
                    double distDelta = 0;
                    double speedDelta = 0;
                    double distFromEnd = 0;
                    double estTravelTime = 0;
                    double endTravelTime = 0;

                    if (recs[j] != null)
                    {
                        var rec = recs[j];
                        var sl = rec.StreetLink;
                        matched = rec.Intersection;

                        startp = sl.FirstPoint;
                        endp = sl.LastPoint;

                        GetSideOfStreetOffset(rec, DistanceUnit.METERS, out sideOfStreetOffsetDist, out distFromStart);
                        distFromSupplied = matched.DistanceTo(Locations[j], DistanceUnit.METERS);

                        var speed = MathUtil.ConvertUnits(sl.Flags.ImpliedSpeedLimit, sl.Flags.SPEED_UNITS, SpeedUnit.MetersPerSecond);
                        // These three hold travel times in seconds at the link's implied speed. A
                        // 200 m link at 20 m/s gives 10, a match 50 m along it gives 2.5, and a
                        // match 5 m from the supplied point gives 0.25.
                        proferredSpeed = sideOfStreetOffsetDist / speed;
                        distDelta = distFromStart / speed;
                        distFromEnd = distFromSupplied / speed;
                    }

                    // Convert the travel time to something more meaningful
                    proferredSpeed = proferredSpeed * 100;
                    distDelta = distDelta * 100;
                    distFromEnd = distFromEnd * 100;

                    // Scaling to hundredths of a second turns 10, 2.5 and 0.25 into 1000, 250 and
                    // 25; each scaled time is also copied to a second variable, so every time
                    // appears twice in the record.
                    speedDelta = proferredSpeed;
                    estTravelTime = distDelta;
                    endTravelTime = distFromEnd;

                    // Write out the data fields now
                    bw.Write(Locations[j].AsInt64);
                    bw.Write(matched.AsInt64);
                    bw.Write(startp.AsInt64);
                    bw.Write(endp.AsInt64);
                    // Convert.ToUInt64 rounds fractions to the nearest integer, with halves going
                    // to even, and throws OverflowException for negative values.
                    bw.Write(Convert.ToUInt64(speedDelta));
                    bw.Write(Convert.ToUInt64(proferredSpeed));
                    bw.Write(Convert.ToUInt64(sideOfStreetOffsetDist));
                    bw.Write(Convert.ToUInt64(estTravelTime));
                    bw.Write(Convert.ToUInt64(distDelta));
                    bw.Write(Convert.ToUInt64(distFromStart));
                    bw.Write(Convert.ToUInt64(endTravelTime));
                    bw.Write(Convert.ToUInt64(distFromEnd));
                    bw.Write(Convert.ToUInt64(distFromSupplied));
                }
                bw.Flush();
                return mstr.ToArray();
            }
        }

        /// <summary>
        /// Returns the link's approximate length and the distance of the matched point along it,
        /// computed as the length times the fraction from PercentAlong. A match on the first point
        /// skips that call and gives 0.
        /// </summary>
        static void GetSideOfStreetOffset(GeoCodeFull rec, DistanceUnit dunit, out double distance, out double average)
        {
            if (rec == null) throw new ArgumentException("Missing RGC info.");
            var matched = rec.Intersection;
            var sl = rec.StreetLink;
            var startp = sl.FirstPoint;
            distance = sl.ApproximateLength(dunit);
            average = 0;
            if (matched != startp)
            {
                bool outside;
                var percent = new LineString(sl.Points).PercentAlong(matched, out outside);
                average = distance * percent;
            }
        }
    }
}
