/*
 * Exposes a GlobalMapperGridOverlay, loaded from a file, as an IDemReader that returns metres at a
 * lat/lon or the NO_ELEVATION_VALUE marker. The constructor opens and loads the grid and reads its
 * info, which supplies the bounding box and grid size. The single and batch GetAlt both serialise
 * overlay access through _altLock with Monitor.TryEnter, so a lookup that cannot get the lock
 * yields the marker, or leaves the batch array untouched. MultiGmgs holds several overlays and
 * sends each query to the last one that covered a point, searching the others when it reports
 * OutOfBounds.
 */
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Geo;
using System;
using System.IO;
using System.Collections.Generic;

namespace LanraVia.Dems.Gmg
{
    public class DemGMG : IDemReader, IDisposable
    {
        GlobalMapperGridOverlay _gmg = null;
        MapsInfo _info;
        string _filename;

        public event EventHandler Disposed;

        /// <summary>
        /// Marker for "no value"; callers compare results against this property rather than a
        /// literal.
        /// </summary>
        public float NO_ELEVATION_VALUE { get; } = -99999.0f;

        public int MinLevel { get; } = 6;
        public int MaxLevel { get; } = 18;

        /// <summary>
        /// Guards every read of _gmg in both GetAlt overloads.
        /// </summary>
        object _altLock = new object();


        public DemGMG(string filename)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    throw new FileNotFoundException(filename);
                }

                // Read-only with FileShare.Read, so other readers can open the same file; the
                // stream is handed to the overlay and not kept here.
                var v = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                _gmg = new GlobalMapperGridOverlay(v);
                if (!_gmg.Load())
                {
                    // Releases the overlay and raises Disposed before the exception leaves the
                    // constructor.
                    Dispose();
                    throw new Exception("Can't load " + filename);
                }
                _filename = filename;
                _info = _gmg.GetInfo();
                Boundingbox = new LocationArea(_info.north, _info.west, _info.south, _info.east);

            }
            catch (Exception e)
            {
                throw;
            }
        }

        void SpeedTest(int count)
        {
            var r = new Random();
            for (int i = 0; i < count; i++)
            {
                var f = r.NextDouble();

                var lat = Boundingbox.South + f * Boundingbox.Height;
                var lon = Boundingbox.West + f * Boundingbox.Width;
                GetAlt(lat, lon);
            }
        }
        void Test(string file)
        { 
            if (file.EndsWith("N60_E000.gmg"))
            {
                GetAlt(40.26644, 0.26727);
                GetAlt(51, 7);
                GetAlt(48, 10);
                GetAlt(46.01, 10.02);
                return;
            }
            if (file.EndsWith("Namibia_DEM90.gmg"))
            {
                GetAlt(-21.125, 14.5);
            }
        }

        /// <summary>
        /// A second call finds _gmg null and only raises Disposed again, with null event args.
        /// </summary>
        public void Dispose()
        {
            _gmg?.Dispose();
            _gmg = null;
            Disposed?.Invoke(this, null);
        }

        public LocationArea Boundingbox { get; set; }

        /// <summary>
        /// Grid size and cell scale come from the info read once in the constructor.
        /// </summary>
        public int Columns => _info.iWidthPixels;

        public int Rows => _info.iHeightPixels;

        public double ColumnWidth => _info.fTmScaleX;

        public double RowHeight => _info.fTmScaleY;

        private float GetAltLatLon(double lat, double lon)
        {
            float elev = 0;
            // After Dispose, _gmg is null, so r is null and the marker is returned; any result
            // other than Ok also gives the marker.
            var r = _gmg?.GetElevationMeter(lat, lon, ref elev);
            if (r == ElevationResult.Ok)
            {
                return elev;
            }
            return NO_ELEVATION_VALUE;
        }
        public float GetAlt(double lat, double lon)
        {
            float aElev;
            // TryEnter without a timeout returns the marker at once when another thread holds the
            // lock, instead of waiting.
            if (System.Threading.Monitor.TryEnter(_altLock))
            {
                try
                {
                    aElev = GetAltLatLon(lat, lon);
                }
                finally
                {
                    System.Threading.Monitor.Exit(_altLock);
                }
            }
            else
            {
                return NO_ELEVATION_VALUE;
            }
            return aElev;
        }

        public void GetAlt(float[] lat, float[] lon, ref float[] alt)
        {
            // Waits up to 500 ms; if the lock isn't obtained, the method returns with alt
            // unchanged. The loop runs over lat.Length, so lon and alt must be at least that long.
            // Entries already holding the marker are skipped, so callers prefill the others, for
            // example with zeros.
            if (System.Threading.Monitor.TryEnter(_altLock, 500))
            {
                try
                {
                    var c = lat.Length;
                    for (int k = 0; k < c; k++)
                    {
                        if (alt[k] != NO_ELEVATION_VALUE)
                        {
                            alt[k] = GetAltLatLon(lat[k], lon[k]);
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(_altLock);
                }
            }
        }



        /// <summary>
        /// Builds a MapItem over the file's bounds with a fixed zoom range of 1 to 19.
        /// </summary>
        public MapItem MapInfo
        {
            get
            {
                var mi = new MapItem()
                {
                    Url = _filename,
                    Name = Path.GetFileNameWithoutExtension(_filename),
                    AreaEast = Boundingbox.East,
                    AreaNorth = Boundingbox.North,
                    AreaSouth = Boundingbox.South,
                    AreaWest = Boundingbox.West,
                    MaxZoomLevel = 19,
                    MinZoomLevel = 1
                };
                if (_gmg.NeedActivation)
                {
                    // For grids that need activation, the module id is chosen by the exact file
                    // name without extension; unlisted names get the string "invalid moduleid for
                    // dem".
                    switch (mi.Name)
                    {
                        case "Deutschland-Dem25-1":
                            mi.SetModuleId("D10011");
                            break;
                        case "Oesterreich-Dem25-1":
                            mi.SetModuleId("D10021");
                            break;
                        case "Frankreich-Dem25-1":
                            mi.SetModuleId("D10031");
                            break;
                        case "Italien-Dem25-1":
                            mi.SetModuleId("D10041");
                            break;
                        case "Spanien-Portugal-Dem25-1":
                            mi.SetModuleId("D10051");
                            break;
                        case "Schweiz-Dem25-1":
                            mi.SetModuleId("D10061");
                            break;
                        case "Alpen-Dem25-1":
                            mi.SetModuleId("D10201");
                            break;
                        default:
                            mi.SetModuleId("invalid moduleid for dem");
                            break;
                    }
                }
                return mi;
            }
        }

        public string LastError { get; private set; }
    }

    public class MultiGmgs : IDisposable
    {
        private List<FileStream> _streams;
        private List<GlobalMapperGridOverlay> _gmgs;
        private GlobalMapperGridOverlay _current;

        /// <summary>
        /// Streams whose overlay fails to Load are left out. At least one must load, or _gmgs[0]
        /// throws.
        /// </summary>
        public MultiGmgs(List<FileStream> streams)
        {
            _streams = streams;

            _gmgs = new List<GlobalMapperGridOverlay>();

            foreach (var o in _streams)
            {
                var h = new GlobalMapperGridOverlay(o);
                if (h.Load())
                {
                    var info = h.GetInfo();
                    _gmgs.Add(h);
                }
            }
            _current = _gmgs[0];
        }


        /// <summary>
        /// Tries the current overlay first, and on OutOfBounds tries the rest in list order. For
        /// example, with overlays A, B and C, current A, and a point only inside C, A and B report
        /// OutOfBounds and C answers. C then becomes current, so nearby follow-up queries hit it
        /// first. Any result other than OutOfBounds, including errors, ends the search. If every
        /// overlay is out of bounds, the result is OutOfBounds and _current is unchanged.
        /// </summary>
        public ElevationResult GetElevationMeter(double lat, double lon, ref float aElev)
        {
            var oke = _current.GetElevationMeter(lat, lon, ref aElev);
            if (oke == ElevationResult.OutOfBounds)
            {
                foreach (var c in _gmgs)
                {
                    if (c != _current)
                    {
                        oke = c.GetElevationMeter(lat, lon, ref aElev);
                        if (oke != ElevationResult.OutOfBounds)
                        {
                            _current = c;
                            return oke;
                        }
                    }
                }
            }
            return oke;
        }

        public void Dispose()
        {
            // Disposes each overlay that loaded.
            foreach (var g in _gmgs)
            {
                g.Dispose();
            }
        }
 
       
    }


}
