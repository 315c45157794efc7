/*
 * Reads the first layer of one shapefile and writes its shapes into the vector map database. The
 * file name decides whether shapes go to Lines or to Pois. Both paths count the shapes in a first
 * pass so progress can be shown as a percentage, then seed ids from the target table and insert
 * every mapped shape inside one transaction. That transaction is rolled back on any exception. A
 * shape is kept only if AddStyleTag finds a minimum zoom for its "filename=TYPE" key, and that
 * call also registers or counts the style in the caller's shared dictionary. The timing and count
 * fields are reset for each file, so Summary reports on the last import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Cyterix;
using TatukGIS.NDK;

namespace CyterixCompiler
	{
	/// <summary>
	/// Imports BRADEVIO shapefiles into the vector map. The file name picks the kind: "l_" or "a_"
	/// prefixes are read as lines, "points" as POIs, and any other file is ignored.
	/// </summary>
	public class ImportShpBRADEVIO : IProjectImporter
		{

		/// <summary>
		/// Set when a layer opens. Summary measures from here to the moment it is read, not to the
		/// end of the import.
		/// </summary>
		DateTime _start;
		int _total;
		int _shapes;
		/// <summary>
		/// Last line id handed out. Lines take ++_id, so an empty Lines table gives 1001 as the
		/// first id; otherwise the first id is MAX(Id)+1.
		/// </summary>
		long _id;
		readonly VectorMap _vecMap;
		/// <summary>
		/// Held by reference from the caller, which sees every style added or counted here.
		/// </summary>
		readonly Dictionary<string, StyleTags> _styleTags;
		readonly TagMappingEx _tagMapping;
		ReportProgressDelegate _reportProgress;

		#region IProjectImporter realization

		public ImportShpBRADEVIO(Dictionary<string, StyleTags> styletags, VectorMap vecmap, TagMappingEx tagmapping)
			{
				_vecMap = vecmap;
				_styleTags = styletags;
				_tagMapping = tagmapping;
			}

		public string Summary
			{
				get
				{
					return string.Format("Done in time {0}, Shapes {1}",
						LanraVia.Geo.Units.ToStringDuration(DateTime.Now - _start),
						_shapes.ToString("0,0"));
				}
			}

		/// <summary>
		/// The parameter shadows the field, hence the this-qualified store that the helper methods
		/// later read. Prefixes match case-insensitively, so "L_Roads" goes to lines and
		/// "Points_Bus" goes to POIs.
		/// </summary>
		public void Import(string file, ReportProgressDelegate _reportProgress)
			{
				this._reportProgress = _reportProgress;
				string filename = Path.GetFileNameWithoutExtension(file);

				if (filename.StartsWith("l_", StringComparison.CurrentCultureIgnoreCase) ||
					filename.StartsWith("a_", StringComparison.CurrentCultureIgnoreCase))
					{
						ImportLines(file);
						return;
					}

				if (filename.StartsWith("points", StringComparison.CurrentCultureIgnoreCase))
					{
						ImportPoints(file);
						return;
					}
			}


		#endregion

		void ImportLines(string path)
			{
				string filenametag = Path.GetFileNameWithoutExtension(path);

				TGIS_ViewerBmp ViewerMap = new TGIS_ViewerBmp();
				bool transactionOpen = false;
				try
					{
						ViewerMap.Open(path);
						// Only the first layer is read. A layer that is not a shapefile layer
						// returns early, and the finally block still closes the viewer.
						TGIS_LayerSHP L = ViewerMap.Items[0] as TGIS_LayerSHP;
						if (L == null)
							return;

						_start = DateTime.Now;
						_total = 0;
						//get total shapes
						foreach (TGIS_Shape shape in L.Loop())
							{
								_total++;
							}

						if (_vecMap.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Lines") == 0)
							{
								_id = 1000;
							}
						else
							{
								_id = _vecMap.Connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Lines");
							}

						// Collects only lines whose mapping set nonzero Flags, together with their
						// end points, for SimplifyMap after the commit.
						SimplifacionIDs SImplifIds = new SimplifacionIDs();

						//transaction for faster
						_vecMap.Connection.Execute("BEGIN TRANSACTION");
						transactionOpen = true;
						TGIS_CSCoordinateSystem WGS84 = new TGIS_CSCoordinateSystem(4326, "WGS_84");
						// An EPSG code of 0 is treated as already being latitude/longitude, so
						// those shapes are not reprojected and their coordinates are not scaled.
						bool fromWGS84 =
							L.CS.EPSG == 0 || L.CS.EPSG == 4326;

						//read shp
						_shapes = 0;
						foreach (TGIS_Shape shape in L.Loop())
							{
								_shapes++;
								TGIS_Shape pnt = shape;
								if (!fromWGS84)
									pnt = shape.CreateCopyCS(WGS84);

								//fields
								if (_shapes < 10)
									{
										for (int i = 0; i < pnt.Layer.Fields.Count; i++)
											{
												string field = pnt.Layer.FieldInfo(i).Name;
												string t1 = (pnt.GetField(field)).ToString();
											}
									}
								// A missing TYPE field falls back to the file name, giving keys
								// such as "l_roads=l_roads". With TYPE "primary" the key is
								// "l_roads=primary".
								object keyObj = pnt.GetField("TYPE");
								string key;
								if (keyObj == null)
									key = filenametag;
								else
									key = keyObj.ToString();



								string display_name = string.Empty;
								object display = pnt.GetField("DISPLAY");
								object bradevio_name = pnt.GetField("BRADEVIO_NAME");
								// DISPLAY wins when it is non-empty. BRADEVIO_NAME is used only as a
								// fallback, and with neither the label stays empty.
								if (display != null && !string.IsNullOrEmpty(display.ToString()))
									display_name = display.ToString();
								else if (bradevio_name != null)
									display_name = bradevio_name.ToString();


									{
										// Both are passed as zero and MakeTags ignores them, so
										// they never change the style key.
										int speedclass = 0;
										int roadclass = 0;

										// A null tag means the mapping has no minimum zoom for
										// this key. The shape is then skipped, and no progress is
										// reported for it.
										StyleTags tag = AddStyleTag(filenametag, key, roadclass, speedclass, "ways");
										if (tag != null)
											{
												// Each part of a multipart shape becomes its own
												// Line with a fresh id, sharing the label and style.
												for (int part = 0; part < pnt.GetNumParts(); part++)
													{
														Line l = new Line()
														{
															Id = ++_id,
															Label = display_name,
															StyleId = tag.Id
														};
														ListLatLon latlons = new ListLatLon();
														for (int i = 0; i < pnt.GetPartSize(part); i++)
															{
																TGIS_Point3D p = pnt.GetPoint3D(part, i);
																LatLon loc = new LatLon();
																if (fromWGS84)
																	{
																		// Shapefile X is longitude and Y is latitude, hence
																		// the swap.
																		loc.Lat = (float)p.Y;
																		loc.Lon = (float)p.X;
																	}
																else
																	{
																		loc.Lat = (float)(p.Y * 57.29577951308232);
																		loc.Lon = (float)(p.X * 57.29577951308232);
																	}

																latlons.Add(loc);
															}

														l.LatLons = latlons;

														// The mapping may set l.Flags, and only flagged
														// lines are remembered for simplification.
														_tagMapping.SetZoomAndSimplification(tag, l);
														if (l.Flags != 0)
															{
																SImplifIds.Add(l.Id, latlons.FirstPoint.ToLong, latlons.LastPoint.ToLong, l.Flags);
															}

														_vecMap.AddLine(l);
													}

												// For example, shape 50 of 200 gives 25. A false
												// return throws "Cancelled", which the catch turns
												// into a rollback.
												float perc = _shapes / (float)_total * 100f;
												if (!_reportProgress("Import shapes", eReportStatus.IMPORTANT_INFO, (int)perc))
													throw new Exception("Cancelled");
											}
									}
							}

						// SimplifyMap runs after the commit, so an exception there no longer rolls
						// back the inserted lines.
						_vecMap.Connection.Execute("COMMIT TRANSACTION");
						transactionOpen = false;

						_vecMap.SimplifyMap(SImplifIds, _tagMapping.SimplificationRules, _reportProgress);
					}
				catch (Exception ex)
					{
						if (transactionOpen)
							_vecMap.Connection.Execute("ROLLBACK TRANSACTION");
						// The error is reported before being rethrown to the caller.
						_reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.NONE);
						throw;
					}
				finally
					{
						// Runs on early return and on failure too, so the shapefile is released in
						// every case.
						if (ViewerMap != null)
							ViewerMap.Close();
						GC.Collect();
					}
			}

		void ImportPoints(string path)
			{
				string filenametag = Path.GetFileNameWithoutExtension(path);

				TGIS_ViewerBmp ViewerMap = new TGIS_ViewerBmp();
				// Attribute text is read as UTF-8 here, while the line import keeps the viewer's
				// default code page.
				ViewerMap.CodePage = System.Text.Encoding.UTF8.CodePage;
				bool transactionOpen = false;
				try
					{
						ViewerMap.Open(path);
						TGIS_LayerSHP L = ViewerMap.Items[0] as TGIS_LayerSHP;
						if (L == null)
							return;

						_start = DateTime.Now;
						_total = 0;
						//get total shapes
						foreach (TGIS_Shape shape in L.Loop())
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

						//transaction for faster
						_vecMap.Connection.Execute("BEGIN TRANSACTION");
						transactionOpen = true;
						TGIS_CSCoordinateSystem WGS84 = new TGIS_CSCoordinateSystem(4326, "WGS_84");
						bool fromWGS84 = L.CS.EPSG == 0 || L.CS.EPSG == 4326;

						//read shp
						_shapes = 0;
						foreach (TGIS_Shape shape in L.Loop())
							{
								_shapes++;
								TGIS_Shape pnt = shape;
								if (!fromWGS84)
									pnt = shape.CreateCopyCS(WGS84);

								//fields
								object keyObj = pnt.GetField("TYPE");
								string key = keyObj == null ? filenametag : keyObj.ToString();

								StyleTags tag;
								// Points are looked up under the "ways" kind as well, so they need
								// an entry in the same mapping as lines.
								tag = AddStyleTag(filenametag, key, 0, 0, "ways");
								if (tag != null)
									{
										// Only the first vertex of the first part is used as the
										// POI position.
										TGIS_Point3D p = pnt.GetPoint3D(0, 0);
										LatLon loc = new LatLon();
										if (fromWGS84)
											{
												loc.Lat = (float)p.Y;
												loc.Lon = (float)p.X;
											}
										else
											{
												loc.Lat = (float)(p.Y * 57.29577951308232);
												loc.Lon = (float)(p.X * 57.29577951308232);
											}

										object spat_id = pnt.GetField("SPAT_ID");
										// Shapes whose SPAT_ID is missing, empty or not a string
										// are skipped, but they still count toward progress.
										if (!string.IsNullOrEmpty(spat_id as string))
											{
												object name = pnt.GetField("NAME");
												object descr = pnt.GetField("DESCRIPT");
												// The id is SPAT_ID without its first character, so
												// "P123" becomes 123. A non-numeric remainder makes
												// int.Parse throw, and the whole file is rolled
												// back. Name and description fields that are not
												// strings end up null.
												Poi poi = new Poi()
												{
													Id = int.Parse(spat_id.ToString().Substring(1)),
													Label = name as string,
													Info = descr as string,
													StyleId = tag.Id,
													Lat = loc.Lat,
													Lon = loc.Lon,
													Z = (float)tag.Z0
												};

												_vecMap.AddPoi(poi);
											}

										float perc = _shapes / (float)_total * 100f;
										if (!_reportProgress("Import shapes", eReportStatus.IMPORTANT_INFO, (int)perc))
											throw new Exception("Cancelled");
									}
							}

						_vecMap.Connection.Execute("COMMIT TRANSACTION");
						transactionOpen = false;


					}
				catch (Exception ex)
					{
						if (transactionOpen)
							_vecMap.Connection.Execute("ROLLBACK TRANSACTION");
						_reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.NONE);
						throw;
					}
				finally
					{
						if (ViewerMap != null)
							ViewerMap.Close();
						GC.Collect();
					}
			}

		/// <summary>
		/// Adds a 32-character UID text field and numbers the shapes from 1001 upward, saving the
		/// layer in place. Any exception is swallowed and the method simply returns.
		/// </summary>
		void AddUIDs2Roads(string path, Action<float, string> _reportProgress)
			{
				TGIS_ViewerBmp ViewerMap = new TGIS_ViewerBmp();
				ViewerMap.CodePage = System.Text.Encoding.UTF8.CodePage;
				try
					{
						ViewerMap.Open(path);
						TGIS_LayerSHP L = ViewerMap.Items[0] as TGIS_LayerSHP;
						if (L == null)
							return;
						L.AddField("UID", TGIS_FieldType.String, 32, 0);

						int i = 1000;
						foreach (TGIS_Shape sh in L.Loop())
							{
								sh.MakeEditable().SetField("UID", ++i);
							}

						L.SaveAll();
						ViewerMap.SaveAll();
					}
				catch (Exception)
					{
						return;
					}
				finally
					{
						if (ViewerMap != null)
							ViewerMap.Close();
						GC.Collect();
					}
			}

		/// <summary>
		/// Only the two attributes form the key, trimmed and joined by "=", so " l_roads " and
		/// "primary " give "l_roads=primary".
		/// </summary>
		string MakeTags(string attribute1, string attribute2, int roadclass, int speedclass)
			{
				return attribute1.Trim() + "=" + attribute2.Trim();
			}
		/// <summary>
		/// Returns null for keys without a minimum zoom. A known key has its Count raised and is
		/// returned. A new key gets Id = dictionary count + 1, so styles are numbered 1, 2, 3 in
		/// the order first seen, as long as this is the only writer to the dictionary.
		/// </summary>
		StyleTags AddStyleTag(string attribute1, string attribute2, int roadclass, int speedclass, string pois_or_ways)
			{
				//unqiue key for dictionary
				string st = MakeTags(attribute1, attribute2, roadclass, speedclass);

				float? minzoom = _tagMapping.GetMinZoom(st, pois_or_ways);
				if (minzoom == null)
					return null;           //unsupported tag, nothing to do


				if (_styleTags.ContainsKey(st))
					{
						_styleTags[st].Count++;
						return _styleTags[st];
					}

				int i = _styleTags.Count + 1;

				StyleTags t = new StyleTags()
				{
					Id = i,
					Count = 1,
					Z0 = (float)minzoom,
					Z1 = (float)_tagMapping.GetMaxZoom(st, pois_or_ways),
					Tags = st,
				};
				_styleTags.Add(st, t);
				return t;
			}
		}
	}
