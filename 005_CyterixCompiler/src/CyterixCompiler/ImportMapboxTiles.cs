/*
 * Copies every tile of an MBTiles SQLite file into the map's Tiles table, all under one style tag,
 * inside a single transaction. Import stores the progress callback and runs ImportPoints.
 * ImportPoints counts the source tiles for progress and continues Ids after the current maximum.
 * It turns each stored row into a WebTile via InvertY and adds it with its geographic bounds. A
 * false return from the callback throws, which rolls the transaction back and rethrows. Summary
 * reads _start and _shapes, which only ImportPoints sets.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LanraVia.Db;
using LanraVia.Cyterix;
using LanraVia.Geo;
using LanraVia;
using LanraVia.Tiles;
using LanraVia.Shared;
using LanraVia.Db.New.SQLite;

namespace CyterixCompiler
{
	// This one reads tiles from a file
	public class ImportMapboxTiles : IProjectImporter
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


		public ImportMapboxTiles(Dictionary<string, StyleTags> styletags, VectorMap vecmap, TagMappingEx tagmapping, RenderThemeEx renderthemeex)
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

		public void Import(string file, ReportProgressDelegate reportprogress)
		{
			_reportProgress = reportprogress;
			ImportPoints(file);
		}

		void ImportPoints(string path)
		{
			MapBoxTileManager tmm = null;
			bool inTransaction = false;
			try
			{
				_start = DateTime.Now;
				_shapes = 0;
				var connection = new SQLiteConnection(path, false);
				tmm = new MapBoxTileManager(null, connection, _reportProgress);

				_total = tmm.GetTilesCount();

				// Get max ID
				if (_vecMap.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Tiles") == 0)
					_id = 1000;
				else
					_id = _vecMap.Connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Tiles");


				// AddStyleTag uses Dictionary.Add under a fixed key, so a second MBTiles import
				// into the same shared dictionary throws.
				var st = AddStyleTag();

				// Start updates
				_vecMap.Connection.Execute("BEGIN TRANSACTION");
				inTransaction = true;

				foreach (var tile in tmm.GetAllTiles())
				{
					_shapes++;

					var y = tmm.InvertY(tile.tile_row, tile.zoom_level);

					var tile2 = new WebTile(tile.zoom_level, tile.tile_column, y);
					tile2.RecalcBounds();

					// The zoom range spans half a level either side, e.g. a zoom 10 tile gets Z0
					// 9.5 and Z1 10.5.
					var ti = new Tile()
					{
						Id = ++_id,
						Bitmap = tmm.GetTile(tile2.X, tile2.Y, tile2.Z).Result,
						StyleId = st.Id,
						Boundingbox = new BoundingBox() { X0 = (float)tile2.West, X1 = (float)tile2.East, Y0 = (float)tile2.South, Y1 = (float)tile2.North, Z0 = tile2.Z - 0.5f, Z1 = tile2.Z + 0.5f },
						Left = (float)tile2.West, Right = (float)tile2.East, Bottom = (float)tile2.South, Top = (float)tile2.North
					};
					// Tiles whose GetTile result is null still use up an Id and count toward
					// progress, but are not stored.
					if (ti.Bitmap != null)
					{
						st.Count++;
						_vecMap.AddTile(ti);
					}
					var progr = ((float)_shapes / (float)_total) * 100f;

					if (!this._reportProgress("Import tiles", eReportStatus.Progress, (int)progr))
						throw new Exception("Cancelled");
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
				if (tmm != null)
					tmm.Dispose();
				GC.Collect();
			}
		}

		StyleTags AddStyleTag()
		{
			// Count starts at 1 and is raised once per stored tile.
			var st = new StyleTags() { Id = 100000, Count = 1, Z0 = 0, Z1 = 18, Tags = "projection=EPSG:3857" };
			_styleTags.Add("onlythisone", st);
			return st;
		}
	}
}
