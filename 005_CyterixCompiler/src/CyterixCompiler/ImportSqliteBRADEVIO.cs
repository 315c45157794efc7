/*
 * Imports POI rows from a SQLite file into the map's Pois table, acting only when the file is
 * named poi_fixed, case-insensitively. ImportPoints reads all rows of the poi_fixed table as
 * BRADEVIOPois. Inside one transaction it builds for each row a tag from type, category and
 * subcategory, plus an optional icon taken from pic_url, which is also registered with the render
 * theme. AddStyleTag turns that tag into a "points=..." style through the tag mapping, and rows
 * with a style and a spat_id become Pois. The render theme is saved after the commit, once all
 * icons have been registered.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using LanraVia.Db;
using LanraVia.Cyterix;
using LanraVia.Geo;
using LanraVia;
using LanraVia.Db.New.SQLite;

namespace CyterixCompiler
{
	// This one reads POIs from a file
	public class ImportSqliteBRADEVIO : IProjectImporter
	{
		DateTime _start;
		int _total;
		int _shapes;
		long _id;

		VectorMap _vecMap;
		Dictionary<string, StyleTags> _styleTags;
		TagMappingEx _tagMapping;
		RenderThemeEx _renderThemeex;
		ReportProgressDelegate _reportProgress;


		public ImportSqliteBRADEVIO(Dictionary<string, StyleTags> styletags, VectorMap vecmap, TagMappingEx tagmapping, RenderThemeEx renderthemeex)
		{
			_vecMap = vecmap;
			_styleTags = styletags;
			_tagMapping = tagmapping;
			_renderThemeex = renderthemeex;
		}

		public string Summary
		{
			get { return String.Format("Done in time {0}, Shapes {1}", Units.ToStringDuration(DateTime.Now - _start), _shapes.ToString("0,0")); }
		}

		public void Import(string file, ReportProgressDelegate _reportProgress)
		{
			this._reportProgress = _reportProgress;
			if (Path.GetFileNameWithoutExtension(file).Equals("poi_fixed", StringComparison.CurrentCultureIgnoreCase))
			{
				ImportPoints(file);
			}

		}

		void ImportPoints(string path)
		{
			SQLiteConnection connection = null;
			bool inTransaction = false;
			try
			{
				connection = new SQLiteConnection(path, false);

				_start = DateTime.Now;
				_total = (int)connection.ExecuteScalar<long>("SELECT COUNT(*) FROM poi_fixed");

				var pois = connection.Query<BRADEVIOPois>("SELECT * FROM poi_fixed");


					// Get max ID

					if (_vecMap.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Pois") == 0)
						_id = 1000;
					else
						_id = _vecMap.Connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Pois");


					_vecMap.Connection.Execute("BEGIN TRANSACTION");
					inTransaction = true;

					_shapes = 0;
					foreach (var shape in pois)
					{
						_shapes++;

						// E.g. type "A", category "B" and subcat "C" give "A_B_C".
						var tags = shape.type + "_" + shape.category + "_" + shape.subcat;
						var p = Path.GetFileName(shape.pic_url);

						if (!String.IsNullOrEmpty(p))
						{
							// A numeric or empty suffix after the last underscore is cut off,
							// keeping any extension: "hotel_12.png" and "hotel_.png" become
							// "hotel.png", "icon_3" becomes "icon", and "bar_red.png" stays as is.
							if (p.Contains("_"))
							{
								int i = p.LastIndexOf('_');
								int j = p.LastIndexOf('.');
								if (j < i)
									j = p.Length;
								int dum;
								if (Int32.TryParse(p.Substring(i + 1, j - i - 1), out dum) || j == i + 1)
									p = p.Remove(i, j - i);
							}
							// The tag then reads e.g. "A_B_C, icon=hotel.png", and AddStyleTag
							// turns it into "points=A_B_C, icon=hotel.png".
							tags += ", icon=" + p;
							_renderThemeex.AddIcon(p);
						}

						var st = AddStyleTag("points", tags, 0, 0, "pois");
						if (st != null)
						{
							LatLon coordinate = new LatLon() { Lat = shape.y_coord, Lon = shape.x_coord };

							// Rows without spat_id still count toward their style and progress but
							// add no Poi.
							if (!String.IsNullOrEmpty(shape.spat_id))
							{
								// The Id is spat_id without its first character, e.g. "P123" gives
								// 123; a remainder that is not an integer throws, which rolls the
								// import back. Info appends address, email, phone and website as
								// "key=value" lines only when they are non-empty.
								var poi = new Poi()
								{
									Id = int.Parse(shape.spat_id.Substring(1)),
									Label = shape.name,
									Info = shape.descript + (String.IsNullOrEmpty(shape.address) ? "" : Environment.NewLine + "address=" + shape.address) + (String.IsNullOrEmpty(shape.email) ? "" : Environment.NewLine + "email=" + shape.email) + (String.IsNullOrEmpty(shape.phone) ? "" : Environment.NewLine + "phone=" + shape.phone) + (String.IsNullOrEmpty(shape.website) ? "" : Environment.NewLine + "website=" + shape.website),
									StyleId = st.Id,
									Lat = coordinate.Lat,
									Lon = coordinate.Lon,
									Z = st.Z0
								};

								_vecMap.AddPoi(poi);
							}
							var progr = ((float)_shapes / (float)_total) * 100f;

							if (!this._reportProgress("Import shapes", eReportStatus.Progress, (int)progr))
								throw new Exception("Cancelled");
						}
					}

					_vecMap.Connection.Execute("COMMIT TRANSACTION");
					inTransaction = false;
					_renderThemeex.Save(_vecMap);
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
				if (connection != null)
					connection.Dispose();
				GC.Collect();
			}
		}

		string MakeTags(string attribute1, string attribute2, int roadclass, int speedclass)
		{
			return attribute1.Trim() + "=" + attribute2.Trim();
		}

		/// <summary>
		/// Returns null when the tag mapping has no minimum zoom. Otherwise it counts the use on an
		/// existing entry, or adds a new one with Id set to the dictionary size plus one.
		/// </summary>
		StyleTags AddStyleTag(string attribute1, string attribute2, int roadclass, int speedclass, string pois_or_ways)
		{
			var tags = MakeTags(attribute1, attribute2, roadclass, speedclass);

			// Check defaultmapping

			var z = _tagMapping.GetMinZoom(tags, pois_or_ways);
			if (z.HasValue)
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
			else
			{
				return null;
			}
		}


		/// <summary>
		/// One row of poi_fixed; x_coord is used as longitude and y_coord as latitude.
		/// </summary>
		class BRADEVIOPois
		{
			public string name { get; set; }
			public string spat_id { get; set; }
			public string type { get; set; }
			public string category { get; set; }
			public string subcat { get; set; }
			public float x_coord { get; set; }
			public float y_coord { get; set; }
			public string descript { get; set; }
			public string address { get; set; }
			public string email { get; set; }
			public string phone { get; set; }
			public string website { get; set; }
			public string pic_url { get; set; }
		}
	}

	
}
