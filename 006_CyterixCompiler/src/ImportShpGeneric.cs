/*
 * Loads point features from a shapefile into the vector map's Pois table, styling each one by a
 * single attribute column through the tag mapping. Import acts only on files whose name starts
 * with a fixed prefix, passing that file's column names, and ignores any other file. ImportPoints
 * opens the shapefile with the TatukGIS viewer and counts its shapes for progress. Then, inside
 * one transaction, it turns each shape with a mapped style into a Poi, taking coordinates from the
 * latitude and longitude columns or from the geometry.
 */
using ClipperLib;
using LanraVia;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using TatukGIS.NDK;

namespace CyterixCompiler
{
	public class ImportShpGeneric : IProjectImporter
	{
		DateTime _start;
		int _total;
		int _shapes;

		long _id;

		VectorMap _vecMap;

		Dictionary<string, StyleTags> _styleTags = null;
		TagMappingEx _tagMapping = null;
		ReportProgressDelegate _reportProgress;

		public ImportShpGeneric(Dictionary<string, StyleTags> styletags, VectorMap vecmap, TagMappingEx tagmapping)
		{
			_vecMap = vecmap;
			_styleTags = styletags;
			_tagMapping = tagmapping;
		}

		public string Summary
		{
			get
			{
				return String.Format("Done in time {0}, Shapes {1}", LanraVia.Geo.Units.ToStringDuration(DateTime.Now - _start), _shapes.ToString("0,0"));
			}
		}

		public void Import(string file, ReportProgressDelegate _reportProgress)
		{
			this._reportProgress = _reportProgress;

			// 20210512 - privremen hardcoding for namibia
			if (Path.GetFileNameWithoutExtension(file).StartsWith("XYLocalities_coordinates_new_namibia", StringComparison.CurrentCultureIgnoreCase))
				ImportPoints(file, "TYPE_", "NAME", "LATITUDE", "LONGITUDE");
		}

		void ImportPoints(string path, string tag_column, string name_columns, string lat_columns, string lon_columns)
		{
			string label = Path.GetFileNameWithoutExtension(path);

			TGIS_ViewerBmp viewer = new TGIS_ViewerBmp();
			viewer.CodePage = 65001; // https://en.wikipedia.org/wiki/Code_page_65001
			bool inTransaction = false;
			try
			{
				viewer.Open(path);

				// Only the first layer is read. If it is not a shapefile layer, the method returns
				// before any transaction starts.
				TGIS_LayerSHP layerShp = viewer.Items[0] as TGIS_LayerSHP;
				if (layerShp == null)
					return;

				_start = DateTime.Now;

				// pre-brojanje shapesova
				_total = 0;
				foreach (TGIS_Shape shape in layerShp.Loop())
					_total++;

				// Poi ids continue after the highest existing Id, or start at 1001 for an empty
				// table.
				if (_vecMap.Connection.ExecuteScalar<Int64>("SELECT COUNT(*) FROM Pois") == 0)
					_id = 1000;
				else
					_id = _vecMap.Connection.ExecuteScalar<Int64>("SELECT MAX(Id) FROM Pois");

				_vecMap.Connection.Execute("BEGIN TRANSACTION");
				inTransaction = true;

				// daj geo coordinate
				TGIS_CSCoordinateSystem csWgs84 =
					new TGIS_CSCoordinateSystem(4326, "WGS_84");

				// provjera da li shp file ima projected coords, ako ima, onda ugasi , inače transformiraj
				bool shapeInGeocs = layerShp.CS.EPSG == 0 || layerShp.CS.EPSG == 4326;

				// foreach ide od 0  do _last
				_shapes = 0;
				foreach (TGIS_Shape shapeloop in layerShp.Loop())
				{
					_shapes++;

					TGIS_Shape shape = shapeloop;
					// Layers with EPSG 0 or 4326 are treated as already geographic. Any other
					// layer has each shape copied into WGS 84.
					if (!shapeInGeocs)
						shape = shape.CreateCopyCS(csWgs84);

					string val = shape.GetField(tag_column).ToString();
					// With column TYPE_ holding 12, the tag is TYPE_=12. A null result means the
					// mapping has no style for that tag, so the shape is skipped.
					StyleTags sd = AddStyleTag(tag_column, val, "pois");
					if (sd != null)
					{
						LatLon ll = new LatLon();

						if (!String.IsNullOrEmpty(lat_columns))
						{
							// Attribute values are unboxed directly to double, so these columns
							// must hold doubles; otherwise the cast throws and the whole import
							// rolls back.
							double lat = (double)shape.GetField(lat_columns);
							double lon = (double)shape.GetField(lon_columns);

							ll.Lat = (float)lat;
							ll.Lon = (float)lon;
						}
						else if (shapeInGeocs)
						{
							// row 39 je: Conservation cropping site	13	POINT (13.0346444 -17.0377778)	1	13.0346444	-17.0377778  ; koliko sam primjetio lat,lon određeno iz geometrije kreće se na tri mjesta
							TGIS_Point3D tgispnt = shape.GetPoint3D(0, 0);
							ll.Lat = (float)tgispnt.Y;
							ll.Lon = (float)tgispnt.X;
						}
						else
						{
							TGIS_Point3D tgispnt = shape.GetPoint3D(0, 0);
							TGIS_Point3D ptemp = layerShp.CS.ToGeocs3D(tgispnt);
							ll.Lat = (float)ptemp.Y;
							ll.Lon = (float)ptemp.X;
						}

						string name = shape.GetField(name_columns).ToString();

						Poi p = new Poi()
						{
							Id = ++_id,
							Label = name,
							StyleId = sd.Id,
							Lat = ll.Lat,
							Lon = ll.Lon,
							Z = sd.Z0
						};

						_vecMap.AddPoi(p);

						float percent = (float)_shapes / (float)_total * 100;
						if (!_reportProgress("Import shapes", eReportStatus.progress, (int)percent))
							throw new Exception("Cancelled");
					}
				}

				_vecMap.Connection.Execute("COMMIT TRANSACTION");
				inTransaction = false;
			}
			catch (Exception ex)
			{
				// The error is reported before the rollback and then rethrown. The finally block
				// closes the viewer in every case.
				_reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.error, 0);
				if (inTransaction)
					_vecMap.Connection.Execute("ROLLBACK TRANSACTION");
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
		/// Tags take the form name=value. GetMinZoom receives the tag with a trailing comma, while
		/// GetMaxZoom receives it without one. A known tag has its Count raised and is returned
		/// unchanged. A new tag gets an Id equal to the dictionary size plus one (6 when five
		/// entries exist) and starts at Count 1.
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
					_styleTags[tags].Count++;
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
