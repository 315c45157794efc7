using System;
using System.Text;
using Zennetia.SyraLor.Geometry;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor
{
    #region Line Representation
    /// <summary>
    /// Represents a polyline feature. Features may consist of one or more tracks joined together.
    /// </summary>
    [JSONSerializable]
    public class Line : GISObject, IMapFeature
    {
        /// <summary>
        /// Cached Name. May not be accurate.
        /// </summary>
        [Serialize]
        internal string m_name;

        /// <summary>
        /// The flags of this line.
        /// </summary>
        [Serialize]
        public int Flags;

        /// <summary>
        /// Creates a new empty line.
        /// </summary>
        public Line()
            : this(new LineString[0])
        {
        }

        /// <summary>
        /// Creates a polyline from a bunch of linestrings.
        /// </summary>
        /// <param name="lines">The linestrings.</param>
        public Line(params LineString[] lines)
        {
            this.Geometries = lines;
        }

        /// <summary>
        /// Gets the feature type.
        /// </summary>
        public override FeatureType FeatureType { get { return FeatureType.Line; } }

        /// <summary>
        /// Gets the name of the feature.
        /// </summary>
        public string Name { get { return m_name ?? (string)this["name"]; } }

        [Serialize(StartAtVersion="3.7.0.0")]
        public LineString[] Geometries { get; set; }

        /// <summary>
        /// Gets the points within the polyline.
        /// </summary>
        [Obsolete("Use Geometries")]
        [Serialize(StopAtVersion="3.7.0.0")]
        public LatLon[] Points
        {
            // Only the first track is exposed. This throws when Geometries is empty, which is the
            // state the parameterless constructor leaves.
            get { return Geometries[0].Points; }
            // Setting this replaces every track with a single linestring.
            set {this.Geometries = new[] { new LineString(value) }; }
        }
        [Obsolete("Use Geometries")]
        public LineString Geometry
        {
            // Null-safe only for a null array. An empty array still throws on index 0.
            get { return Geometries == null ? null : Geometries[0]; }
            set {this.Geometries = new[] { value }; }
        }

        /// <summary>
        /// Determins distance to a line
        /// </summary>
        /// <param name="location">Location to determin distance to.</param>
        /// <param name="units">Units to return in.</param>
        /// <returns>The distance.</returns>
        public override double DistanceTo(LatLon location, DistanceUnit units)
        {
            // A null geometry list means "infinitely far", so callers that keep the nearest
            // feature will skip this line.
            if (Geometries == null) return double.PositiveInfinity;

            // Starting at MaxValue lets the first track always win the Min. An empty Geometries
            // array returns MaxValue converted to the requested units, not infinity.
            double dist = double.MaxValue;

            foreach (var line in Geometries)
            {
                dist = Math.Min(dist, line.DistanceTo(location));
            }

            // Each linestring reports its distance in degrees. The minimum is converted once at
            // the end, so every track is compared in the same unit.
            return MathUtil.ConvertUnits(dist, DistanceUnit.DEGREES, units);
        }

        /// <summary>
        /// Generates the WKT for the feature.
        /// </summary>
        public override string WKT
        {
            get
            {
                if (Geometries == null) return string.Empty;
                // A single track is written as its own WKT rather than a one-member
                // MULTILINESTRING. An empty array falls through and gives "MULTILINESTRING()".
                if (Geometries.Length == 1) return Geometries[0].WKT;

                StringBuilder sb = new StringBuilder();

                sb.Append("MULTILINESTRING(");
                // The separator starts empty and becomes a comma after the first member. For three
                // tracks this gives a,b,c with no leading or trailing comma.
                string comma = "";

                foreach (var line in this.Geometries)
                {
                    sb.Append(comma);
                    // The bare form omits the type keyword, so each member can be placed inside
                    // the surrounding MULTILINESTRING( ... ).
                    line.GetBareWKT(sb);
                    comma = ",";
                }

                sb.Append(")");

                return sb.ToString();
            }
        }

        #region Native code
        private static unsafe LineString MarshalLine(IntPtr linePtr)
        {
            return GBMarshalHelper.MarshalLineString((GBMarshalHelper.NativeLineString*)linePtr.ToPointer());
        }

        /// <summary>
        /// Marshals this object to a native structure.
        /// </summary>
        /// <param name="alloc">The allocator.</param>
        /// <returns>The native data.</returns>
        internal override unsafe GBMarshalHelper.NativeFeature* ToNative(IntPtr alloc)
        {
            // Each linestring is converted into memory obtained through the same allocator, so the
            // returned pointers live as long as that allocator does. An empty Geometries array
            // gives a count of zero.
            IntPtr[] nativeLines = ArrayUtils.ConvertAllToNative(Geometries, l => new IntPtr(l.ToNative(alloc)));

            fixed (IntPtr* nativeLinesPtr = nativeLines)
            {
                var native = new GBMarshalHelper.NativeLine();

                // This pointer is valid only while the fixed block keeps the managed array pinned.
                native.polylines = nativeLinesPtr;
                // LongLength is used so that the count matches the native field's width without a
                // narrowing cast.
                native.count = nativeLines.LongLength;

                // The returned pointer comes from ObjectMallocNative given the address of the
                // stack-local native header. The polylines pointer stored in it is pinned only
                // inside this fixed block, so the native side must not keep it after the call
                // returns.
                return (GBMarshalHelper.NativeFeature*)GBMarshalHelper.marshalHelpers[FeatureType].ObjectMallocNative(new IntPtr(&native)).ToPointer ();
            }
        }
        #endregion
    }
    #endregion

    #region Point Representation
    /// <summary>
    /// Represents a point in space. Holds a location and a bunch of metadata.
    /// Returned by queries.
    /// </summary>
    [JSONSerializable]
    public class PointAddress : GISObject, IMapFeature
    {
        /// <summary>
        /// The address of the point, as a string.
        /// </summary>
        string address;

        /// <summary>
        /// The link id of the point.
        /// </summary>
        ulong linkId;

        /// <summary>
        /// The feature type for a point.
        /// </summary>
        public override FeatureType FeatureType { get { return FeatureType.Point; } }

        /// <summary>
        /// Gets the address number for the point.
        /// </summary>
        public string AddressNumber { get { return address; } }

        /// <summary>
        /// Gets the actual nearest street location for the address.
        /// </summary>
        public LatLon StreetLocation { get { return geometries[0]; } }

        /// <summary>
        /// Gets where the icon should be shown.
        /// </summary>
        public LatLon DisplayLocation { get { return geometries[1]; } }
        /// <summary>
        /// Gets the unique identifier for the data this address was found in.
        /// </summary>
        public ulong LinkId { get { return linkId; } }

        /// <summary>
        /// The street location followed by the display location.
        /// </summary>
        [OptionalMember, Serialize]
        private LatLon[] geometries;

        /// <summary>
        /// Gets the minimum distance to a point from a given coordinate in the given units.
        /// </summary>
        /// <param name="location">The location to determine the distance to.</param>
        /// <param name="units">The units for the result.</param>
        /// <returns>The distance.</returns>
        public override double DistanceTo(LatLon location, DistanceUnit units)
        {
            // Distance is measured from the display location, while WKT uses the street location.
            // The two can therefore describe different points.
            return DisplayLocation.DistanceTo(location, units);
        }

        /// <summary>
        /// Generates the WKT for the point.
        /// </summary>
        public override string WKT { get { return "POINT(" + StreetLocation.WKT + ")"; } }
    }

    /// <summary>
    /// Represents a point of interest or some other point based feature.
    /// </summary>
    [JSONSerializable]
    public class PointFeature : GISObject, IMapFeature
    {
        /// <summary>
        /// Name of the feature.
        /// </summary>
        [Unobfuscated]
        [Serialize]
        internal string m_name;

        /// <summary>
        /// The flags of this point.
        /// </summary>
        [Serialize]
        public int Flags;

        ///<summary>
        ///The point locations.
        ///</summary>
        [OptionalMember]
        [Serialize]
        public LatLon[] Geometries;

        /// <summary>
        /// Creates a new empty point.
        /// </summary>
        public PointFeature()
            : this(new LatLon[0])
        {
        }

        /// <summary>
        /// Creates a point from a number of points.
        /// </summary>
        /// <param name="points">Points</param>
        public PointFeature(params LatLon[] points)
        {
            this.Geometries = points;
        }

        /// <summary>
        /// Gets the feature type.
        /// </summary>
        public override FeatureType FeatureType { get { return FeatureType.Point; } }

        /// <summary>
        /// Gets the name of the feature.
        /// </summary>
        public string Name {
            // A cached name wins over the "name" column. The setter keeps both in step.
            get { return m_name ?? (string)this["name"]; }
            set { this["name"] = value; m_name = value; }
        }

        /// <summary>
        /// Gets the point location.
        /// </summary>
        [Serialize(StopAtVersion="3.7.0")]
        public LatLon Point { get { return Geometries[0]; } }

        /// <summary>
        /// Gets the minimum distance to a point from a given coordinate in the given units.
        /// </summary>
        /// <param name="location">The location to determine the distance to.</param>
        /// <param name="units">The units for the result.</param>
        /// <returns>The distance.</returns>
        public override double DistanceTo(LatLon location, DistanceUnit units)
        {
            // Only the first location counts. An empty point throws here.
            return Point.DistanceTo(location, units);
        }
        
        /// <summary>
        /// Generates the WKT for the point.
        /// </summary>
        public override string WKT { get { return "POINT(" + Point.WKT + ")"; } }
    }
    #endregion

    #region Polygon Representation
    /// <summary>
    /// Represents a multipolygon. This will have at least one polygon ring,
    /// and possibly more rings to cut out interior acreage.
    /// </summary>
    [JSONSerializable]
    public class Polygon : GISObject
    {

        /// <summary>
        /// Cached name of the polygon.
        /// </summary>
        [Serialize]
        internal string m_name;

        /// <summary>
        /// Cached abbrviation of the polygons name.
        /// </summary>
        [Serialize, OptionalMember]
        internal string m_abbrev;

        /// <summary>
        /// The flags of this polygon.
        /// </summary>
        [Serialize]
        public int Flags;

        #region Flags
        /// <summary>
        /// Represents the possible flags relating to a polygon.
        /// </summary>
        public enum Flag
        {
            /// <summary>
            /// Just ocean or significant body of water
            /// </summary>
            Oceans = 0,
            /// <summary>
            /// United states and canada outlines
            /// </summary>
            States,
            /// <summary>
            /// All cities
            /// </summary>
            Cities,
            /// <summary>
            /// Any body of water
            /// </summary>
            Bays,
            /// <summary>
            /// The name of the polygon is the name of the water.
            /// </summary>
            Water,
            /// <summary>
            /// Buildings.
            /// </summary>
            Buildings,
            // 6 and 7 are not used.
            /// <summary>
            /// In North America also know as 'polygon_point'. The NAME or NAME_ENG should provide the POI identifier but there can also exist several other fields similar to those found in the polygon_line file to provide additional infomation.
            /// </summary>
            Airports = 8,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            Cemeteries,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            Hospitals,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            IndustrialComplexes,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            MilitaryBases,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            NationalParks,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            StateParks,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            CountyParks,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            ShoppingCenters,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            SportsComplexes,
            /// <summary>
            /// Same formatting as polygon_line. 
            /// </summary>
            Colleges,
            /// <summary>
            /// Same formatting as polygon_line.
            /// </summary>
            AircraftRoads,
            /// <summary>
            /// Same formatting as polygon_line.
            /// </summary>
            GolfCourses,
            /// <summary>
            /// Native American reservations.
            /// </summary>
            NativeAmericanReservations,
            /// <summary>
            /// The name of the polygon is the country name.
            /// </summary>
            Countries,
            /// <summary>
            /// The name of the polygon is the county name.
            /// </summary>
            Counties,
            /// <summary>
            /// The name of the polygon is the island / island group name.
            /// </summary>
            Islands,
            /// <summary>
            /// Merged land polygons.
            /// </summary>
            MergedLandPolygons,

        }
        #endregion

        /// <summary>
        /// Creates a new empty polygon.
        /// </summary>
        public Polygon() : this(new Geometry.Polygon[0])
        {
        }

        /// <summary>
        /// Creates a polygon from a collection of polygons.
        /// </summary>
        /// <param name="polygons">The list of polygons.</param>
        public Polygon(params Geometry.Polygon[] polygons)
        {
            this.Geometries = polygons;
        }

        /// <summary>
        /// Represents a feature type.
        /// </summary>
        public override FeatureType FeatureType { get { return FeatureType.Polygon; } }

        /// <summary>
        /// Returns the name of this feature.
        /// </summary>
        public String Name { get { return m_name; } }

        /// <summary>
        /// returns the abbreviation of this feature.
        /// </summary>
        public String Abbreviation { get { return m_abbrev; } }

        /// <summary>
        /// Gets the polygon type.
        /// </summary>
        public Flag Type { get { return (Flag)Flags; } }

        [Serialize(StartAtVersion="3.8.0.0")]
        public Geometry.Polygon[] Geometries { get; set; }

        /// <summary>
        /// Gets the geometry of this polygon.
        /// </summary>
        [Obsolete("Use Geometries")]
        public Geometry.Polygon Geometry
        {
            get { return Geometries == null ? null : Geometries[0]; }
            set { Geometries = new Geometry.Polygon[] { value }; }
        }

        #region Ring
        [Obsolete]
        [JSONSerializable]
        public class Ring
        {
            Geometry.Polygon.Ring ring;

            internal Ring()
            {
                ring = new Geometry.Polygon.Ring();
                ring.Points = new Geometry.LineString();
            }

            internal Ring(Geometry.Polygon.Ring ring)
            {
                this.ring = ring;
            }

            [Serialize(StopAtVersion="3.8.0.0")]
            public LatLon[] Points
            {
                // Reads and writes go straight to the wrapped geometry ring, so changes show up in
                // the owning polygon.
                get { return ring.Points.Points; }
                set { ring.Points.Points = value; }
            }

            /// <summary>
            /// Returns if the Ring contains the given point.
            /// </summary>
            /// <param name="point"> The point to check. </param>
            /// <returns> True if the ring contains the point. </returns>
            [Obsolete]
            public bool Contains(LatLon point)
            {
                // Builds a throwaway polygon from just this ring, so inner rings of the owner are
                // not taken into account.
                return new Geometry.Polygon(new Geometry.LineString[] { new Geometry.LineString(Points) }).Contains(point);
            }
        }

        [Serialize(StartAtVersion="3.6.0.5", StopAtVersion="3.8.0.0")]
        [Obsolete("Use Polygon.Geometries")]
        public Ring[] Rings
        {
            get {
                // Slot 0 holds the outer ring and the inner rings follow in order. A polygon with
                // 2 holes gives 3 rings.
                Ring[] ret = new Ring[Geometries[0].InnerRings.Length + 1];
                ret[0] = new Ring(Geometries[0].OuterRing);
                for (int i = 0; i < Geometries[0].InnerRings.Length; ++i)
                {
                    ret[i + 1] = new Ring(Geometries[0].InnerRings[i]);
                }
                return ret;
            }
            set {
                // Each ring becomes one linestring, and the first is passed first, so it is taken
                // as the outer ring. The whole array becomes a single polygon.
                var lines = ArrayUtils.ConvertAll(value, ring => new LineString(ring.Points));
                Geometries = new Geometry.Polygon[] { new Geometry.Polygon(lines) };
            }
        }
        #endregion

        /// <summary>
        /// Tests whether the given point is inside this Polygon or not.
        /// </summary>
        /// <param name="point">The point to check.</param>
        /// <returns>True if the point is inside, false otherwise.</returns>
        public bool Contains(LatLon point)
        {
            if (Geometries == null) return false;
 
            foreach (var polygon in Geometries)
            {
                // A point inside any member polygon counts as contained. Holes are handled by each
                // member polygon.
                if (polygon.Contains(point)) return true;
            }

            return false;
        }

        /// <summary>
        /// Called from native code.
        /// </summary>
        /// <param name="polyPtr">The native polygon.</param>
        /// <returns>The managed polygon.</returns>
        private static unsafe Geometry.Polygon MarshalPolygon(IntPtr polyPtr)
        {
            GBMarshalHelper.NativePolygon* nativePoly = (GBMarshalHelper.NativePolygon*)(polyPtr.ToPointer());
            // Every native ring becomes one linestring, and the order from native code is kept.
            LineString[] rings = GBMarshalHelper.MarshalList(nativePoly->rings,
                ringPtr => GBMarshalHelper.MarshalLineString((GBMarshalHelper.NativeLineString*)ringPtr.ToPointer()));

            return new Geometry.Polygon(rings);
        }

        /// <summary>
        /// Generates the WKT for this Polygon.
        /// </summary>
        public override string WKT
        {
            get
            {
                if (Geometries == null) return string.Empty;
                // With one polygon, its own WKT is returned. With none, the output is
                // "MULTIPOLYGON()".
                if (Geometries.Length == 1) return Geometries[0].WKT;

                var sb = new System.Text.StringBuilder("MULTIPOLYGON(");
                var comma = "";

                foreach (var line in this.Geometries)
                {
                    sb.Append(comma);
                    line.GetBareWKT(sb);
                    comma = ",";
                }

                sb.Append(")");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Calculates the distance to the feature.
        /// </summary>
        /// <param name="location">The point to determin the distance to.</param>
        /// <param name="units">The units to return in.</param>
        /// <returns>The distance.</returns>
        public override double DistanceTo(LatLon location, DistanceUnit units)
        {
            // A null geometry list means "infinitely far", the same as Line.DistanceTo.
            if (Geometries == null) return double.PositiveInfinity;

            double dist = double.MaxValue;

            foreach (var polygon in Geometries)
            {
                // Unlike Line, each polygon is asked for the distance already in the requested
                // units, so no conversion follows. An empty array returns double.MaxValue.
                dist = Math.Min(dist, polygon.DistanceTo(location, units));
            }
            return dist;
        }
    }
    #endregion

    #region Multi Representation
    /// <summary>
    /// The following are deprecated classes. This class is now obselete
    /// and will be removed soon.
    /// </summary>
    [Obsolete("Use Line")]
    [JSONSerializable]
    public class MultiLine : GISObject, IMapFeature
    {
        /// <summary>
        /// The underlying Lines
        /// </summary>
        [Serialize]
        public Line[] Lines;

        /// <summary>
        /// Creates a MultiLine holding one Line per geometry of the given line.
        /// </summary>
        /// <param name="line">The line to split.</param>
        internal MultiLine(Line line)
        {
            m_columns = line.m_columns;
            m_values = line.m_values;
            var geometries = line.Geometries;
            // Each split Line shares the column and value arrays of the source rather than copying
            // them. Editing metadata on one therefore affects all of them.
            Lines = ArrayUtils.ConvertAll(geometries, geometry => { return new Line() { Flags = line.Flags, m_columns = line.m_columns, m_name = line.m_name, m_values = line.m_values, Geometries = new LineString[] { geometry } }; });
        }

        /// <note> This is a hacky fix to make the deprecated classes work properly.</note>
        public override FeatureType FeatureType
        {
            // FeatureType.None keeps these wrappers apart from the real Line and Polygon types
            // wherever the feature type is used as a key.
            get { return FeatureType.None; }
        }

        /// <summary>
        /// Gets the WKT of a line.
        /// </summary>
        public override string WKT
        {
            get
            {
                if (Lines.Length == 0) return string.Empty;

                var sb = new System.Text.StringBuilder();

                sb.Append("MULTILINESTRING(");
                var comma = "";

                foreach (var line in this.Lines)
                {
                    sb.Append(comma);
                    // Only the first geometry of each Line is written, which matches the
                    // constructor giving each Line exactly one geometry.
                    line.Geometries[0].GetBareWKT(sb);
                    comma = ",";
                }

                sb.Append(")");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the distance to this line from a specified point.
        /// </summary>
        /// <param name="location">The location to determine distance to.</param>
        /// <param name="units">The units to get.</param>
        /// <returns>The distance from the location to the line.</returns>
        public override double DistanceTo(LatLon location, DistanceUnit units)
        {
            double dist = double.MaxValue;

            foreach (var line in Lines)
            {
                dist = Math.Min(dist, line.DistanceTo(location, units));
            }
            return dist;
        }

        internal override unsafe GBMarshalHelper.NativeFeature* ToNative(IntPtr alloc)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The following is a depricated class. This class is now obselete
    /// and will be removed soon.
    /// </summary>
    [JSONSerializable, Obsolete("Use Polygon")]
    public class MultiPolygon : GISObject, IMapFeature
    {
        [Serialize]
        Polygon[] Polygons;

        /// <summary>
        /// Creates a MultiPolygon holding one Polygon per geometry of the given feature.
        /// </summary>
        /// <param name="feature">The polygon to split.</param>
        internal MultiPolygon(Polygon feature)
        {
            m_columns = feature.m_columns;
            m_values = feature.m_values;
            var geometries = feature.Geometries;
            // As with MultiLine, metadata arrays are shared with the source feature and not
            // copied.
            Polygons = ArrayUtils.ConvertAll(geometries, geometry => { return new Polygon() { Flags = feature.Flags, m_columns = feature.m_columns, m_name = feature.m_name, m_values = feature.m_values, Geometries = new Zennetia.SyraLor.Geometry.Polygon[] { geometry } }; });
        }

        /// <note> Same hacky fix to make the depricated classes work.</note>
        public override FeatureType FeatureType
        {
            get { return FeatureType.None; }
        }

        /// <summary>
        /// Gets the distance to a specified point.
        /// </summary>
        /// <param name="location">The point to measure to.</param>
        /// <param name="units">The units to return in.</param>
        /// <returns>The distance.</returns>
        public override double DistanceTo(LatLon location, DistanceUnit units)
        {
            double dist = double.MaxValue;

            foreach (var poly in Polygons)
            {
                dist = Math.Min(dist, poly.DistanceTo(location, units));
            }
            return dist;
        }

        /// <summary>
        /// Gets the WKT
        /// </summary>
        public override string WKT
        {
            get
            {
                // Unlike Polygon.WKT, no special case applies: one polygon still gives
                // MULTIPOLYGON(...), and none gives "MULTIPOLYGON()".
                var sb = new System.Text.StringBuilder("MULTIPOLYGON(");
                var comma = "";

                foreach (var line in this.Polygons)
                {
                    sb.Append(comma);
                    line.Geometries[0].GetBareWKT(sb);
                    comma = ",";
                }

                sb.Append(")");

                return sb.ToString();
            }
        }

        internal override unsafe GBMarshalHelper.NativeFeature* ToNative(IntPtr alloc)
        {
            throw new NotSupportedException();
        }
    }
    #endregion
}
