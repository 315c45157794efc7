/*
 * Imports point records from a SQLite table named p_points into the vector map's Pois table and
 * then saves the render theme. Import acts only when the file name without extension is exactly
 * p_points. ImportPoints counts the rows for progress, then, inside one transaction, maps each row
 * through ImportBRADEVIOPois.CreatePoi and skips rows for which it returns null.
 */
using ClipperLib;
using LanraVia;
using LanraVia.Cyterix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using TatukGIS.NDK;
using SQLite;

namespace CyterixCompiler
{
	public class ImportSqliteBRADEVIO : IProjectImporter
	{
		DateTime _start;
		int _total;
		int _shapes;

		long _id;

		VectorMap _vecMap;

		Dictionary<string, StyleTags> _styleTags = null;
		TagMappingEx _tagMapping = null;
		RenderThemeEx _renderThemeex = null;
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
			get
			{
				return String.Format("Done in time {0}, Shapes {1}", LanraVia.Geo.Units.ToStringDuration(DateTime.Now - _start), _shapes.ToString("0,0"));
			}
		}

		public void Import(string file, ReportProgressDelegate reportprogress)
		{
			_reportProgress = reportprogress;

			if (Path.GetFileNameWithoutExtension(file) == "p_points")
				ImportPoints(file);
		}

		void ImportPoints(string path)
		{
			SQLiteConnectionEx sqlcon = null;
			bool inTransaction = false;
			ImportBRADEVIOPois importPois = new ImportBRADEVIOPois(_styleTags, _tagMapping, _renderThemeex);
			try
			{
				sqlcon = new SQLiteConnectionEx(path, true);
				_start = DateTime.Now;

				// pre-brojanje shapesova
				_total = (int)sqlcon.ExecuteScalar<Int64>("SELECT COUNT(*) FROM p_points");
				// The query result is enumerated in the loop below; the earlier count only sizes
				// the progress percentage.
				IEnumerable<BRADEVIOPois> poiss = sqlcon.Query<BRADEVIOPois>("SELECT * FROM p_points");

				if (_vecMap.Connection.ExecuteScalar<Int64>("SELECT COUNT(*) FROM Pois") == 0)
					_id = 1000;
				else
					_id = _vecMap.Connection.ExecuteScalar<Int64>("SELECT MAX(Id) FROM Pois");

				_vecMap.Connection.Execute("BEGIN TRANSACTION");
				inTransaction = true;

				// foreach ide od 0  do _last
				_shapes = 0;
				foreach (BRADEVIOPois record in poiss)
				{
					_shapes++;

					Poi pnew = importPois.CreatePoi(record);
					if (pnew != null)
						_vecMap.AddPoi(pnew);

					float percent = (float)_shapes / (float)_total * 100;
					if (!_reportProgress("Import shapes", eReportStatus.progress, (int)percent))
						throw new Exception("Cancelled");
				}

				_vecMap.Connection.Execute("COMMIT TRANSACTION");
				inTransaction = false;

				// The render theme is saved only after a successful commit, so a cancelled or
				// failed import leaves it unsaved.
				_renderThemeex.Save(_vecMap);
			}
			catch (Exception ex)
			{
				// The error is reported, the open transaction is rolled back and the exception is
				// rethrown. The finally block disposes the source connection and forces a garbage
				// collection.
				_reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.error, 0);
				if (inTransaction)
					_vecMap.Connection.Execute("ROLLBACK TRANSACTION");
				throw;
			}
			finally
			{
				if (sqlcon != null)
					sqlcon.Dispose();

				GC.Collect();
			}
		}
	}
}
