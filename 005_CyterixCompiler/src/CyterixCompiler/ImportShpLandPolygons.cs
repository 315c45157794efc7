/*
 * Clips the polygons of a land-polygon shapefile to a bounding box and stores each clipped piece
 * as a Line in the VectorMap. The constructor turns the box into a closed integer rectangle and
 * picks the tag value from the file name. Import then reads the first layer through TatukGIS,
 * converts each part's points to degrees and intersects them with the rectangle using Clipper.
 * Every resulting path is inserted under one style within a single transaction. Line ids continue
 * after the highest Id already in the Lines table.
 */
using ClipperLib;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using TatukGIS.NDK;
using Path = System.Collections.Generic.List<ClipperLib.IntPoint>;
using Paths = System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>>;

namespace CyterixCompiler
{
    public class ImportShpLandPolygons: IProjectImporter
    {
        private DateTime _start;
        private int _total;
        private int _shapesall;
        private int _shapes;
        private long _id;
        private VectorMap _vecMap;
        private Dictionary<string, StyleTags> _styleTags;
        private TagMappingEx _tagMapping;

        /// <summary>
        /// Coordinates are scaled by 1,000,000 into Clipper's integer points and divided back after
        /// clipping. For example, longitude 4.123456 becomes 4123456, and detail finer than a
        /// millionth of a degree is lost.
        /// </summary>
        const double TOINT = 1000000.0;
        /// <summary>
        /// Closed rectangle of the bounding box, with its first corner repeated at the end, used as
        /// the clip subject for every part.
        /// </summary>
        Path _polySubject;
        private string _tagValue ="";


        private ReportProgressDelegate _reportProgress;
        public ImportShpLandPolygons(Dictionary<string, StyleTags> styletags, VectorMap vecmap, TagMappingEx tagmapping, string file, BoundingBox bb)
        {
            _vecMap = vecmap;
            _styleTags = styletags;
            _tagMapping = tagmapping;
            _polySubject = new Path();
            _polySubject.Add(new IntPoint((bb.X0) * TOINT, (bb.Y0) * TOINT));
            _polySubject.Add(new IntPoint((bb.X1) * TOINT, (bb.Y0) * TOINT));
            _polySubject.Add(new IntPoint((bb.X1) * TOINT, (bb.Y1) * TOINT));
            _polySubject.Add(new IntPoint((bb.X0) * TOINT, (bb.Y1) * TOINT));
            _polySubject.Add(new IntPoint((bb.X0) * TOINT, (bb.Y0) * TOINT));

            // The simplified name is tested first because "simplified_land_polygons.shp" also
            // contains "land_polygons.shp". Any other file name is rejected before importing.
            if (file.ContainsCaseInvariant("simplified_land_polygons.shp")) _tagValue = "simplified-land-polygons";
            else if (file.ContainsCaseInvariant("land_polygons.shp")) _tagValue = "land-polygons";
            
            else throw new Exception("This land-polygon file is not supported.");


        }


        public string Summary
        {
            get
            {
                return string.Format("Done in time {0}, Shapes {1}", (DateTime.Now - _start).ToStringDuration(), _shapes.ToString("0,0") );
            }     
        }

        public void Import(string file, ReportProgressDelegate reportprogress)
        {
            _reportProgress = reportprogress;
            ImportLines(file);
        }


        /// <summary>
        /// Counts the shapes in one loop so progress has a total, then clips and inserts in a
        /// second loop. On any failure the message is reported, an open transaction is rolled back
        /// and the exception is rethrown. The viewer is closed either way.
        /// </summary>
        private void ImportLines( string path)
        {
            var CoverageViewer = new TGIS_ViewerBmp();
            bool isname = false;
            bool inTransaction = false;
            try
            {
                CoverageViewer.Open(path);
                // Only the first layer is read. If it is not a shapefile layer, nothing is
                // imported and no error is raised.
                var layer = CoverageViewer.Items[0] as TatukGIS.NDK.TGIS_LayerSHP;

                if (layer != null)
                {
                    _start = DateTime.Now;
                    _total = 0;
                    foreach (var shp in layer.Loop())
                    {
                        _total++;
                    }
                    // Ids start at 1001 in an empty table and otherwise after the current maximum,
                    // since each line takes ++_id.
                    if (_vecMap.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Lines") == 0) _id = 1000;
                    else _id = _vecMap.Connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Lines");
                    _vecMap.Connection.Execute("BEGIN TRANSACTION");
                    inTransaction = true;
                    TatukGIS.NDK.TGIS_CSCoordinateSystem objGeoCS_WGS84 = new TatukGIS.NDK.TGIS_CSCoordinateSystem(4326, "WGS_84");
                    // Layers with EPSG 0 or 4326 are taken as already in degrees; others are
                    // converted point by point with ToGeocs3D.
                    var isdegree = layer.CS.EPSG == 0 || layer.CS.EPSG == 4326;
                    _shapes = 0;
                    foreach (var shp in layer.Loop())
                    {
                        _shapesall++;
                        var shape = shp;
                        if (_shapes == 0)
                        {
                            for (int i = 0; i < shape.Layer.Fields.Count; i++)
                            {
                                var fieldname = shape.Layer.FieldInfo(i).Name;
                                var value = shape.GetField(fieldname).ToString();
                                if (fieldname == "name") isname = true;
                            }

                        }

                        // Every shape maps to the same style key, "shp=" plus the tag value, so if
                        // that key has no minimum zoom nothing is imported.
                        var style = AddStyleTag("shp", _tagValue, "ways");
                        if (style != null)
                        {
                            var numshapes = shape.GetNumParts();
                            for (int i = 0; i < numshapes; i++)
                            {
                                var points = new Path();
                                var numpoints = shape.GetPartSize(i);


                                for (int j = 0; j < numpoints; j++)
                                {
                                    var p3 = shape.GetPoint3D(i, j);
                                    LatLon tag = new LatLon();
                                    if (isdegree)
                                    {
                                        tag.Lat = (float)p3.Y;
                                        tag.Lon = (float)p3.X;
                                    }
                                    else
                                    {
                                        var p3deg = layer.CS.ToGeocs3D(p3);
                                        tag.Lat = (float)p3deg.Y;
                                        tag.Lon = (float)p3deg.X;
                                    }
                                    points.Add(new IntPoint(tag.Lon * TOINT, tag.Lat * TOINT));
                                }
                                // Each part is intersected separately with the box rectangle using
                                // non-zero fill. A part outside the box yields no path, and a part
                                // crossing the edge may yield several, each becoming its own Line.
                                Clipper clipper = new Clipper();
                                clipper.AddPath(_polySubject, PolyType.ptSubject, true);
                                clipper.AddPath(points, PolyType.ptClip, true);
                                var intersectionPaths = new Paths();
                                if (clipper.Execute(ClipType.ctIntersection, intersectionPaths, PolyFillType.pftNonZero) && (intersectionPaths.Count > 0))
                                {
                                    foreach (var ipath in intersectionPaths)
                                    {
                                        ListLatLon latlons = new ListLatLon();
                                        foreach (var p in ipath)
                                        {
                                            latlons.Add(new LatLon { Lat = (float)(p.Y / TOINT), Lon = (float)(p.X / TOINT) });
                                        }
                                        _shapes++;
                                        // Each clipped path takes the next id and the style's zoom
                                        // range, and style.Count grows by one per stored path.
                                        var line = new Line { Id = ++_id, StyleId = style.Id, Flags = 0 };
                                        line.LatLons = latlons;
                                        line.LatLons.Boundingbox.Z0 = style.Z0;
                                        line.LatLons.Boundingbox.Z1 = style.Z1;
                                        style.Count++;
                                        _vecMap.AddLine(line);
                                    }
                                }
                            }
                            // Progress is shapes seen in the second loop over the counted total,
                            // so 250 of 1000 gives 25. It is reported only for shapes that have a
                            // style.
                            var Percent = (((float)_shapesall) / ((float)_total)) * 100;
                            if (!_reportProgress("Clip and import shapes", eReportStatus.Busy, (int)Percent)) throw new Exception("Cancelled");
                        }
                    }
                    _vecMap.Connection.Execute("COMMIT TRANSACTION");
                    inTransaction = false;
                }
            }
            catch (Exception exp)
            {
                _reportProgress(exp.CreateExeptionMessage(false), eReportStatus.Info, 0);
                if (inTransaction)
                    _vecMap.Connection.Execute("ROLLBACK TRANSACTION");
                throw;
            }
            finally
            {
                if (CoverageViewer != null) CoverageViewer.Close();
                GC.Collect();
            }
        }
        private string MakeTags( string attribute1, string attribute2)
        {
            return attribute1.Trim() + "="+ attribute2.Trim();
        }


        /// <summary>
        /// Unlike the PBF importer's version, the key is built from a single attribute pair, and an
        /// existing entry is returned without raising its Count. GetMinZoom gets the key with a
        /// trailing comma, and a new style takes Id = dictionary count + 1.
        /// </summary>
        private StyleTags AddStyleTag(string attribute1, string attribute2, string pois_or_ways)
        {
            List<string> list = new List<string>();
            var style = MakeTags(attribute1, attribute2);

            var minzoom = this._tagMapping.GetMinZoom(style + ",", pois_or_ways);
            if (minzoom != null)
            {
                if (_styleTags.ContainsKey(style))
                {
                    return _styleTags[style];
                }
                else
                {
                    int id = _styleTags.Count + 1;
                    var s = new StyleTags { Id = id, Count = 1, Z0 = minzoom.Value, Z1 = this._tagMapping.GetMaxZoom(style, pois_or_ways), Tags = style };
                    _styleTags.Add(style, s);
                    return s;
                }
            }
            else return null;
        }

    }
}
