/*
 * Ties a map image to geographic coordinates through calibration points that pair lon/lat with
 * pixel positions, plus a calibration mode and projection parameters. Factory methods build common
 * setups, such as a whole-world Mercator map from four corner points. IsCalibrated checks whether
 * the points and parameters are enough for the chosen mode and stores the failure text in
 * ReasonIfCaliNotOk, which ToString relies on. ComputeMapArea turns the points into a map's
 * bounding area, converting through Proj4 when the points are not already lat/lon.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps.Projection;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace LanraVia.Maps.Projection
{
    using LanraVia.Db;
    using LanraVia.Geo;
    using System;
    using System.Collections.Generic;

    public class CalibrationInfo
    {
        /// <summary>
        /// A coordinate pair whose halves may each be missing, and IsOk needs both. InfoPixel
        /// rounds to whole numbers, so X 12.6 with a missing Y gives '13  no y'.
        /// </summary>
        public class Point
        {
            public double? X { get; set; }
            public double? Y { get; set; }
            [XmlIgnore]
            public string InfoPixel => (X.HasValue ? X.Value.ToString("0") : "no x") + "  " + (Y.HasValue ? Y.Value.ToString("0") : "no y");

            public string Info => X.ToString() + " " + Y.ToString();
            public override string ToString() => Info;
            public bool IsOk => X.HasValue && Y.HasValue;
        }

        public class CalibrationPoint
        {
            public CalibrationPoint()
            {
                GeoPoint = new Point();
                MapPoint = new Point();
            }
            /// <summary>
            /// Lat/Lon
            /// </summary>
            public Point GeoPoint { get; set; }
            public Point MapPoint { get; set; }
            public bool IsOk => (GeoPoint?.IsOk ?? false) && (MapPoint?.IsOk ?? false);

            // ==============
            // Create product
            // ==============

            public static CalibrationPoint Create(double lat, double lon, double x, double y)
            {
                // GeoPoint stores X as longitude and Y as latitude, so the lat, lon arguments are
                // placed into Y and X.
                return new CalibrationPoint()
                {
                    GeoPoint = new Point() { X = lon, Y = lat },
                    MapPoint = new Point() { X = x, Y = y }
                };
            }

            public override string ToString()
            {
                return GeoPoint.ToString() + "  " + MapPoint.ToString();
            }

            /// <summary>
            /// Create location waypoint
            /// </summary>
            public Waypoint CreateCalWaypoint(int index)
            {
                // Names are one-based for display while Pos keeps the zero-based index, so index 0
                // yields 'P 1'. The default calibration-point style is applied afterwards.
                var result = new Waypoint
                {
                    Name = "P " + (index + 1).ToString(),
                    Pos = index,
                    Flags = -2130706432
                };
                Db.Style.DefaultStyles.ApplyDefaultStyle(Db.Style.DefaultStyles.StyleTypes.CalpointStyle, result);
                return result;
            }
        }

        string _projParams = "";
        public CalibrationInfo()
        {
            CalibrationPoints = new List<CalibrationPoint>();
        }
        [XmlIgnore]
        public string ReasonIfCaliNotOk { get; private set; }
        public CalMode CalMode { get; set; }
        public string ProjParams
        {
            get
            {
                // The getter rewrites the backing field. A null value, or a GDAL value lacking
                // 'proj=latlon ' (with its trailing space), becomes the lat/lon WGS84 default. A
                // Proj4 value with no 'proj=' at all becomes Mercator WGS84. Null is tested before
                // the mode, so it gets the lat/lon default in every mode.
                if (_projParams == null || (CalMode == CalMode.GDAL) && !_projParams.Contains("proj=latlon "))
                    _projParams = "+proj=latlon +datum=WGS84";
                else if ((CalMode == CalMode.Proj4) && !_projParams.Contains("proj="))
                    _projParams = "+proj=merc +datum=WGS84";
                // The chosen value still passes through Proj4.FixProjParams by reference, so a
                // read may differ from what was set.
                Proj4.FixProjParams(ref _projParams);
                return _projParams;
            }
            set { _projParams = value; }
        }
        public GeoGrid Grid7 { get; set; }
        /// <summary>
        /// Write-only alias that forwards to Datum; CreateMercator's initializer uses it.
        /// </summary>
        public GeoDatum Datum7 { set { Datum = value; } }
        public GeoDatum Datum { get; set; }
        public List<CalibrationPoint> CalibrationPoints { get; set; }
        public List<Point> BoundingPolygon { get; set; }
        public bool CalPointsAreLatLon { get; set; }
        public int Number { get; set; }
        public string Name { get; set; }
        public string Qv7ProjMode { get; set; }
        public bool DontNeedThis { get; set; }
        public bool Useless { get; set; }
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }

        // ==============
        // Create product
        // ==============

        public static List<CalibrationPoint> Create4(LocationArea geoboundingbox, int pixelwidth, int pixelheight)
        {
            // Corners in the order top-left, top-right, bottom-left, bottom-right. Pixel y grows
            // downward, so North pairs with y 0 and South with pixelheight.
            return new List<CalibrationPoint>
            {
                CalibrationPoint.Create(geoboundingbox.North, geoboundingbox.West, 0, 0),
                CalibrationPoint.Create(geoboundingbox.North, geoboundingbox.East, pixelwidth, 0),
                CalibrationPoint.Create(geoboundingbox.South, geoboundingbox.West, 0, pixelheight),
                CalibrationPoint.Create(geoboundingbox.South, geoboundingbox.East, pixelwidth, pixelheight)
            };
        }

        public static CalibrationInfo CreateMercator(int pixelwidth, int pixelheight)
        {
            // Spherical Mercator with radius 6378137 spanning the WebMercator.World box. The four
            // corners are given as lat/lon and marked as needing no further calibration.
            return new CalibrationInfo
            {
                CalMode = Projection.CalMode.Proj4,
                ProjParams = "+proj=merc +a=6378137 +b=6378137",
                Datum7 = GeoDatum.WGS84,
                CalibrationPoints = Create4(WebMercator.World, pixelwidth, pixelheight),
                CalPointsAreLatLon = true,
                DontNeedThis = true
            };
        }

        public static CalibrationInfo CreateDontNeedThis()
        {
            return new CalibrationInfo
            {
                DontNeedThis = true
            };
        }

        public static CalibrationInfo CreateUseless()
        {
            return new CalibrationInfo
            {
                Useless = true
            };
        }

        public bool IsCalibrated
        {
            get
            {
                // Reading this property has a side effect: it clears and then refills
                // ReasonIfCaliNotOk, so that text reflects the latest check.
                ReasonIfCaliNotOk = string.Empty;
                // fast quit
                if (DontNeedThis || Useless) return true;

                string reason = "";

                // if either no cal points are defined, or some of those are not ok
                if (CalibrationPoints?.Count == 0)
                    HelperX.AddToString(ref reason, ", ", "No cal-points defined");
                else if (CalibrationPoints.Any(p => !p.IsOk))
                    HelperX.AddToString(ref reason, ", ", "Some cal-points not ok");

                // Mode rules add to any point problems found above. For example, Proj4 with two
                // valid points and parameters set fails only with 'Need at least 3 cal-points'.
                // Other modes have no count rule.
                if (CalMode == CalMode.GDAL)
                {
                    if (CalibrationPoints?.Count < 4)
                        HelperX.AddToString(ref reason, ", ", "Need at least 4 cal-points");
                }
                else if (CalMode == CalMode.Proj4)
                {
                    if (CalibrationPoints?.Count < 3)
                        HelperX.AddToString(ref reason, ", ", "Need at least 3 cal-points");
                    if (string.IsNullOrEmpty(ProjParams))
                        HelperX.AddToString(ref reason, ", ", "Projection not defined");
                }

                bool itsFine = string.IsNullOrEmpty(reason);
                // While a Qv7 proj-mode is still stored, any failure is replaced by a single
                // request to reimport, and the collected reasons are dropped.
                if (!itsFine && Qv7NeedReimport)
                    reason = $"Qv7 proj-mode '{Qv7ProjMode}' not supported, please reimport calibration";

                ReasonIfCaliNotOk = reason;

                return itsFine;
            }
        }
        /// <summary>
        /// Return true when the Qv7 proj-mode has not yet been translated
        /// </summary>
        public bool Qv7NeedReimport => !string.IsNullOrEmpty(Qv7ProjMode);

        public ProjParams ToProjParams()
        {
            return new ProjParams()
            {
                Info = Name,
                Number = Number,
                Source = ProjParams
            };
        }
        /// <summary>
        /// Counterpart of ToProjParams: Info goes to Name, Number to Number and Source to
        /// ProjParams, but later reads of ProjParams pass through its normalising getter.
        /// </summary>
        public void SetProjParams(ProjParams parameter)
        {
            Name = parameter.Info;
            Number = parameter.Number;
            ProjParams = parameter.Source;
        }
        public void ComputeMapArea(MapItem map)
        {
            // The extremes of the points' geo values give the bounding box. For example, corners
            // at latitudes 40 and 50 give north 50 and south 40.
            double north = CalibrationPoints.Max(c => c.GeoPoint.Y).Value;
            double south = CalibrationPoints.Min(c => c.GeoPoint.Y).Value;
            double east = CalibrationPoints.Max(c => c.GeoPoint.X).Value;
            double west = CalibrationPoints.Min(c => c.GeoPoint.X).Value;
            if (CalPointsAreLatLon)
            {
                map.AreaNorth = north;
                map.AreaSouth = south;
                map.AreaWest = west;
                map.AreaEast = east;
            }
            else
            {
                // For non-lat/lon points, only the top-left (west, north) and bottom-right (east,
                // south) corners are converted back. Their latitudes and longitudes become the
                // map's area.
                Proj4 proj = new Proj4(this);
                Coordinate c1 = proj.XY2LatLon(west, north); //topleft
                Coordinate c2 = proj.XY2LatLon(east, south); //bottomright
                map.AreaNorth = c1.Latitude;
                map.AreaWest = c1.Longitude;
                map.AreaSouth = c2.Latitude;
                map.AreaEast = c2.Longitude;
            }
        }
        public override string ToString()
        {
            // The special flags are reported before any check. After them, an incomplete
            // calibration with a stored Qv7 mode asks for reimport.
            if (DontNeedThis)
                return "Fix";
            if (Useless)
                return "Useless";
            if (!IsCalibrated && Qv7NeedReimport)
                return AppResources.CaliPleaseReimport + ": " + Qv7ProjMode;

            string info = "";
            // Proj4 with a positive Number shows an EPSG code, so Number 25832 with four points
            // reads 'EPSG:25832, 4 pts, Name '. Otherwise the mode and parameter string are shown,
            // prefixed with the incomplete text when IsCalibrated is false.
            if ((CalMode == CalMode.Proj4) && (Number > 0))
                info = $"EPSG:{Number.ToString()}, {CalibrationPoints?.Count} pts, {Name} ";
            else
                info = $"{CalMode}, {CalibrationPoints?.Count} pts, {ProjParams}";

            return IsCalibrated ? info : AppResources.TextIncomplete + " - " + info;
        }
    }
}
