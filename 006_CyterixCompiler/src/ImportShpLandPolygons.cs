/*
 * Clips land polygons from a shapefile to a bounding box and stores each clipped ring as a Line in
 * the vector map, all under one style. The constructor builds the clip rectangle and picks the tag
 * value from the file name. The simplified name is tested first because it contains the other
 * name, and any other file throws. ImportLines converts each part to scaled integer degrees,
 * intersects it with the rectangle through ClipperLib, and writes every resulting polygon inside
 * one transaction, rolling back on cancellation or error.
 */
using ClipperLib;
using LanraVia;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using TatukGIS.NDK;

namespace CyterixCompiler
{
	public class ImportShpLandPolygons : IProjectImporter
	{
		DateTime _start;
		int _total;
		int _shapesall; // kao samo informativno
		int _shapes;

		long _id;

		VectorMap _vecMap;

		/// <summary>
		/// Degrees are multiplied by this value before becoming ClipperLib integer points and
		/// divided by it afterwards, so 13.5 becomes 13500000.
		/// </summary>
		const double TOINT = 1000000; // preciznost ClipperLib-a je do 6 decimala

		Dictionary<string, StyleTags> _styleTags;
		TagMappingEx _tagMapping;

		string _tagValue = "";

		/// <summary>
		/// Closed rectangle of the bounding box in scaled units, with X as longitude and Y as
		/// latitude; the first corner is repeated at the end.
		/// </summary>
		List<IntPoint> _polySubject; // za clipper

		ReportProgressDelegate _reportProgress;

		public ImportShpLandPolygons(Dictionary<string, StyleTags> styletags, VectorMap vecmap, TagMappingEx tagmapping, string file, BoundingBox bb)
		{
			_vecMap = vecmap;
			_styleTags = styletags;
			_tagMapping = tagmapping;

			_polySubject = new List<IntPoint>();
			_polySubject.Add(new IntPoint(bb.X0 * TOINT, bb.Y0 * TOINT, 0)); // donji lijevi
			_polySubject.Add(new IntPoint(bb.X1 * TOINT, bb.Y0 * TOINT, 0));
			_polySubject.Add(new IntPoint(bb.X1 * TOINT, bb.Y1 * TOINT, 0));
			_polySubject.Add(new IntPoint(bb.X0 * TOINT, bb.Y1 * TOINT, 0));
			_polySubject.Add(new IntPoint(bb.X0 * TOINT, bb.Y0 * TOINT, 0));  // donji lijevi

			// https://osmdata.openstreetmap.de/data/land-polygons.html
			if (file.ContainsCaseInvariant("simplified_land_polygons.shp"))
				_tagValue = "simplified-land-polygons";
			else if (file.ContainsCaseInvariant("land_polygons.shp"))
				_tagValue = "land-polygons";
			else
				throw new Exception("This land-polygon file is not supported.");
		}

		public string Summary
		{
			get
			{
				return String.Format("Done in time {0}, Shapes {1}", LanraVia.Geo.Units.ToStringDuration(DateTime.Now - _start), _shapes.ToString("0,0"));
			}
		}

		public void Import(string file, ReportProgressDelegate reportprogress)
		{
			_reportProgress = reportprogress;
			ImportLines(file);
		}

		void ImportLines(string path)
		{
			TGIS_ViewerBmp viewer = new TGIS_ViewerBmp();
			bool nameColumnOk = false;
			bool inTransaction = false;

			try
			{
				viewer.Open(path);

				TGIS_LayerSHP layerShp = viewer.Items[0] as TGIS_LayerSHP;
				if (layerShp == null)
					return;

				_start = DateTime.Now;

				// pre-brojanje shapesova
				_total = 0;
				foreach (TGIS_Shape shape in layerShp.Loop())
					_total++;

				// Line ids continue after the highest existing Id, or start at 1001 when the table
				// is empty.
				if (_vecMap.Connection.ExecuteScalar<Int64>("SELECT COUNT(*) FROM Lines") == 0)
					_id = 1000;
				else
					_id = _vecMap.Connection.ExecuteScalar<Int64>("SELECT MAX(Id) FROM Lines");

				_vecMap.Connection.Execute("BEGIN TRANSACTION");
				inTransaction = true;

				// daj geo coordinate
				TGIS_CSCoordinateSystem csWgs84 =
					new TGIS_CSCoordinateSystem(4326, "WGS_84");

				// provjera da li shp file ima projected coords, ako ima, onda ugasi , inače transformiraj
				bool shapeInGeocs = layerShp.CS.EPSG == 0 || layerShp.CS.EPSG == 4326;

				// foreach ide od 0  do _last
				_shapes = 0;
				foreach (TGIS_Shape shape in layerShp.Loop())
				{
					// _shapesall counts source shapes and drives the progress percentage, while
					// _shapes counts stored clipped pieces and feeds Summary. Because _shapes
					// stays zero until the first piece is stored, the field scan below repeats
					// only until then.
					_shapesall++;

					// Iterating over fields
					// iteriraj svaki put jer možda je napunjenost polja rijetka
					if (_shapes == 0)
						for (int j = 0; j < shape.Layer.Fields.Count; j++)
						{
							string name = shape.Layer.FieldInfo(j).Name;
							string value = shape.GetField(name).ToString();

							if (name == "name")
								nameColumnOk = true;
						}

					// The tag is fixed for the whole file: shp=land-polygons or
					// shp=simplified-land-polygons, looked up for ways. If the mapping has no
					// style for it, every shape is skipped.
					StyleTags sd = AddStyleTag("shp", _tagValue, "ways");
					if (sd == null)
						continue;

					int sc = shape.GetNumParts();
					for (int p = 0; p < sc; p++)
					{
						// Each part is clipped separately. Vertices from projected layers are
						// converted through the layer's coordinate system first.
						List<IntPoint> polyObject = new List<IntPoint>();
						int no = shape.GetPartSize(p);
						for (int i = 0; i < no; i++)
						{
							TGIS_Point3D pnt = shape.GetPoint3D(p, i);

							LatLon ll = new LatLon();
							if (shapeInGeocs)
							{
								ll.Lat = (float)pnt.Y;
								ll.Lon = (float)pnt.X;
							}
							else
							{
								TGIS_Point3D ptemp = layerShp.CS.ToGeocs3D(pnt);
								ll.Lat = (float)ptemp.Y;
								ll.Lon = (float)ptemp.X;
							}

							polyObject.Add(new IntPoint(ll.Lon * TOINT, ll.Lat * TOINT, 0));
						}

						// clip podataka izvan calibration extenta
						Clipper clipper = new Clipper(0);
						// The rectangle is the subject and the part is the clip polygon. Their
						// intersection under non-zero fill can yield several polygons, for example
						// when a coastline leaves and re-enters the box, or none when the part
						// lies outside.
						clipper.AddPath(_polySubject, PolyType.ptSubject, true);
						clipper.AddPath(polyObject, PolyType.ptClip, true);
						List<List<IntPoint>> polSolution = new List<List<IntPoint>>();
						if (clipper.Execute(ClipType.ctIntersection, polSolution, PolyFillType.pftNonZero) && polSolution.Count > 0)
						{
							// kao rezultat dobivam polygon i moram ga spremiti
							foreach (List<IntPoint> pnts in polSolution)
							{
								// Scaled points are divided back into degrees, so X 13500000
								// becomes longitude 13.5.
								ListLatLon lls = new ListLatLon();

								foreach (IntPoint ip in pnts)
									lls.Add(new LatLon() { Lat = (float)(ip.Y / TOINT), Lon = (float)(ip.X / TOINT) });

								_shapes++;
								Line lineclip = new Line()
								{
									Id = ++_id,
									StyleId = sd.Id,
									Flags = 0,
									LatLons = lls
								};
								// The style's zoom range is copied into each line's bounding box,
								// and the style's Count grows by one for every stored piece.
								lineclip.LatLons.Boundingbox.Z0 = sd.Z0;
								lineclip.LatLons.Boundingbox.Z1 = sd.Z1;
								sd.Count++;
								_vecMap.AddLine(lineclip);
							}
						}
					}

					float percent = (float)_shapesall / (float)_total * 100;
					if (!_reportProgress("Clip and import shapes", eReportStatus.progress, (int)percent))
						throw new Exception("Cancelled");
				}

				_vecMap.Connection.Execute("COMMIT TRANSACTION");
				inTransaction = false;
			}
			catch (Exception ex)
			{
				// The rollback happens before the error is reported, and then the exception is
				// rethrown.
				if (inTransaction)
					_vecMap.Connection.Execute("ROLLBACK TRANSACTION");
				_reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.error, 0);
				throw;
			}
			finally
			{
				if (viewer != null)
					viewer.Close();

				GC.Collect();
			}
		}

		string MakeTags(string attribute1, string attribute2)
		{
			return attribute1.Trim() + "=" + attribute2.Trim();
		}

		/// <summary>
		/// Looks up the min zoom for name=value with a trailing comma. A found tag is returned
		/// without changing its Count. A new tag gets an Id equal to the dictionary size plus one.
		/// </summary>
		StyleTags AddStyleTag(string attribute1, string attribute2, string pois_or_ways)
		{
			// kao tag move progurati i više svojstava
			List<string> properties = new List<string>();

			string tags = MakeTags(attribute1, attribute2);
			float? z = _tagMapping.GetMinZoom(tags + ",", pois_or_ways);
			if (z != null)
			{
				// ima ga u _styleTags?
				if (_styleTags.ContainsKey(tags))
				{
					return _styleTags[tags];
				}
				else
				{
					StyleTags st = new StyleTags()
					{
						Id = _styleTags.Count + 1,
						Count = 1,
						Z0 = z.Value,
						Z1 = _tagMapping.GetMaxZoom(tags, pois_or_ways),
						Tags = tags,
					};

					_styleTags.Add(tags, st);
					return st;
				}
			}
			else
				return null; // ne ubacuj ga , _tagMapping ga ne koristi
		}
	}
}
