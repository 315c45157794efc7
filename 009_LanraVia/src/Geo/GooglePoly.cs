using System.Collections.Generic;
using LanraVia.Db;

namespace LanraVia.Geo
{
    /// <summary>The encoded polyline format of Google (and OSRM): precision 1e-5 degrees.</summary>
    public static class GooglePoly
    {
        public static List<IMarkPoint> DecodePolyline(string encoded)
        {
            var r = new List<IMarkPoint>();
            if (string.IsNullOrEmpty(encoded))
                return r;
            int index = 0, lat = 0, lng = 0;
            while (index < encoded.Length)
            {
                // Coordinates come as running deltas. Each value adds to the previous sum, e.g.
                // sum 3850000 gives 38.5 degrees.
                lat += NextValue(encoded, ref index);
                // A string that ends after a latitude drops that half pair rather than adding a
                // point without longitude.
                if (index >= encoded.Length)
                    break;
                lng += NextValue(encoded, ref index);
                r.Add(new Trackpoint { Lat = lat / 1e5, Lon = lng / 1e5 });
            }
            return r;
        }

        static int NextValue(string encoded, ref int index)
        {
            int result = 0, shift = 0, b;
            do
            {
                // Each character minus 63 carries 5 data bits plus 0x20 as the "more follows" bit.
                b = encoded[index++] - 63;
                result |= (b & 0x1f) << shift;
                shift += 5;
            } while (b >= 0x20 && index < encoded.Length);
            // The low bit marks a negative value, e.g. result 3 gives ~1 = -2.
            return (result & 1) != 0 ? ~(result >> 1) : (result >> 1);
        }
    }
}
