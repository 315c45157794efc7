/*
 * Routes elevation lookups either to an active local DEM file or to BingElevation, and samples
 * elevation grids for map tiles. LocalDems is a static list whose Active flags, set by SetActive,
 * pick ActiveDem. Each LocalDem opens its reader lazily through CreateDemReader. The GetElevations
 * overloads use the remote service when there is no active DEM or no reader. Otherwise they batch
 * the lookup through IDemReader.GetAlt and copy back only values other than the reader's no-data
 * marker. LastError() combines the chosen source's error with the local "NO_ELEVATION_VALUE"
 * marker kept in _lastError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using System.Xml.Serialization;
using LanraVia.Db;
using Newtonsoft.Json;
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using Newtonsoft.Json.Converters;
using System.Collections.Concurrent;
using LanraVia.Dems.Gmg;

namespace LanraVia.Dems
{
    public class LocalDem
    {
        public string LocalPath { get; set; }
        public string Name { get; set; }
        public string Uid { get; set; }
        public  bool Active { get; set; }

        IDemReader _reader = null;
        [JsonIgnore]
        public IDemReader Reader
        {
            get 
            {
                // Created on first read and cached. A null result, such as for a non-.gmg path, is
                // retried on every read, and DemGMG's constructor throws for a missing or
                // unloadable file, so this getter can throw.
                if (_reader == null)
                {
                    _reader = DemTools.CreateDemReader(LocalPath);
                }
                return _reader;
            }
        }
    }
    public class DemTools
    {
        /// <summary>
        /// Used by CalcElevationsMercator to project tile corners to x/y and to turn grid points
        /// back into lat/lon.
        /// </summary>
        static private  IMapProjection Mercator = new WebMercator(16);
        static private string _lastError;

        public static List<LocalDem> LocalDems { get; set; }

        public static LocalDem ActiveDem
        {
            get 
            {
                var all = LocalDems;
                if (all == null) return null;
                // Null when the list is unset or no entry is active.
                return all.FirstOrDefault(d => d.Active);
            }
        }

        public static void SetActive(LocalDem active)
        {
            // Each entry becomes active exactly when its Uid equals the given one. Entries sharing
            // a Uid all turn active, and ActiveDem returns the first of them. With null, only
            // entries whose Uid is null stay active. LocalDems must be non-null.
            foreach (var d in LocalDems)
            {
                d.Active = (d.Uid == active?.Uid);
            }
        }

        public static IDemReader CreateDemReader(string filename)
        {
            // The extension is lower-cased, so ".GMG" also matches; any other type returns null,
            // which the routing treats as having no local reader.
            if (Path.GetExtension(filename).ToLower() == ".gmg")
            {
                return new DemGMG(filename);
            }
            return null;
        }

        /// <summary>
        /// Samples a segmentsx by segmentsy grid at cell centres in lat/lon, row by row from the
        /// south edge. For example, West 10, Width 1 and segmentsx 4 give a cell of 0.25 and
        /// longitudes 10.125, 10.375, 10.625 and 10.875. Fractional counts are truncated for the
        /// array size but used unchanged for the cell size. With no reader, the result is all
        /// zeros.
        /// </summary>
        public static float[] CalcElevations(LocationArea tile, double segmentsx , double segmentsy, IDemReader localdem)
        {
            var i = (int)segmentsx;
            var j = (int)segmentsy;

            int all = i * j;
            float[] elevations = new float[all];
            
            if (localdem!=null)
            {
                float[] la = new float[all];
                float[] lo = new float[all];

                var cellsizex = tile.Width / segmentsx;
                var cellsizey = tile.Height / segmentsy;
                double halfy = cellsizey / 2;
                double halfx = cellsizex / 2;

                // Reused as the running index into the flat row-major arrays.
                all = 0;
                for (int y = 0; y < j; y++)
                {
                    var lat = tile.South + y * cellsizey + halfy;
                    for (int x = 0; x < i; x++)
                    {
                        var lon = tile.West + x * cellsizex + halfx;
                        la[all] = (float)lat;
                        lo[all] = (float)lon;
                        // Must be any value other than NO_ELEVATION_VALUE, because DemGMG's batch
                        // GetAlt skips entries already holding that marker.
                        elevations[all] = 0;
                        all++;
                    }
                }
                localdem.GetAlt(la, lo, ref elevations);
            }
            return elevations;
        }
        public static float[] CalcElevationsMercator(LocationArea tile, double segmentsx, double segmentsy, IDemReader localdem)
        {
            var i = (int)segmentsx;
            var j = (int)segmentsy;

            int all = i * j;
            float[] elevations = new float[all];

            // The NW and SE corners are projected, and the grid is then laid out in projected
            // units rather than degrees.
            Mercator.LatLon2XY(tile.North, tile.West, out double north, out double west);
            Mercator.LatLon2XY(tile.South, tile.East, out double south, out double east);

            var marea = new LocationArea(west, north, east, south);

            if (localdem != null)
            {
                float[] la = new float[all];
                float[] lo = new float[all];

                var cellsizex = marea.Width / segmentsx;
                var cellsizey = marea.Height / segmentsy;

                all = 0;
                for (int y = 0; y < j; y++)
                {
                    // Starts at marea.South and subtracts one cell height per row, sampling cell
                    // corners with no half-cell offset, unlike CalcElevations.
                    var ny = marea.South - y * cellsizey;
                    for (int x = 0; x < i; x++)
                    {
                        var nx = marea.West + x * cellsizex;
                        Coordinate coo = Mercator.XY2LatLon(nx, ny);
                        la[all] = (float)coo.Latitude;
                        lo[all] = (float)coo.Longitude;
                        elevations[all] = 0;
                        all++;
                    }
                }
                localdem.GetAlt(la, lo, ref elevations);
            }
            return elevations;
        }

        public static async Task<bool> GetElevations(Segments segments)
        {
            if (ActiveDem == null)
            {
                return await BingElevation.GetElevation(segments);
            }
            // Flattens all segment points and writes the results back through GetPoint(i), so
            // GetList and GetPoint must use the same ordering.
            var coordinates = segments.GetList().Select(p => p.Coordinate).ToArray();
            var result = await GetElevations(coordinates);
            for (int i = 0; i < coordinates.Length; i++)
            {
                segments.GetPoint(i).Alt = coordinates[i].Altitude;
            }
            return result;
        }
        /// <summary>
        /// Returns true even when some points had no data. Those points keep their previous
        /// altitude and set the "NO_ELEVATION_VALUE" marker in _lastError.
        /// </summary>
        public static async Task<bool> GetElevations(Coordinate[] coordinates)
        {
            _lastError = "";
            IDemReader r = ActiveDem?.Reader;
            if (r == null)
            {
                return await BingElevation.GetElevation(coordinates);
            }
            var lat = coordinates.Select(c => (float)c.Latitude).ToArray();
            var lon = coordinates.Select(c => (float)c.Longitude).ToArray();
            // Starts as zeros, so DemGMG's batch lookup fills every entry rather than skipping it.
            float[] alt = new float[lat.Length];
            r.GetAlt(lat, lon, ref alt);
            for (int i = 0; i < coordinates.Length; i++)
            {
                if (alt[i] != r.NO_ELEVATION_VALUE)
                { 
                    coordinates[i].Altitude = alt[i].ToDouble();
                }
                else
                {
                    SetNoElevationError();
                }
            }
            return true;
        }
        public static async Task<bool> GetElevation(Coordinate coordinate)
        {
            return await GetElevations(new Coordinate[] { coordinate });
        }
        public static async Task<bool> GetElevationIfZero(Coordinate coordinate)
        {
            // Looks a value up only when the altitude is exactly 0; otherwise the &&
            // short-circuits and returns false without any lookup.
            return coordinate.Altitude == 0 && await GetElevations(new Coordinate[] { coordinate });
        }
        /// <summary>
        /// Copies the coordinate's altitude to p.Alt whether or not a lookup ran or succeeded, and
        /// returns true for any point mark; marks that are not points return false.
        /// </summary>
        public static async Task<bool> GetElevationIfZero(IMark mark)
        {
            if (mark is IMarkPoint p)
            { 
                Coordinate coo = p.Coordinate;
                await GetElevationIfZero(coo);
                p.Alt = coo.Altitude;
                return true;
            }
            return false;
        }
        public static double GetSingleAlt(double lat, double lon, IDemReader demreader, out bool valid)
        {
            _lastError = "";
            if (demreader != null)
            {
                var alt = demreader.GetAlt(lat, lon);
                if (alt != demreader.NO_ELEVATION_VALUE)
                {
                    valid = true;
                    return alt.ToDouble();
                }
                else
                {
                    SetNoElevationError();
                }
            }
            // No reader, or the reader's no-data marker, gives 0 with valid set to false.
            valid = false;
            return 0f; 
        }
        public static string LastError()
        {
            // Picks the error source by the same test GetElevations uses for routing, then appends
            // the local marker, which is empty after a successful call.
            var h = ActiveDem?.Reader;
            if (h!=null)
            {
                return h.LastError + _lastError;
            }
            return BingElevation.LastError  + _lastError;
        }

        private static void SetNoElevationError()
        {
            _lastError = "NO_ELEVATION_VALUE";
        }


        public static bool IsDem(IMark mark)
        {
            // True only for a MapItem whose Url matches the Dem subtype.
            return mark is MapItem && IsDem(((MapItem)mark).Url);
        }

        public static bool IsDem(string filename)
        {
            return Filetypes.MatchContent(filename, Subtype.Dem);
        }
    }
}
