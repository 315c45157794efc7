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

			object[] qargs;
			return _connection.ExecuteScalar<int>(PoisInAreaQuery("Count(*)", north, south, east, west, level, poifilter, extra_where, out qargs), qargs);
		}
	}
}
