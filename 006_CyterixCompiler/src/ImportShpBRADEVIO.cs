/*
 * Imports shapefile layers into a vector map database: line and area files become Line records,
 * and point files become Poi records. Import chooses the path from the file name prefix. Each path
 * first counts the shapes for progress, opens a transaction, converts each shape to WGS84
 * latitude/longitude, and then commits, or rolls back on any exception. Line styles come from
 * AddStyleTag, which builds a tag string, asks the tag mapping for a zoom range, and caches one
 * StyleTags per distinct tag in the shared dictionary. _start, _total, _shapes and _id are reset
 * by each import path, and Summary reads _start and _shapes afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TatukGIS.NDK;

using LanraVia;
using LanraVia.Cyterix;
using LanraVia.Geo;

namespace CyterixCompiler
{
	public class ImportShpBRADEVIO : IProjectImporter
	{
		/// <summary>
		/// Start time of the current import; Summary measures the elapsed time from here to the
		/// moment it is read.
		/// </summary>
		DateTime _start;
		/// <summary>
		/// Shape count from a first pass over the layer, used as the progress denominator.
		/// </summary>
		int _total;
		int _shapes;

		/// <summary>
		/// Last id handed out; each new line takes ++_id, so numbering continues after the table's
		/// current maximum.
		/// </summary>
		long _id;
		LanraVia.Cyterix.VectorMap _vecMap;
		Dictionary<string, LanraVia.Cyterix.StyleTags> _styleTags;
		TagMappingEx _tagMapping;
		RenderThemeEx _renderThemeex;
		ReportProgressDelegate _reportProgress;

		public ImportShpBRADEVIO(Dictionary<string, LanraVia.Cyterix.StyleTags> styletags, LanraVia.Cyterix.VectorMap vecmap, TagMappingEx tagmapping, RenderThemeEx renderthemeex)
		{
            _vecMap = vecmap;
			_styleTags = styletags;
			_tagMapping = tagmapping;
			_renderThemeex = renderthemeex;
		}

		public string Summary
		{
			get
			{
				// Elapsed time is computed on each read, so reading Summary long after Import
				// reports a longer duration.
				return string.Format("Done in time {0}, Shapes {1}", Units.ToStringDuration(DateTime.Now - _start), _shapes.ToString("0,0"));
			}
		}

		public void Import(string file, ReportProgressDelegate reportprogress)
		{
			_reportProgress = reportprogress;
			string titel = Path.GetFileNameWithoutExtension(file);
			// The prefix match ignores case, so "L_roads" and "a_parks" go to ImportLines and
			// "P_Points_x" goes to ImportPoints; any other name is skipped with no error and no
			// progress report.
			if (titel.StartsWith("l_", StringComparison.CurrentCultureIgnoreCase) || titel.StartsWith("a_", StringComparison.CurrentCultureIgnoreCase))
			{
				ImportLines(file);
				return;
			}
			else if (titel.StartsWith("p_points", StringComparison.CurrentCultureIgnoreCase))
			{
				ImportPoints(file);
				return;
			}
		}

		void ImportLines(string path)
		{
			string filename = Path.GetFileNameWithoutExtension(path);
			var gisviewer = new TGIS_ViewerBmp();
			bool inTransaction = false;

			try
			{
				gisviewer.Open(path);
				// Only the first item the viewer opened is used; if it is not a shapefile layer,
				// nothing is imported.
				TGIS_LayerSHP layer = gisviewer.Items[0] as TGIS_LayerSHP;
				if (layer != null)
				{
					_start = DateTime.Now;
					_total = 0;
					// A full pass only counts the shapes so that progress can be a percentage; the
					// layer is read twice.
					foreach (var shp in layer.Loop())
					{
						_total++;
					}
					// An empty table starts at 1000, so the first line gets 1001; otherwise
					// numbering resumes after MAX(Id), e.g. 5230 means the next line is 5231.
					if (_vecMap.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Lines") == 0)
					{
						_id = 1000;
					}
					else
					{
						_id = _vecMap.Connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Lines");
					}
					// Collects the lines that the tag mapping flagged for simplification; it goes
					// to SimplifyMap after the commit.
					SimplifacionIDs s = new SimplifacionIDs();

					// All inserts for this file share one transaction; inTransaction tells the
					// catch block whether a rollback is needed.
					_vecMap.Connection.Execute("BEGIN TRANSACTION");
					inTransaction = true;

					var gcs = new TatukGIS.NDK.TGIS_CSCoordinateSystem(4326, "WGS_84");
					// EPSG 0 (unknown) is treated as WGS84 and read as is; any other system is
					// reprojected shape by shape to 4326.
					bool lay_is_wgs84 = layer.CS.EPSG == 0 || layer.CS.EPSG == 4326;
					_shapes = 0;
					foreach (var item in layer.Loop())
					{
						_shapes++;
						var shp = item;
						if (!lay_is_wgs84) { shp = shp.CreateCopyCS(gcs); }


						if (_shapes < 10)
						{
							for (int i = 0; i < shp.Layer.Fields.Count; i++)
							{
								try
								{
									string fn = shp.Layer.FieldInfo(i).Name;
									object val = shp.GetField(fn);
									if (val != null) { val.ToString(); }
								}
								catch (Exception) { }
							}
						}

						// Without a TYPE field, the file name becomes the style value. For the
						// label, a non-empty DISPLAY wins, then BRADEVIO_NAME, otherwise it stays
						// empty.
						object type = shp.GetField("TYPE");
						string attribute1 = type == null ? filename : type.ToString();
						string display = string.Empty;
						object disp_obj = shp.GetField("DISPLAY");
						object name_obj = shp.GetField("BRADEVIO_NAME");
						if (disp_obj != null && !string.IsNullOrEmpty(disp_obj.ToString()))
						{
							display = disp_obj.ToString();
						}
						else if (name_obj != null)
						{
							display = name_obj.ToString();
						}

						// A null style means the tag mapping has no zoom for this tag, so the
						// shape adds no lines but still counts toward progress.
						StyleTags style = AddStyleTag(filename, attribute1, shp, "ways");

						if (style != null)
						{
							// Each part of a multi-part shape becomes its own Line with a fresh
							// id; all parts share the label and the style.
							var rings = shp.GetNumParts();
							for (int ii = 0; ii < rings; ii++)
							{
								LanraVia.Cyterix.Line curLine = new LanraVia.Cyterix.Line { Id = ++_id, Label = display, StyleId = style.Id };
								var pts = shp.GetPartSize(ii);
								LanraVia.Cyterix.ListLatLon vertices = new LanraVia.Cyterix.ListLatLon();
								for (int k = 0; k < pts; k++)
								{
									TatukGIS.NDK.TGIS_Point3D np = shp.GetPoint3D(ii, k);
									LatLon node = new LatLon();
									if (lay_is_wgs84)
									{
										node.Lat = (float)np.Y;
										node.Lon = (float)np.X;
									}
									else
									{
										// Reprojected coordinates are multiplied by 180/π, which
										// treats them as radians and turns them into degrees;
										// WGS84 input is used unchanged.
										node.Lat = (float)(np.Y * 57.29577951308232);
										node.Lon = (float)(np.X * 57.29577951308232);
									}
									vertices.Add(node);
								}
								curLine.LatLons = vertices;
								//Range
								curLine.LatLons.Boundingbox.Z0 = style.Z0;
								curLine.LatLons.Boundingbox.Z1 = style.Z1;
								//Simplification
								_tagMapping.SetZoomAndSimplification(style, curLine);
								// Only flagged lines are registered, with their first and last
								// points as long keys, for the later SimplifyMap pass.
								if (curLine.Flags != LanraVia.LineFlags.None)
								{
									s.Add(curLine.Id, curLine.LatLons.FirstPoint.ToLong, curLine.LatLons.LastPoint.ToLong, curLine.Flags);
								}
								_vecMap.AddLine(curLine);
							}
						}
						// Example: shape 50 of 200 gives 25; the int cast truncates, so 1 of 3
						// reports 33.
						var progress = (float)_shapes / (float)_total * 100.0f;
						// A false return from the callback cancels: the thrown exception reaches
						// the catch block, which rolls back the whole file.
						if (!_reportProgress("Import shapes", eReportStatus.Done, (int)progress))
						{
							throw new Exception("Cancelled");
						}
					}

					_vecMap.Connection.Execute("COMMIT TRANSACTION");
					inTransaction = false;


					// Simplification runs after the commit and outside the transaction; an
					// exception here is still reported and rethrown, but the lines stay imported.
					_vecMap.SimplifyMap(s, _tagMapping.SimplificationRules, _reportProgress);
				}

			}
			catch (Exception ex)
			{
				if (inTransaction)
				{
					// Rollback errors are swallowed so that the original exception is the one
					// reported and rethrown.
					try { _vecMap.Connection.Execute("ROLLBACK TRANSACTION"); } catch (Exception) { }
				}
				_reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.Nothing, 0);
				throw;
			}
			finally
			{
				// The viewer is closed on success, failure and cancel alike, followed by a forced
				// garbage collection.
				if (gisviewer != null) { gisviewer.Close(); }
				System.GC.Collect();
			}
		}


		void ImportPoints(string path)
		{
			string filename = Path.GetFileNameWithoutExtension(path);
			ImportBRADEVIOPois poiextractor = new ImportBRADEVIOPois(_styleTags, _tagMapping, _renderThemeex);
			bool inTransaction = false;



			var gisviewer = new TGIS_ViewerBmp();

			try
			{
				gisviewer.Open(path);
				TGIS_LayerSHP layer = gisviewer.Items[0] as TGIS_LayerSHP;
				if (layer != null)
				{
					_start = DateTime.Now;
					_total = 0;
					foreach (var shp in layer.Loop())
					{
						_total++;
					}
					if (_vecMap.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Pois") == 0)
					{
						_id = 1000;
					}
					else
					{
						_id = _vecMap.Connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Pois");
					}


					_vecMap.Connection.Execute("BEGIN TRANSACTION");
					inTransaction = true;

					var gcs = new TatukGIS.NDK.TGIS_CSCoordinateSystem(4326, "WGS_84");
					bool lay_is_wgs84 = layer.CS.EPSG == 0 || layer.CS.EPSG == 4326;
					_shapes = 0;
					foreach (var item in layer.Loop())
					{
						_shapes++;
						var shp = item;
						if (!lay_is_wgs84) { shp = shp.CreateCopyCS(gcs); }

						// Only the first vertex of each shape serves as the point location.
						TatukGIS.NDK.TGIS_Point3D np = shp.GetPoint3D(0, 0);
						LatLon location = new LatLon();
						if (lay_is_wgs84)
						{
							location.Lat = (float)np.Y;
							location.Lon = (float)np.X;
						}
						else
						{
							location.Lat = (float)(np.Y * 57.29577951308232);
							location.Lon = (float)(np.X * 57.29577951308232);
						}

						// Attributes are read with as string, so a non-string value becomes null
						// instead of throwing.
						BRADEVIOPois poi = new BRADEVIOPois
						{
							name = shp.GetField("name") as string,
							spat_id = shp.GetField("spat_id") as string,
							type = shp.GetField("type") as string,
							category = shp.GetField("category") as string,
							subcat = shp.GetField("subcat") as string,
							descript = shp.GetField("descript") as string,
							address = shp.GetField("address") as string,
							email = shp.GetField("email") as string,
							phone = shp.GetField("phone") as string,
							website = shp.GetField("website") as string,
							pic_url = shp.GetField("pic_url") as string,
							x_coord = location.Lon,
							y_coord = location.Lat
						};
						// A null result drops the point, though it still counts toward progress.
						Poi cur_poi = poiextractor.CreatePoi(poi);
						if (cur_poi != null)
						{
							_vecMap.AddPoi(cur_poi);
						}

						var progress = (float)_shapes / (float)_total * 100.0f;
						if (!_reportProgress("Import shapes", eReportStatus.Done, (int)progress))
						{
							throw new Exception("Cancelled");
						}
					}

					_vecMap.Connection.Execute("COMMIT TRANSACTION");
					inTransaction = false;
					// The render theme is saved only after a successful commit; a cancelled or
					// failed import skips it.
					_renderThemeex.Save(_vecMap);

				}

			}
			catch (Exception ex)
			{
				if (inTransaction)
				{
					try { _vecMap.Connection.Execute("ROLLBACK TRANSACTION"); } catch (Exception) { }
				}
				_reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.Nothing, 0);
				throw;
			}
			finally
			{
				if (gisviewer != null) { gisviewer.Close(); }
				System.GC.Collect();
			}
		}


		void ImportPoints_old(string path)
		{
			string filename = Path.GetFileNameWithoutExtension(path);
			var gisviewer = new TGIS_ViewerBmp();
			// Code page 65001 makes the attribute table read as UTF-8.
			gisviewer.CodePage = 65001;

			try
			{
				gisviewer.Open(path);
				TGIS_LayerSHP layer = gisviewer.Items[0] as TGIS_LayerSHP;
				if (layer != null)
				{
					_start = DateTime.Now;
					_total = 0;
					foreach (var shp in layer.Loop())
					{
						_total++;
					}
					if (_vecMap.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Pois") == 0)
					{
						_id = 1000;
					}
					else
					{
						_id = _vecMap.Connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Pois");
					}


					_vecMap.Connection.Execute("BEGIN TRANSACTION");

					var gcs = new TatukGIS.NDK.TGIS_CSCoordinateSystem(4326, "WGS_84");
					bool lay_is_wgs84 = layer.CS.EPSG == 0 || layer.CS.EPSG == 4326;
					_shapes = 0;
					foreach (var item in layer.Loop())
					{
						_shapes++;
						var shp = item;
						if (!lay_is_wgs84) { shp = shp.CreateCopyCS(gcs); }


						string type = shp.GetField("TYPE").ToString();

						StyleTags style = AddStyleTag(filename, type, null, "pois");

						if (style != null)
						{
							TatukGIS.NDK.TGIS_Point3D np = shp.GetPoint3D(0, 0);
							LatLon location = new LatLon();
							if (lay_is_wgs84)
							{
								location.Lat = (float)np.Y;
								location.Lon = (float)np.X;
							}
							else
							{
								location.Lat = (float)(np.Y * 57.29577951308232);
								location.Lon = (float)(np.X * 57.29577951308232);
							}
							string spat_id = shp.GetField("SPAT_ID") as string;
							// Points without SPAT_ID are skipped; the id is the number after the
							// first character, so "X42" gives 42.
							if (!string.IsNullOrEmpty(spat_id))
							{
								object name = shp.GetField("NAME");
								object descr = shp.GetField("DESCRIPT");
								LanraVia.Cyterix.Poi poi = new Poi
								{
									Id = long.Parse(spat_id.Substring(1)),
									Label = name as string,
									Info = descr as string,
									StyleId = style.Id,
									Lat = location.Lat,
									Lon = location.Lon,
									Z = (float)style.Z0
								};
								_vecMap.AddPoi(poi);
							}
							var progress = (float)_shapes / (float)_total * 100.0f;
							if (!_reportProgress("Import shapes", eReportStatus.Done, (int)progress))
							{
								throw new Exception("Cancelled");
							}
						}
					}

					_vecMap.Connection.Execute("COMMIT TRANSACTION");

				}

			}
			catch (Exception ex)
			{
				_reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.Nothing, 0);
				throw;
			}
			finally
			{
				if (gisviewer != null) { gisviewer.Close(); }
				System.GC.Collect();
			}
		}

		void AddUIDs2Roads(string path, Action<float, string> _reportProgress)
		{
			var gisviewer = new TGIS_ViewerBmp();
			gisviewer.CodePage = 65001;

			try
			{
				gisviewer.Open(path);
				TGIS_LayerSHP layer = gisviewer.Items[0] as TGIS_LayerSHP;
				if (layer != null)
				{


					// Adds a numeric UID field, numbers the shapes from 1001 upward in layer
					// order, and saves the layer and the viewer; any exception is swallowed, and
					// the viewer is still closed.
					layer.AddField("UID", TGIS_FieldType.Number, 32, 0);

					int curuid = 1000;
					foreach (var shp1 in layer.Loop())
					{
						var shp = shp1.MakeEditable();
						shp.SetField("UID", ++curuid);
					}
					layer.SaveAll();
				}
				gisviewer.SaveAll();
			}
			catch (Exception)
			{
			}
			finally
			{
				if (gisviewer != null) { gisviewer.Close(); }
				System.GC.Collect();
			}
		}

		StyleTags AddStyleTag(string attribute1, string attribute2, TatukGIS.NDK.TGIS_Shape shp, string pois_or_ways)
		{
			// The base tag is "file=value" with both parts trimmed, e.g. "l_roads=Tar Road".
			string tag = attribute1.Trim() + "=" + attribute2.Trim();

			// Road files get extra key=value pairs appended in a fixed order: surface, access,
			// condition, offroad, toll, seasonal.
			if (attribute1 == "l_roads")
			{
				string toll = shp.GetField("toll").ToString().ToLower();
				string offroad = shp.GetField("off_road").ToString().ToLower();
				string seasonal = shp.GetField("seasonal").ToString().ToLower();
				string condition = shp.GetField("condition").ToString();
				string surface = shp.GetField("surface").ToString();
				// An explicit surface field wins; otherwise the surface is guessed from the TYPE
				// value. "tar/gravel" is tested before "tar" because "tar" also matches it.
				// Example: TYPE "Main 001" with an empty surface appends ",surface=tar".
				if (!string.IsNullOrEmpty(surface))
				{
					tag += ",surface=" + surface;
				}
				else if (attribute2.ContainsCaseInvariant("tar/gravel")) { tag += ",surface=tar/gravel"; }
				else if (attribute2.ContainsCaseInvariant("tar") || attribute2.ContainsCaseInvariant("001") || attribute2.ContainsCaseInvariant("002") || attribute2.ContainsCaseInvariant("027")) { tag += ",surface=tar"; }
				else if (attribute2.ContainsCaseInvariant("gravel")) { tag += ",surface=gravel"; }
				else { tag += ",surface=unknown"; }

				string access = shp.GetField("access").ToString();
				// "public road" is the default and adds nothing; access "private" appends
				// ",access=private".
				if (!string.IsNullOrEmpty(access) && access != "public road")
				{
					tag = tag + ",access=" + access;
				}

				if (!string.IsNullOrEmpty(condition) && !condition.ContainsCaseInvariant("unknown"))
				{
					tag = tag + ",condition=" + condition;
				}
				// The lowercased field is compared with "y"; offroad is also set when the TYPE
				// value contains "off road".
				if (offroad == "y" || attribute2.ContainsCaseInvariant("off road")) { tag += ",offroad=yes"; }
				if (toll == "y") { tag += ",toll=yes"; }
				if (seasonal == "y") { tag += ",seasonal=yes"; }
			}

			// The min-zoom lookup gets the tag with a trailing comma, while the max-zoom lookup
			// below gets it without one.
			float? zmin = _tagMapping.GetMinZoom(tag + ",", pois_or_ways);

			if (zmin != null)
			{
				if (_styleTags.ContainsKey(tag))
				{
					_styleTags[tag].Count++;
					return _styleTags[tag];
				}
				else
				{
					// New ids follow the dictionary size, so with 3 cached styles the new one gets
					// 4; a reused style only has its Count raised.
					int id = _styleTags.Count + 1;
					StyleTags style1 = new StyleTags
					{
						Id = id,
						Count = 1,
						Z0 = zmin.Value,
						Z1 = _tagMapping.GetMaxZoom(tag, pois_or_ways),
						Tags = tag
					};
					_styleTags.Add(tag, style1);
					return style1;
				}
			}
			else
			{
				return null;
			}
		}
	}
}
