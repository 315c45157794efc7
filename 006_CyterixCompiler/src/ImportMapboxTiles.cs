/*
 * Copies every tile of an MBTiles SQLite file into the vector map's Tiles table as bitmap tiles
 * under one fixed style. Import stores the progress callback and passes the path to ImportPoints.
 * ImportPoints opens the source through MapBoxTileManager, counts its tiles for the progress
 * percentage, registers the style, then writes all tiles inside one transaction. Cancellation
 * through the callback, or any error, rolls that transaction back and rethrows.
 */
using LanraVia;
using LanraVia.Cyterix;
using LanraVia.Tiles;
using System;
using System.Collections.Generic;
using System.Threading;
using SQLite;

namespace CyterixCompiler
{
	public class ImportMapboxTiles : IProjectImporter
	{
		DateTime _start;
		int _total;
		int _shapes;

		long _id;

		VectorMap _vecMap;

		Dictionary<string, StyleTags> _styleTags = null;
		ReportProgressDelegate _reportProgress;

		public ImportMapboxTiles(Dictionary<string, StyleTags> styletags, VectorMap vecmap)
		{
			_vecMap = vecmap;
			_styleTags = styletags;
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

			// 20210512 - privremen hardcoding for mabox tiles
			ImportPoints(file);
		}

		void ImportPoints(string path)
		{
			MapBoxTileManager mbtm = null;
			bool inTransaction = false;
			try
			{
				_start = DateTime.Now;
				_shapes = 0;

				SQLiteConnectionEx mbtiles = new SQLiteConnectionEx(path, true);
				mbtm = new MapBoxTileManager(null, mbtiles, _reportProgress);

				_total = mbtm.GetTilesCount();

				// New ids continue after the highest existing tile Id. An empty table starts at
				// 1000, so the first tile gets 1001 through the pre-increment below.
				if (_vecMap.Connection.ExecuteScalar<Int64>("SELECT COUNT(*) FROM Tiles") == 0)
					_id = 1000;
				else
					_id = _vecMap.Connection.ExecuteScalar<Int64>("SELECT MAX(Id) FROM Tiles");

				StyleTags sd = AddStyleTag();

				_vecMap.Connection.Execute("BEGIN TRANSACTION");
				inTransaction = true;

				foreach (MapBoxTile mbt in mbtm.GetAllTiles())
				{
					_shapes++;

					//http://wiki.openstreetmap.org/wiki/TMS#The_y_coordinate
					int tile_row = mbtm.InvertY(mbt.tile_row, mbt.zoom_level);

					WebTile wt = new WebTile(mbt.zoom_level, mbt.tile_column, tile_row);
					wt.RecalcBounds();

					// The zoom range spans half a level each way, so a zoom 5 tile covers 4.5 to
					// 5.5. GetTile is waited on synchronously through .Result.
					Tile t = new Tile()
					{
						Id = ++_id,
						Bitmap = mbtm.GetTile(wt.X, wt.Y, wt.Z, CancellationToken.None, false).Result,
						StyleId = sd.Id,
						Boundingbox = new BoundingBox() { X0 = (float)wt.West, X1 = (float)wt.East, Y0 = (float)wt.South, Y1 = (float)wt.North, Z0 = wt.Z - 0.5f, Z1 = wt.Z + 0.5f },
						Left = (float)wt.West,
						Right = (float)wt.East,
						Bottom = (float)wt.South,
						Top = (float)wt.North
					};

					// Tiles without a bitmap are not stored, but they still count towards _shapes
					// and progress.
					if (t.Bitmap != null)
					{
						sd.Count++;
						_vecMap.AddTile(t);
					}

					// Progress is measured per source tile, so 250 of 1000 gives 25. A false
					// return from the callback aborts through the catch block.
					float percent = (float)_shapes / (float)_total * 100;
					if (!_reportProgress("Import tiles", eReportStatus.progress, (int)percent))
						throw new Exception("Cancelled");
				}

				_vecMap.Connection.Execute("COMMIT TRANSACTION");
				inTransaction = false;
			}
			catch (Exception ex)
			{
				if (inTransaction)
				{
					try { _vecMap.Connection.Execute("ROLLBACK TRANSACTION"); }
					catch { }
				}
				_reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.error, 0);
				throw;
			}
			finally
			{
				if (mbtm != null)
					mbtm.Dispose();

				GC.Collect();
			}
		}

		StyleTags AddStyleTag()
		{
			// The style is keyed only by projection, gets the fixed Id 100000 and a zoom range of
			// 0 to 18, and does not go through the tag mapping. It is stored in the shared
			// dictionary under the key onlythisone.
			string tags = "projection=EPSG:3857";

			// ne ubacuj u _tagmapping

			// 20210216 - bitna je samo projekcija, ostalo može stajati na default
			StyleTags st = new StyleTags()
			{
				Id = 100000,
				Count = 1,
				Z0 = 0,
				Z1 = 18,
				Tags = tags
			};

			// fiktivno ubacujem StyleTags u _styleTags kao bi zapisao u SQLite
			_styleTags.Add("onlythisone", st);

			return st;
		}
	}
}
