/*
 * Imports point features from a shapefile into the map's Pois table, but only for files whose name
 * starts with one fixed prefix; others are ignored. ImportPoints opens the file with a TatukGIS
 * viewer and walks the first layer once to count shapes for progress. It then walks the layer
 * again inside one transaction. Each shape's tag column becomes a "column=value" tag, which
 * AddStyleTag resolves through the tag mapping into the shared style-tag dictionary. A Poi is
 * added only when that yields a style. Summary reads _start and _shapes, which ImportPoints sets.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using LanraVia.Db;
using LanraVia.Cyterix;
using LanraVia.Geo;
using TatukGIS.NDK;
using LanraVia;

namespace CyterixCompiler
{
	// This one reads POIs from a file
	public class ImportShpGeneric : IProjectImporter
	{
		DateTime _start;
		int _total;
		int _shapes;
		long _id;

		VectorMap _vecMap;
		Dictionary<string, StyleTags> _styleTags;
		TagMappingEx _tagMapping;
		ReportProgressDelegate _reportProgress;

		public ImportShpGeneric(Dictionary<string, StyleTags> styletags, VectorMap vecmap, TagMappingEx tagmapping)
		{
			_vecMap = vecmap;
			_styleTags = styletags;
			_tagMapping = tagmapping;
		}

		public string Summary
		{
			get { return String.Format("Done in time {0}, Shapes {1}", Units.ToStringDuration(DateTime.Now - _start), _shapes.ToString("0,0")); }
		}

		public void Import(string file, ReportProgressDelegate _reportProgress)
		{
			this._reportProgress = _reportProgress;
			if (Path.GetFileNameWithoutExtension(file).StartsWith("XYLocalities_coordinates_new_namibia", StringComparison.CurrentCultureIgnoreCase))
			{
				ImportPoints(file, "TYPE_", "NAME", "LATITUDE", "LONGITUDE");
			}

		}

		void ImportPoints(string path, string tag_column, string name_columns, string lat_columns, string lon_columns)
		{
			var viewer = new TGIS_ViewerBmp();
			viewer.CodePage = 65001; // UTF8
			bool inTransaction = false;
			try
			{
				viewer.Open(path);
				// Only the first layer is read; if it is not a shapefile layer nothing is imported
				// and no error is raised.
				var layer = viewer.Items[0] as TGIS_LayerSHP;
				if (layer != null)
				{
					_start = DateTime.Now;
					_total = 0;
					foreach (var _ in layer.Loop())
						_total++;

					// Get max ID

					if (_vecMap.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Pois") == 0)
						_id = 1000;
					else
						_id = _vecMap.Connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Pois");


					// All inserts run in one transaction; on an exception it is never committed,
					// and it is rolled back before the rethrow.
					_vecMap.Connection.Execute("BEGIN TRANSACTION");
					inTransaction = true;

					var CSnative = new TGIS_CSCoordinateSystem(4326, "WGS_84");
					// An EPSG code of 0 is taken to mean the data is already WGS 84
					// latitude/longitude.
					bool isnativeCS = layer.CS.EPSG == 0 || layer.CS.EPSG == 4326;

					_shapes = 0;
					foreach (var shape in layer.Loop())
					{
						_shapes++;
						TGIS_Shape shape1 = shape;
						if (!isnativeCS)
							shape1 = shape.CreateCopyCS(CSnative);
						var tag1 = shape1.GetField(tag_column).ToString();
						// MakeTags trims both parts, e.g. column "TYPE_" and value " Lodge " give
						// "TYPE_=Lodge".
						var st = AddStyleTag(tag_column, tag1, "pois");
						if (st != null)
						{
							LatLon coordinate = new LatLon();
							// When a latitude column is named, the position comes from the two
							// attribute fields read as doubles instead of from the geometry.
							if (!String.IsNullOrEmpty(lat_columns))
							{
								var _lat = (double)shape1.GetField(lat_columns);
								var _lon = (double)shape1.GetField(lon_columns);
								coordinate.Lat = (float)_lat;
								coordinate.Lon = (float)_lon;
							}
							else if (isnativeCS)
							{
								// in native lat/lon
								var pt = shape1.GetPoint3D(0, 0);
								coordinate.Lat = (float)pt.Y;
								coordinate.Lon = (float)pt.X;
							}
							else
							{
								// in projected values
								var pt = shape1.GetPoint3D(0, 0);
								var pt2 = layer.CS.ToGeocs3D(pt);
								coordinate.Lat = (float)pt2.Y;
								coordinate.Lon = (float)pt2.X;
							}

							var label = shape1.GetField(name_columns).ToString();
							// Z takes the style's Z0, the minimum zoom from the tag mapping.
							Poi poi = new Poi() { Id = ++_id, Label = label, StyleId = st.Id, Lat = coordinate.Lat, Lon = coordinate.Lon, Z = st.Z0 };
							_vecMap.AddPoi(poi);
							// Shapes without a style still raise _shapes but report no progress,
							// so the reported percentage can jump.
							var progr = ((float)_shapes / (float)_total) * 100f;
							if (!this._reportProgress("Import shapes", eReportStatus.Progress, (int)progr))
								throw new Exception("Cancelled");
						}
					}

					_vecMap.Connection.Execute("COMMIT TRANSACTION");
					inTransaction = false;
				}
			}
			catch (Exception e)
			{
				_reportProgress(e.CreateExeptionMessage(), eReportStatus.NotSet, 0);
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
		/// Returns null when the tag mapping has no minimum zoom for the tag. Otherwise it raises
		/// Count on an existing entry, or adds a new one whose Id is the dictionary size plus one
		/// (e.g. 3 entries give Id 4) and whose zoom range comes from the tag mapping.
		/// </summary>
		StyleTags AddStyleTag(string attribute1, string attribute2, string pois_or_ways)
		{
			var tags = MakeTags(attribute1, attribute2);

			// Check defaultmapping

			var z = _tagMapping.GetMinZoom(tags, pois_or_ways);
			// Object is in defaultmapping
			if (z.HasValue)
			{
				if (_styleTags.ContainsKey(tags))
				{
					_styleTags[tags].Count++;
					return _styleTags[tags];
				}
				else
				{
					var id = _styleTags.Count + 1;
					StyleTags st = new StyleTags() { Id = id, Count = 1, Z0 = z.Value, Z1 = _tagMapping.GetMaxZoom(tags, pois_or_ways), Tags = tags };
					_styleTags.Add(tags, st);
					return st;
				}
			}
			else
			{
				return null;
			}
		}
	}
}
