/*
 * Builds column-list fragments that name an index column's minimum and maximum for each data type.
 * A plain column serves as both bounds for scalar types, expands to bounding-box columns for
 * polygons and to repeated x and y for points. A ranged column uses separate min and max columns
 * for scalars and defers to the plain forms otherwise.
 */
using System;
using Zennetia.SyraLor.Exceptions;

namespace Zennetia.SyraLor.Transactional
{
	public class IndexColumn
	{
		string column;
		public IndexColumn(string colname)
		{
			column = colname;
		}
	
		internal string ColumnName { get { return column; } }
		internal virtual string BuildColumnClause(DataType type)
		{
			switch(type)
			{
				case DataType.String:
				case DataType.Time:
				case DataType.Integer:
					// The leading comma lets fragments be appended, so column "age" gives ", age,
					// age".
					return string.Format(", {0}, {0}", column);
					
				case DataType.Polygon:
					// Column "area" gives ", area_minx, area_maxx, area_miny, area_maxy".
					return string.Format(", {0}_minx, {0}_maxx, {0}_miny, {0}_maxy", column);
					
				case DataType.LatLon:
					// A point has no extent, so x and y each serve as their own minimum and
					// maximum.
					return string.Format(", {0}_x, {0}_x, {0}_y, {0}_y", column);
					
				default:
					throw new UnexpectedArgumentException("Invalid data type: " + type);
					
			}
		}
	}

	public class RangedIndexColumn : IndexColumn
	{
		string maxColumn;
		public RangedIndexColumn(string minCol, string maxCol)
			: base(minCol)
		{
			maxColumn = maxCol;
		}

		internal override string BuildColumnClause(DataType type)
		{
			switch(type)
			{
				case DataType.String:
				case DataType.Time:
				case DataType.Integer:
					// For example, ("start","finish") gives ", start, finish".
					return string.Format(", {0}, {1}", ColumnName, maxColumn);

				default:
					// Polygon and LatLon ignore maxColumn and use the plain-column forms.
					return base.BuildColumnClause(type);
			}
		}
	}
}
