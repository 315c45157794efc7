/*
 * Finds the roundabout loop through a given point and measures distances along it. The constructor
 * loads the street links within 300 meters of the point, indexes each under the endpoints where
 * travel along it can begin, and then runs one depth-first trace over roundabout links back to the
 * start. That trace fills the lists and exit count that PathPoints, ExitCount and
 * MeasurePathLength read.
 */
namespace Support
{
	internal class RoundAboutRoute
	{
		public RoundAboutRoute(Zennetia.SyraLor.LatLon center)
		{
			ExitCount = 0;
			Zennetia.SyraLor.BoundingBox searchBox = new Zennetia.SyraLor.BoundingBox(new Zennetia.SyraLor.LatLon[]{center});
			searchBox.Inflate(Zennetia.SyraLor.MathUtil.ConvertUnits(300.0d, Zennetia.SyraLor.DistanceUnit.METERS, Zennetia.SyraLor.DistanceUnit.DEGREES));
			Zennetia.SyraLor.StreetLink[] links = Zennetia.SyraLor.DataQuery.QueryLinks(searchBox);
			System.Collections.Generic.List<Zennetia.SyraLor.StreetLink> pointLinks;
			foreach (Zennetia.SyraLor.StreetLink link in links)
			{
				// 'F' and 'B' links are listed under FirstPoint, and 'T' and 'B' links under
				// LastPoint; links with any other DIR_TRAVEL value are never indexed and so never
				// traced.
				if (link.Flags.DIR_TRAVEL == 'B' || link.Flags.DIR_TRAVEL == 'F')
				{
					if (linksByPoint.ContainsKey(link.FirstPoint))
					{
						pointLinks = linksByPoint[link.FirstPoint];
					}
					else
					{
						pointLinks = new System.Collections.Generic.List<Zennetia.SyraLor.StreetLink>();
						linksByPoint.Add(link.FirstPoint, pointLinks);
					}
					pointLinks.Add(link);
				}
				if (link.Flags.DIR_TRAVEL == 'B' || link.Flags.DIR_TRAVEL == 'T')
				{
					if (linksByPoint.ContainsKey(link.LastPoint))
					{
						pointLinks = linksByPoint[link.LastPoint];
					}
					else
					{
						pointLinks = new System.Collections.Generic.List<Zennetia.SyraLor.StreetLink>();
						linksByPoint.Add(link.LastPoint, pointLinks);
					}
					pointLinks.Add(link);
				}
			}
			startPoint = center;
			TraceLoop(center);
		}
		public int ExitCount
		{
			get
			{
				return exitCount;
			}
			private set
			{
				exitCount = value;
			}
		}
		public System.Collections.Generic.List<Zennetia.SyraLor.LatLon> PathPoints
		{
			get
			{
				// With no loop back to the start, every point the search visited is returned
				// instead.
				if (loopPoints.Count > 0)
				{
					return loopPoints;
				}
				return visitedPoints;
			}
		}
		/// <summary>
		/// Returns true when a chain of roundabout links from point reaches startPoint. Points are
		/// appended while unwinding, so loopPoints ends with the start, while loopLinks, inserted
		/// at the front, stays in driving order from the start. Points already visited return
		/// false, which stops the search on cycles.
		/// </summary>
		private bool TraceLoop(Zennetia.SyraLor.LatLon point)
		{
			if (visitedPoints.Contains(point))
			{
				return false;
			}
			visitedPoints.Add(point);
			bool found = false;
			if (!linksByPoint.ContainsKey(point))
			{
				return false;
			}
			Zennetia.SyraLor.LatLon nextPoint;
			foreach (Zennetia.SyraLor.StreetLink link in linksByPoint[point])
			{
				if (link.Flags.ROUNDABOUT)
				{
					if (link.FirstPoint == point)
					{
						nextPoint = link.LastPoint;
					}
					else
					{
						nextPoint = link.FirstPoint;
					}
					if (nextPoint == startPoint)
					{
						found = true;
					}
					else
					{
						found = TraceLoop(nextPoint);
					}
				}
				if (found == true)
				{
					loopPoints.Add(point);
					loopLinks.Insert(0, link);
					break;
				}
			}
			// Any visited point with at least one non-roundabout link adds one exit, including
			// points on branches off the final loop; points with no indexed links returned earlier
			// and add none.
			foreach (Zennetia.SyraLor.StreetLink otherLink in linksByPoint[point])
			{
				if (!otherLink.Flags.ROUNDABOUT)
				{
					ExitCount++;
					break;
				}
			}
			return found;
		}
		/// <summary>
		/// Sums loop links in driving order, up to and including the first link whose travel end is
		/// endPoint; 'B' links never stop the sum, and an unmatched endPoint gives the whole loop.
		/// For links of 40, 50 and 60 m ending at endPoint on the second, the result is 90.
		/// </summary>
		public double MeasurePathLength(Zennetia.SyraLor.LatLon endPoint, Zennetia.SyraLor.DistanceUnit unit)
		{
			double length = 0.0d;
			int i;
			foreach (Zennetia.SyraLor.StreetLink link in loopLinks)
			{
				for (i = 0; i < link.Points.Length - 1; i++)
				{
					length += link.Points[i].QuickDistanceTo(link.Points[i + 1], unit);
				}
				if (link.Flags.DIR_TRAVEL == 'F' && link.LastPoint == endPoint || link.Flags.DIR_TRAVEL == 'T' && link.FirstPoint == endPoint)
				{
					break;
				}
			}
			return length;
		}
		private Zennetia.SyraLor.LatLon startPoint;
		private System.Collections.Generic.Dictionary<Zennetia.SyraLor.LatLon, System.Collections.Generic.List<Zennetia.SyraLor.StreetLink>> linksByPoint = new System.Collections.Generic.Dictionary<Zennetia.SyraLor.LatLon, System.Collections.Generic.List<Zennetia.SyraLor.StreetLink>>();
		private System.Collections.Generic.List<Zennetia.SyraLor.LatLon> visitedPoints = new System.Collections.Generic.List<Zennetia.SyraLor.LatLon>();
		private System.Collections.Generic.List<Zennetia.SyraLor.LatLon> loopPoints = new System.Collections.Generic.List<Zennetia.SyraLor.LatLon>();
		private int exitCount;
		private System.Collections.Generic.List<Zennetia.SyraLor.StreetLink> loopLinks = new System.Collections.Generic.List<Zennetia.SyraLor.StreetLink>();
	}
}
