/*
 * Represents an axis-aligned rectangle by its four edge values, in WGS84 degrees by default or in
 * pixels when Unit says so. It can be built from points, boxes or other areas, then grown, snapped
 * to a grid, split into quadrants, and used to test points and areas against it. An empty area
 * starts with North and East at double.MinValue and South and West at double.MaxValue, so the
 * first Join overwrites every edge, and IsValid tells whether that empty state has been left.
 * Quads and RecursiveFindQuad form a quadtree in which each quadrant is one Level deeper than its
 * parent. Join, the Expand methods, Clip and the Center setter change this instance in place,
 * while Union and the quadrant getters build new ones.
 */
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Cyterix;
using LanraVia.Tiles;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Geo
{
    public class LocationArea
    {
        private bool fc = false;
        /// <summary>
        /// Reset by both tile searches and incremented once for each area that RecursiveFindQuad
        /// visits, so after a search it holds the number of areas tested.
        /// </summary>
        private int _count = 0;

        /// <summary>
        /// Reads and writes the edges in the order north, south, west, east. ToArray and the
        /// double[] constructor use north, west, south, east instead. The setter ignores an array
        /// that is null or not exactly four long.
        /// </summary>
        public double[] Values4
        {
            get
            {
                return new double[] { North, South, West, East };
            }
            set
            {
                if (value != null && value.Length == 4)
                {
                    North = value[0];
                    South = value[1];
                    West = value[2];
                    East = value[3];
                }
            }
        }

        public double Factor { get; set; }

        /// <summary>
        /// True unless width or height reaches 100000000. An empty area and Universe both have an
        /// infinite difference between opposite edges, so they count as not defined.
        /// </summary>
        public bool IsDef { get { return !(Width >= 100000000 || Height >= 100000000); } }

        /// <summary>
        /// Only WGS84 areas wider than 359 and taller than 179 qualify, so World does while
        /// MercatorWorld, about 170 high, does not.
        /// </summary>
        public bool IsGlobal { get { return Unit == Units.eUnits.CoordinateWgs84 && Width > 359 && Height > 179; } }
        public string Name { get; set; }
        public bool FullyCovering
        {
            get => fc;
            set
            {
                fc = value;
            }
        }

        /// <summary>
        /// Only looks for the sentinels set by the empty constructor: an area is invalid if any
        /// edge still holds its starting extreme. A hand-set area passes this check even when South
        /// is above North.
        /// </summary>
        public static bool IsValid(LocationArea area) { if (area == null) return false; else return !(area.North == double.MinValue || area.South == double.MaxValue || area.West == double.MaxValue || area.East == double.MinValue); }

        /// <summary>
        /// Compares all four edges exactly; Unit, Level and Name are not compared.
        /// </summary>
        public bool IsSame(LocationArea area) { if (area == null) return false; else return area.North == North && area.South == South && area.West == West && area.East == East; }

        /// <summary>
        /// Finds the tile at parentlevel that contains this area's center by descending from World,
        /// which starts at Level 0, through its quadrants.
        /// </summary>
        public LocationArea GetParentTile(int parentlevel)
        {
            _count = 0;
            LocationArea area = RecursiveFindQuad(LocationArea.World, Center, parentlevel);
            area.Level = parentlevel;

            return area;
        }

        /// <summary>
        /// Same descent as GetParentTile, but it starts from this area at its own Level and looks
        /// for the given point instead of the center.
        /// </summary>
        public LocationArea FindTilePointLevel(Coordinate coo, int needlevel)
        {
            _count = 0;
            LocationArea area = RecursiveFindQuad(this, coo, needlevel);
            area.Level = needlevel;

            return area;
        }

        /// <summary>
        /// Depth-first search. If the point lies inside area, it returns area when the Level
        /// matches, otherwise it tries the four quadrants in Quads order and returns the first hit;
        /// null means the point lies outside area. Because IsPointIn includes edges, a point on a
        /// shared border goes to the first quadrant in the order northwest, southwest, northeast,
        /// southeast.
        /// </summary>
        private LocationArea RecursiveFindQuad(LocationArea area, Coordinate coo, int level)
        {
            _count++;
            if (area.IsPointIn(coo))
            {
                if (area.Level == level)
                    return area;
                else
                    foreach (LocationArea quad in area.Quads)
                    {
                        LocationArea ret = RecursiveFindQuad(quad, coo, level);
                        if (ret != null)
                            return ret;
                    }
            }
            return null;
        }

        /// <summary>
        /// Splits the area into square cells of sizedegree after snapping its edges outward to
        /// multiples of that size; a size of 0 returns the area itself as the only cell. For
        /// example, N 2.3, S 0.5, W 10.2, E 11.7 at size 1 snaps to N 3, S 0, W 10, E 12 and yields
        /// 2 by 3 = 6 cells.
        /// </summary>
        public List<LocationArea> GetTilesAtSize(double sizedegree)
        {
            if (sizedegree == 0)
                return new List<LocationArea> { this };

            // Works on a copy, so this area keeps its original edges.
            LocationArea gridarea = this.Clone();
            gridarea.ExpandTile(sizedegree, sizedegree); // Make grid cells all in same size
            List<LocationArea> ret = new List<LocationArea>();
            // Cells come out column by column from west to east, and within each column from south
            // to north; each cell has the default Unit and Level 0.
            for (double x = gridarea.West; x < gridarea.East; x += sizedegree)
                for (double y = gridarea.South; y < gridarea.North; y += sizedegree)
                {
                    LocationArea cell = new LocationArea(y + sizedegree, x, y, x + sizedegree);
                    ret.Add(cell);
                }

            return ret;
        }

        public LocationArea Clone()
        {
            // Shallow memberwise copy: value fields such as the edges are copied, and members of
            // reference type refer to the same objects in both instances.
            return (LocationArea)MemberwiseClone();
        }
        
        /// <summary>
        /// Each of these static properties builds a fresh instance on every read, so a caller may
        /// change the result without affecting later reads.
        /// </summary>
        public static LocationArea MaxPixel { get { return new LocationArea(int.MaxValue, 0, 0, int.MaxValue) { Name = "MaxPixel", Unit = Units.eUnits.CoordinatePixel }; } }
        /// <summary>
        /// Spans the full double range, so its Width and Height overflow to infinity.
        /// </summary>
        public static LocationArea Universe { get { return new LocationArea(double.MaxValue, double.MinValue, double.MinValue, double.MaxValue) { Name = "Universe" }; } }
        public static LocationArea MercatorWorld { get { return new LocationArea(85.05112878, -180, -85.05112878, 180) { Name = "MercatorWorld" }; } }
        public static LocationArea World { get { return new LocationArea(90, -180, -90, 180) { Name = "World" }; } }
        public static LocationArea Q1 { get { return new LocationArea(90, 0, 0, 90) { Name = "Europe Hemi" }; } }
        public static LocationArea Calibrating { get { return new LocationArea(10, 0, 0, 10) { Name = "Calibrating" }; } }

        public Units.eUnits Unit { get; set; } = Units.eUnits.CoordinateWgs84;

        /// <summary>
        /// Sentinel start values that mark an area as empty. Any Join replaces them, and IsValid
        /// detects when nothing has been joined yet.
        /// </summary>
        public double North = double.MinValue;
        public double South = double.MaxValue;
        public double West = double.MaxValue;
        public double East = double.MinValue;

        public LocationArea() { }

        /// <summary>
        /// The box's Y range becomes south to north and its X range west to east; Unit stays WGS84.
        /// </summary>
        public LocationArea(LanraVia.Cyterix.BoundingBox boundingbox)
        {
            North = boundingbox.Y1;
            South = boundingbox.Y0;
            West = boundingbox.X0;
            East = boundingbox.X1;
        }

        /// <summary>
        /// Builds a zero-size area at the point, so IsSinglePoint is true; Unit is not taken from
        /// the coordinate.
        /// </summary>
        public LocationArea(Coordinate center)
        {
            North = center.Latitude;
            South = center.Latitude;
            West = center.Longitude;
            East = center.Longitude;
        }

        /// <summary>
        /// Radii above 5000000 m, or not positive, give the whole world. Otherwise the northwest
        /// and southeast corners are the points radius_meter away from center on courses -45 and
        /// 135, so the corners, not the edge midpoints, lie at that distance.
        /// </summary>
        public LocationArea(Coordinate center, double radius_meter)
        {
            if (radius_meter > 5000000 || radius_meter <= 0)
            {
                North = 90;
                South = -90;
                West = -180;
                East = 180;
                return;
            }

            Coordinate nw = Calculations.CalcPointDistCourse(center, radius_meter, -45);
            Coordinate se = Calculations.CalcPointDistCourse(center, radius_meter, 135);

            North = nw.Latitude;
            South = se.Latitude;
            West = nw.Longitude;
            East = se.Longitude;
        }

        public int Mx { get; set; }
        public int My { get; set; }

        /// <summary>
        /// Expects the order north, west, south, east, as ToArray writes it; fewer than four
        /// elements throws.
        /// </summary>
        public LocationArea(double[] values) : this(values[0], values[1], values[2], values[3])
        {
        }

        /// <summary>
        /// Arguments run north, west, south, east, which is also the order used by the static areas
        /// above.
        /// </summary>
        public LocationArea(double north, double west, double south, double east)
        {
            North = north;
            South = south;
            West = west;
            East = east;
       }

        /// <summary>
        /// Parses "north;west;south;east" with Units.StringToDouble, the order ToStringNWSE writes.
        /// Any other number of parts leaves the empty sentinel edges.
        /// </summary>
        public LocationArea(string n_w_s_e)
        {
            string[] parts = n_w_s_e.Split(';');
            if (parts.Length == 4)
            {
                North = Units.StringToDouble(parts[0]);
                West = Units.StringToDouble(parts[1]);
                South = Units.StringToDouble(parts[2]);
                East = Units.StringToDouble(parts[3]);
            }
        }

        public double[] ToArray { get { return new double[] { North, West, South, East }; } }


        /// <summary>
        /// Geographic areas print only their size; pixel areas also print their left and top edges,
        /// truncated to integers.
        /// </summary>
        public override string ToString()
        {
            if (Unit != Units.eUnits.CoordinatePixel)
                return "w=" + Width + " h=" + Height;
            return "l=" + (int)West + " t=" + (int)North + ", w=" + (int)Width + " h=" + (int)Height; 
        } 

        public string ToStringNWSE { get { return Units.FormatDouble5US(North) + ";" + Units.FormatDouble5US(West) + ";" + Units.FormatDouble5US(South) + ";" + Units.FormatDouble5US(East); } }
        public string ToStringInfo { get { return string.Format(AppResources.CoordinatesNorth + " {0}, " + AppResources.CoordinatesWest + " {1}, " + AppResources.CoordinatesSouth + " {2}, " + AppResources.CoordinatesEast + " {3}", Units.FormatDouble2US(North), Units.FormatDouble2US(West), Units.FormatDouble2US(South), Units.FormatDouble2US(East)); } }
        /// <summary>
        /// Edges in the order west, south, east, north, separated by commas.
        /// </summary>
        public string ToStringOpenLayersBounds { get { return Units.FormatDouble5US(West) + "," + Units.FormatDouble5US(South) + "," + Units.FormatDouble5US(East) + "," + Units.FormatDouble5US(North); } }
        public string ToStringNWL { get { return Units.FormatDouble5US(North) + "  " + Units.FormatDouble5US(West) + "  " + Level.ToString(); } }
        public string ToStringNWS { get { return Units.FormatDouble1US(North) + "_ " + Units.FormatDouble1US(West) + "_ " + Units.FormatDouble1US(Width); } }
        public string ToStringNWSize
        {
            get
            {
                // Pixel areas show raw edge values and Level; other units show formatted edges,
                // Level and the GL viewport size.
                if (Unit == Units.eUnits.CoordinatePixel)
                    return "top=" + North.ToString() + Environment.NewLine + "left=" + West.ToString() + Environment.NewLine + " lv=" + Level.ToString() + " size=" + Width.ToString("0");
                else
                    return "n=" + Units.FormatDouble5US(North) + "  w=" + Units.FormatDouble5US(West) + "  " + Level.ToString() + "  " + WidthInGlViewport.ToString("0") + "  " + HeightInGlViewport.ToString("0");
            }
        }

        /// <summary>
        /// Takes Unit from the first coordinate, then widens from the sentinels by joining every
        /// coordinate. A null or empty list leaves the area empty.
        /// </summary>
        public LocationArea(CoordinateList coolist)
        {
            if (coolist == null || coolist.Count == 0)
                return;

            Unit = coolist[0].Unit;
            foreach (Coordinate coo in coolist)
                Join(coo);
        }

        /// <summary>
        /// Same as the CoordinateList constructor, but for an argument list of coordinates.
        /// </summary>
        public LocationArea(params Coordinate[] coolist)
        {
            if (coolist == null || coolist.Length == 0)
                return;

            Unit = coolist[0].Unit;
            foreach (Coordinate coo in coolist)
                Join(coo);
        }
        /// <summary>
        /// Sets the edges from the minimum and maximum Lat and Lon over all points. If evaluating
        /// them throws, edges assigned before the failure stay and the rest keep their sentinels;
        /// Unit stays WGS84.
        /// </summary>
        public LocationArea(List<IMarkPoint> pointlist)
        {
            if (pointlist == null || pointlist.Count == 0)
                return;

            try
            {
                South = pointlist.Min(p => p.Lat);
                North = pointlist.Max(p => p.Lat);
                West = pointlist.Min(p => p.Lon);
                East = pointlist.Max(p => p.Lon);
            }
            catch (Exception) { return; }
        }

        /// <summary>
        /// Takes Unit and Level from the first area, then joins every area; Join skips any area
        /// that still holds sentinels.
        /// </summary>
        public LocationArea(List<LocationArea> locationarealist)
        {
            if (locationarealist == null || locationarealist.Count == 0)
                return;
            Unit = locationarealist[0].Unit;
            Level = locationarealist[0].Level;
            foreach (LocationArea area in locationarealist)
                Join(area);
        }

        /// <summary>
        /// Joins each point through Join(lat, lon); Unit stays at its default.
        /// </summary>
        public LocationArea(ListLatLon pointlist)
        {
            if (pointlist == null || pointlist.Count == 0)
                return;

            foreach (LatLon p in pointlist)
                Join(p.Lat, p.Lon);
        }


        /// <summary>
        /// Returns the overlap of the two areas: the lower North and East and the higher South and
        /// West. For example, N 10 S 0 W 0 E 10 with N 5 S -5 W 5 E 15 gives N 5 S 0 W 5 E 10.
        /// Differing units, or an other area that is still empty, give an empty area.
        /// </summary>
        public LocationArea Union(LocationArea otherloactionarea)
        {
            if (Unit != otherloactionarea.Unit || !IsValid(otherloactionarea))
                return new LocationArea();

            double nor = Math.Min(North, otherloactionarea.North);
            double eas = Math.Min(East, otherloactionarea.East);
            double sou = Math.Max(South, otherloactionarea.South);
            double wes = Math.Max(West, otherloactionarea.West);
            return new LocationArea(nor, wes, sou, eas) { Unit = Unit };
        }

        public void Join(double lat, double lon)
        {
            if (lat == 0 || lon == 0)
                return;

            // Each edge moves only as far as needed to include the point; on an empty area the
            // first point sets all four edges, because every comparison beats the sentinels.
            if (lat > North)
                North = lat;
            if (lat < South)
                South = lat;
            if (lon > East)
                East = lon;
            if (lon < West)
                West = lon;
        }

        public void Join(Coordinate coo)
        {
            Join(coo.Latitude, coo.Longitude);
        }

        /// <summary>
        /// Widens this area to cover another one; empty areas are ignored, and Unit is not
        /// compared.
        /// </summary>
        public void Join(LocationArea area)
        {
            if (IsValid(area))
            {
                if (area.North > North)
                    North = area.North;
                if (area.South < South)
                    South = area.South;
                if (area.East > East)
                    East = area.East;
                if (area.West < West)
                    West = area.West;
            }
        }

        /// <summary>
        /// Moves each side out by degree, so width and height each grow by twice that amount;
        /// negative values shrink the area, and no clipping is done.
        /// </summary>
        public void ExpandDegree(double degree)
        {
            North += degree;
            South -= degree;
            West -= degree;
            East += degree;
        }
        public void ExpandDegree(double horizontal, double vertical)
        {
            North += vertical;
            South -= vertical;
            West -= horizontal;
            East += horizontal;
        }
        /// <summary>
        /// Snaps edges outward to the next multiple of the tile sizes, North and East upward and
        /// South and West downward; edges already on a multiple stay. At size 1, 5.5 gives North 6
        /// and South 5, and -5.5 gives North -5 and South -6. Only latitude is then clamped to ±90.
        /// </summary>
        public void ExpandTile(double tilesize_ns, double tilesize_ew)
        {
            if (North % tilesize_ns != 0)
            {
                double val = ((int)(North / tilesize_ns) + 1) * tilesize_ns;
                North = North < 0 ? val - tilesize_ns : val;
            }
            if (South % tilesize_ns != 0)
            {
                double val = (int)(South / tilesize_ns) * tilesize_ns;
                South = South < 0 ? val - tilesize_ns : val;
            }
            if (East % tilesize_ew != 0)
            {
                double val = ((int)(East / tilesize_ew) + 1) * tilesize_ew;
                East = East < 0 ? val - tilesize_ew : val;
            }
            if (West % tilesize_ew != 0)
            {
                double val = (int)(West / tilesize_ew) * tilesize_ew;
                West = West < 0 ? val - tilesize_ew : val;
            }
            if (North > 90)
                North = 90;
            if (South < -90)
                South = -90;
        }

        /// <summary>
        /// Clamps the edges to ±90 latitude and ±180 longitude without checking Unit.
        /// </summary>
        public void Clip()
        {
            if (North > 90)
                North = 90;
            if (South < -90)
                South = -90;
            if (East > 180)
                East = 180;
            if (West < -180)
                West = -180;
        }

        /// <summary>
        /// Grows or shrinks the area about its center by factor and returns a new area, leaving
        /// this one unchanged; an empty area returns itself. With width 10, height 4 and factor 2,
        /// dw is 5 and dh is 2, so the sides move out by those amounts; with equalmax all four move
        /// by 5.
        /// </summary>
        public LocationArea Scale(double factor, bool equalmax = false)
        {
            if (!IsValid(this)) return this;

            double dw = (Width * factor - Width) / 2.0;
            double dh = (Height * factor - Height) / 2.0;
            if (equalmax)
            {
                double d = Math.Max(dw, dh);
                return new LocationArea(North + d, West - d, South - d, East + d) { Unit = this.Unit };
            }
            else
                return new LocationArea(North + dh, West - dw, South - dh, East + dw) { Unit = this.Unit };
        }

        /// <summary>
        /// The corner and edge-midpoint getters pass this area's Unit to each new coordinate.
        /// </summary>
        public Coordinate Northeast
        {
            get
            {
                return new Coordinate(this.North, this.East, Unit);
            }
        }

        public Coordinate Northwest
        {
            get
            {
                return new Coordinate(this.North, this.West, Unit);
            }
        }

        public Coordinate NortCenter
        {
            get
            {
                return new Coordinate(this.North, (this.East + this.West) / 2.0, Unit);
            }
        }
        
        public Coordinate Southeast
        {
            get
            {
                return new Coordinate(this.South, this.East, Unit);
            }
        }

        public Coordinate Southwest
        {
            get
            {
                return new Coordinate(this.South, this.West, Unit);
            }
        }
        public Coordinate SouthCenter
        {
            get
            {
                return new Coordinate(this.South, (this.East + this.West) / 2.0, Unit);
            }
        }
        public Coordinate WestCenter
        {
            get
            {
                return new Coordinate((this.North + this.South) / 2.0, this.West, Unit);
            }
        }

        public Coordinate EastCenter
        {
            get
            {
                return new Coordinate((this.North + this.South) / 2.0, this.East, Unit);
            }
        }

        public Coordinate Center
        {
            get
            {
                return new Coordinate((North + South) / 2.0, (East + West) / 2.0, Unit);
            }
            // Moves the area so its center lands on value while width and height stay the same.
            // For example, moving center 5,5 to 10,7 shifts North and South by 5 and West and East
            // by 2.
            set
            {
                Coordinate prev = Center;
                double dLat = value.Latitude - prev.Latitude;
                double dLon = value.Longitude - prev.Longitude;
                North += dLat;
                South += dLat;
                West += dLon;
                East += dLon;
            }
        }

        [Obsolete("use Width instead")]
        public double WidthInDegree { get { return Math.Abs(East - West); } }

        [Obsolete("use Width instead")]
        public double HeightInDegree { get { return Math.Abs(North - South); } }

        /// <summary>
        /// Absolute differences, so sizes stay positive even if edges are swapped; on an empty area
        /// both are infinite.
        /// </summary>
        public double Width { get { return Math.Abs(East - West); } }
        public double Height { get { return Math.Abs(North - South); } }

        private double SignedWidth { get { return East - West; } }
        private double SignedHeight { get { return North - South; } }
 
        /// <summary>
        /// Each quadrant is half as wide and half as high as this area, one Level deeper and in the
        /// same Unit; together the four tile it exactly.
        /// </summary>
        public LocationArea QuadNorthWest
        {
            get
            {
                return new LocationArea(North, West, South + Height / 2, West + Width / 2) { Level = Level + 1, Unit = this.Unit };
            }
        }
        public LocationArea QuadSouthWest
        {
            get
            {
                return new LocationArea(South + Height / 2, West, South, West + Width / 2) { Level = Level + 1, Unit = this.Unit };
            }
        }
        public LocationArea QuadNorthEast
        {
            get
            {
                return new LocationArea(North, West + Width / 2, South + Height / 2, East) { Level = Level + 1, Unit = this.Unit };
            }
        }
        public LocationArea QuadSouthEast
        {
            get
            {
                return new LocationArea(South + Height / 2, West + Width / 2, South, East) { Level = Level + 1, Unit = this.Unit };
            }
        }
        /// <summary>
        /// The fixed order northwest, southwest, northeast, southeast decides which quadrant
        /// RecursiveFindQuad checks first.
        /// </summary>
        public List<LocationArea> Quads { get { return new List<LocationArea>() { QuadNorthWest, QuadSouthWest, QuadNorthEast, QuadSouthEast }; } }

        /// <summary>
        /// Two-digit Level plus North and West scaled by 10000000 and rounded; for example, Level
        /// 3, North 47.5, West 8.25 gives 03_475000000_82500000.
        /// </summary>
        public string LevelKey
        {
            get
            {
                return this.Level.ToString("00") + "_" + (North * 10000000).ToString("0") + "_" + (West * 10000000).ToString("0");
            }
        }

        public int Level { get; set; }

        public WebTile WebTile { get; set; }

        public int WidthInGlViewport { get; set; }
        public int HeightInGlViewport { get; set; }
        public string ToStringGlSize { get { return WidthInGlViewport.ToString() + "x" + HeightInGlViewport.ToString(); } }


        /// <summary>
        /// Half the diagonal, found by Pythagoras from the metric width and height.
        /// </summary>
        public double RadiusInMeter { get { return Math.Sqrt(Math.Pow(WidthInMeter / 2, 2) + Math.Pow(HeightInMeter / 2, 2)); } }

        /// <summary>
        /// Metric sizes are only computed for WGS84; other units give -1.
        /// </summary>
        public double DiagonalInMeter { get { if (Unit != Units.eUnits.CoordinateWgs84 ) return -1; else return Calculations.CalcDistanceMeter(this.Northwest, this.Southeast); } }

        /// <summary>
        /// Measured along the center latitude, between the west and east edges.
        /// </summary>
        public double WidthInMeter { get { if (Unit != Units.eUnits.CoordinateWgs84 ) return -1; else return Calculations.CalcDistanceMeter(new Coordinate(Center.Latitude, this.West), new Coordinate(Center.Latitude, this.East)); } }

        /// <summary>
        /// Measured along the center longitude, between the north and south edges.
        /// </summary>
        public double HeightInMeter { get { if (Unit != Units.eUnits.CoordinateWgs84 ) return -1; else return Calculations.CalcDistanceMeter(new Coordinate(North, Center.Longitude), new Coordinate(South, Center.Longitude)); } }

        public bool IsSinglePoint { get { return Width == 0 && Height == 0; } }

        /// <summary>
        /// A null coordinate, or one whose IsOk is false, is never inside.
        /// </summary>
        public bool IsPointIn(Coordinate coo, double delta = 0)
        {
            if (coo == null)
                return false;

            if (!coo.IsOk)
                return false;

            return IsPointIn(coo.Latitude, coo.Longitude, delta);
        }
        /// <summary>
        /// Points on an edge count as inside, and delta widens every side by the same amount before
        /// the test.
        /// </summary>
        public bool IsPointIn(double Latitude, double Longitude, double delta = 0)
        {
            return Longitude >= West - delta && Longitude <= East + delta && Latitude >= South - delta && Latitude <= North + delta;
        }

        /// <summary>
        /// Areas that only touch along an edge count as intersecting, and swapping the two areas
        /// gives the same result.
        /// </summary>
        public bool IsIntersecting(LocationArea otherarea)
        {
            if (otherarea == null)
                return false;

            if (otherarea.South > this.North) return false;
            if (otherarea.North < this.South) return false;
            if (otherarea.West > this.East) return false;
            if (otherarea.East < this.West) return false;

            return true;
        }

        /// <summary>
        /// True when both sizes differ by less than 1 unit from the given width and height.
        /// </summary>
        public bool IsSameSize(int widht, int height)
        {
            double dw = Math.Abs(widht - Width);
            double dh = Math.Abs(height - Height);
            return dw < 1 && dh < 1;
        }

        /// <summary>
        /// True when this area lies inside otherarea with edges included, so an area equal to
        /// otherarea counts as fully in it.
        /// </summary>
        public bool IsFullyIn(LocationArea otherarea)
        {
            if (otherarea == null)
                return false;

            if (this.South < otherarea.South) return false;
            if (this.North > otherarea.North) return false;
            if (this.West < otherarea.West) return false;
            if (this.East > otherarea.East) return false;

            return true;
        } 
    }
}
