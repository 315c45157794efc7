// Stand-in for TatukGIS.NDK (not served): the shapefile-reader members the CyterixCompiler
// importers call. Reading and writing hand on to NetTopologySuite.IO.Esri.Shapefile, coordinate
// systems to ProjNET.
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TatukGIS.NDK
{
    public enum TGIS_FieldType
    {
        String,
        Number
    }

    public struct TGIS_Point3D
    {
        public TGIS_Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X;
        public double Y;
        public double Z;
    }

    /// <summary>
    /// A coordinate system by EPSG code (0 = none given), with its WKT when read from a .prj file.
    /// </summary>
    public class TGIS_CSCoordinateSystem
    {
        private readonly string _wkt;
        private MathTransform _toWgs84;

        public TGIS_CSCoordinateSystem(int epsg, string name)
        {
            EPSG = epsg;
            Name = name;
        }

        internal TGIS_CSCoordinateSystem(int epsg, string name, string wkt) : this(epsg, name)
        {
            _wkt = wkt;
        }

        public int EPSG { get; }
        public string Name { get; }

        /// <summary>
        /// Reads a .prj text: the last EPSG authority of the text is the code of the whole system;
        /// without one a geographic system is WGS84 (4326), a projected one named as web (pseudo)
        /// mercator is 3857, any other projected one is -1.
        /// </summary>
        internal static TGIS_CSCoordinateSystem FromWkt(string wkt)
        {
            if (string.IsNullOrWhiteSpace(wkt))
                return new TGIS_CSCoordinateSystem(0, "");
            wkt = wkt.Trim();
            string name = Regex.Match(wkt, "^\\w+\\[\"([^\"]*)\"").Groups[1].Value;
            var codes = Regex.Matches(wkt, "AUTHORITY\\[\"EPSG\",\\s*\"?(\\d+)\"?\\]", RegexOptions.IgnoreCase);
            int epsg;
            if (codes.Count > 0)
                epsg = int.Parse(codes[codes.Count - 1].Groups[1].Value);
            else
                epsg = wkt.StartsWith("GEOGCS", StringComparison.OrdinalIgnoreCase) ? 4326 :
                       Regex.IsMatch(name, "pseudo.?mercator|web.?mercator|auxiliary.?sphere", RegexOptions.IgnoreCase) ? 3857 : -1;
            return new TGIS_CSCoordinateSystem(epsg, name, wkt);
        }

        /// <summary>
        /// The point in WGS84 degrees (X = longitude, Y = latitude).
        /// </summary>
        public TGIS_Point3D ToGeocs3D(TGIS_Point3D ptg)
        {
            if (EPSG == 0 || EPSG == 4326)
                return ptg;
            if (EPSG == 3857)
            {
                // spherical mercator on the WGS84 major axis
                const double R = 6378137.0;
                return new TGIS_Point3D(ptg.X / R * 180.0 / Math.PI, (2 * Math.Atan(Math.Exp(ptg.Y / R)) - Math.PI / 2) * 180.0 / Math.PI, ptg.Z);
            }
            if (_toWgs84 == null)
            {
                if (string.IsNullOrEmpty(_wkt))
                    throw new NotSupportedException("Coordinate system EPSG " + EPSG + " has no definition to transform from.");
                var source = new CoordinateSystemFactory().CreateFromWkt(_wkt);
                _toWgs84 = new CoordinateTransformationFactory().CreateFromCoordinateSystems(source, GeographicCoordinateSystem.WGS84).MathTransform;
            }
            double x = ptg.X, y = ptg.Y;
            (x, y) = _toWgs84.Transform(x, y);
            return new TGIS_Point3D(x, y, ptg.Z);
        }
    }

    public class TGIS_FieldInfo
    {
        public string Name { get; set; }
        public TGIS_FieldType FieldType { get; set; }
        public int Width { get; set; }
        public int Decimal { get; set; }
    }

    public class TGIS_Layer
    {
        public string Path { get; protected set; }
    }

    /// <summary>
    /// A shapefile read whole on open: its shapes, fields and coordinate system.
    /// </summary>
    public class TGIS_LayerSHP : TGIS_Layer
    {
        private readonly List<TGIS_Shape> _shapes = new List<TGIS_Shape>();
        private readonly Encoding _encoding;

        internal TGIS_LayerSHP(string path, Encoding encoding)
        {
            Path = path;
            _encoding = encoding;
            var options = new ShapefileReaderOptions();
            if (encoding != null)
                options.Encoding = encoding;
            using (ShapefileReader reader = Shapefile.OpenRead(path, options))
            {
                foreach (var field in reader.Fields)
                    Fields.Add(new TGIS_FieldInfo { Name = field.Name, FieldType = field is NetTopologySuite.IO.Esri.Dbf.Fields.DbfCharacterField ? TGIS_FieldType.String : TGIS_FieldType.Number, Width = field.Length, Decimal = field.NumericScale });
                string prj = reader.Projection;
                if (string.IsNullOrEmpty(prj))
                {
                    string prjFile = System.IO.Path.ChangeExtension(path, ".prj");
                    if (File.Exists(prjFile))
                        prj = File.ReadAllText(prjFile);
                }
                CS = TGIS_CSCoordinateSystem.FromWkt(prj);
                while (reader.Read(out bool deleted, out Feature feature))
                {
                    if (!deleted)
                        _shapes.Add(new TGIS_Shape(this, feature.Geometry, feature.Attributes));
                }
            }
        }

        public TGIS_CSCoordinateSystem CS { get; }

        public List<TGIS_FieldInfo> Fields { get; } = new List<TGIS_FieldInfo>();

        public TGIS_FieldInfo FieldInfo(int index) => Fields[index];

        public IEnumerable<TGIS_Shape> Loop() => _shapes;

        /// <summary>
        /// Adds a column; every shape gets null there until set.
        /// </summary>
        public void AddField(string name, TGIS_FieldType type, int width, int dec)
        {
            if (Fields.Any(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)))
                return;
            Fields.Add(new TGIS_FieldInfo { Name = name, FieldType = type, Width = width, Decimal = dec });
        }

        /// <summary>
        /// Writes the shapes and fields back to the shapefile.
        /// </summary>
        public void SaveAll()
        {
            var features = _shapes.Select(s =>
            {
                var table = new AttributesTable();
                foreach (var f in Fields)
                {
                    object v = s.GetField(f.Name);
                    if (v == null)
                        v = f.FieldType == TGIS_FieldType.String ? (object)"" : 0.0;
                    else if (f.FieldType == TGIS_FieldType.Number)
                        v = Convert.ToDouble(v);
                    table.Add(f.Name, v);
                }
                return (IFeature)new Feature(s.Geometry, table);
            }).ToList();
            string prjFile = System.IO.Path.ChangeExtension(Path, ".prj");
            string prj = File.Exists(prjFile) ? File.ReadAllText(prjFile) : null;
            Shapefile.WriteAllFeatures(features, Path, prj, _encoding ?? Encoding.UTF8);
        }
    }

    /// <summary>
    /// One shape: its parts (rings of polygons, lines of multi-lines, points) and field values.
    /// </summary>
    public class TGIS_Shape
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Coordinate[]> _parts = new List<Coordinate[]>();

        internal TGIS_Shape(TGIS_LayerSHP layer, Geometry geometry, IAttributesTable attributes)
        {
            Layer = layer;
            Geometry = geometry;
            if (attributes != null)
            {
                foreach (string name in attributes.GetNames())
                    _values[name] = attributes[name];
            }
            AddParts(geometry);
        }

        private TGIS_Shape(TGIS_Shape source, List<Coordinate[]> parts)
        {
            Layer = source.Layer;
            Geometry = source.Geometry;
            foreach (var kv in source._values)
                _values[kv.Key] = kv.Value;
            _parts = parts;
        }

        private void AddParts(Geometry g)
        {
            if (g == null || g.IsEmpty)
                return;
            if (g is Polygon polygon)
            {
                _parts.Add(polygon.ExteriorRing.Coordinates);
                foreach (var hole in polygon.InteriorRings)
                    _parts.Add(hole.Coordinates);
            }
            else if (g is GeometryCollection collection)
            {
                for (int i = 0; i < collection.NumGeometries; i++)
                    AddParts(collection.GetGeometryN(i));
            }
            else
            {
                _parts.Add(g.Coordinates);
            }
        }

        public TGIS_LayerSHP Layer { get; }

        internal Geometry Geometry { get; }

        /// <summary>
        /// The value of a field (names match without case); numbers come as double; a field the
        /// layer lacks gives null.
        /// </summary>
        public object GetField(string name)
        {
            if (!_values.TryGetValue(name, out object value))
                return null;
            if (value is int || value is long || value is float || value is decimal)
                return Convert.ToDouble(value);
            return value;
        }

        public void SetField(string name, object value)
        {
            _values[name] = value;
        }

        public TGIS_Shape MakeEditable() => this;

        public int GetNumParts() => _parts.Count;

        public int GetPartSize(int part) => _parts[part].Length;

        public TGIS_Point3D GetPoint3D(int part, int index)
        {
            Coordinate c = _parts[part][index];
            return new TGIS_Point3D(c.X, c.Y, double.IsNaN(c.Z) ? 0 : c.Z);
        }

        /// <summary>
        /// A copy of the shape in the given geographic system; its points are in radians.
        /// </summary>
        public TGIS_Shape CreateCopyCS(TGIS_CSCoordinateSystem cs)
        {
            if (cs.EPSG != 4326)
                throw new NotSupportedException("Only copies into WGS84 (EPSG 4326) are supported.");
            var parts = new List<Coordinate[]>();
            foreach (var part in _parts)
            {
                parts.Add(part.Select(c =>
                {
                    TGIS_Point3D p = Layer.CS.ToGeocs3D(new TGIS_Point3D(c.X, c.Y, 0));
                    return new Coordinate(p.X * Math.PI / 180.0, p.Y * Math.PI / 180.0);
                }).ToArray());
            }
            return new TGIS_Shape(this, parts);
        }
    }

    /// <summary>
    /// Holds the opened layers; only shapefiles can be opened.
    /// </summary>
    public class TGIS_ViewerBmp
    {
        /// <summary>
        /// Code page of the attribute text; 0 lets the file say (.cpg or its DBF header).
        /// </summary>
        public int CodePage { get; set; }

        public List<TGIS_Layer> Items { get; } = new List<TGIS_Layer>();

        public void Open(string path)
        {
            if (!string.Equals(Path.GetExtension(path), ".shp", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Only shapefiles can be opened: " + path);
            Encoding encoding = CodePage == 0 ? null : Encoding.GetEncoding(CodePage);
            Items.Add(new TGIS_LayerSHP(path, encoding));
        }

        public void SaveAll()
        {
            foreach (var layer in Items.OfType<TGIS_LayerSHP>())
                layer.SaveAll();
        }

        public void Close()
        {
            Items.Clear();
        }
    }
}
