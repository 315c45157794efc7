using System.Collections.Generic;

namespace LanraVia.Cyterix
{
	public partial class VectorMap
	{
		/// <summary>The number of POIs GetPoisInArea would return for the same arguments.</summary>
		public int GetPoisInAreaCount(double north, double south, double east, double west, double level, HashSet<int> poifilter = null, string extra_where = null)
		{
			if (poifilter != null && poifilter.Count == 0)
				return 0;

			if (HasPoiRTree)
			{
				object[] qargs = new object[] { north, south, east, west, level };
				string sql = "SELECT Count(*) FROM Pois_bb CROSS JOIN Pois WHERE " +
					"   y0 < ? AND " +
					" y1 > ? AND " +
					" x0 < ? AND " +
					" x1 > ? AND " +
					" ? BETWEEN z0 AND z1 AND" +
					" Pois_bb.Id = Pois.Id ";
				sql += PoiQuery(poifilter, extra_where);
				return _connection.ExecuteScalar<int>(sql, qargs);
			}
			else
			{
				var qargs = new object[] { level, south, north, west, east };
				string sql = "SELECT Count(*) FROM Pois WHERE " +
				"(Z BETWEEN 0 AND ?) AND (Lat BETWEEN ? and ?) AND (Lon BETWEEN ? and ?)";
				sql += PoiQuery(poifilter, extra_where);
				return _connection.ExecuteScalar<int>(sql, qargs);
			}
		}
	}
}
