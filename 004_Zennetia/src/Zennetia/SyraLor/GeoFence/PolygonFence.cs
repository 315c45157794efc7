using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Serialization;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.GeoFence
{
	/// <summary>
	/// Defines a polygon fence.
	/// </summary>
	[Unobfuscated]
	[JSONSerializable]
	public class PolygonFence : IGeoFence, IMapRenderer, ISerializable, ICollection<LatLon>
	{
		private const int POINTS_PER_HALF_CIRCLE = 4;

		[Serialize(SerializeAs = "points", StopAtVersion = "3.7.0.0")]
		private List<LatLon> m_points;
		// Rendering defaults
		private Pen _pen = new Pen(Color.Blue, 2);
		/// <summary>
		/// Alpha byte 0x32 over Blue's RGB gives a translucent blue fill; the mask drops Blue's own
		/// alpha so only 0x32 remains.
		/// </summary>
		private Brush _brush = new SolidBrush(Color.FromArgb(0x32000000 | (Color.Blue.ToArgb() & 0x00ffffff)));

		[Serialize]
		private BoundingBox boundingBox = new BoundingBox();

		/// <summary>
		/// Create a new instance of the PolygonFence class.
		/// </summary>
		public PolygonFence()
		{	SyraLorLicense.CheckCanUseGeoFences();	
			m_points = new List<LatLon>();
		}
		
		/// <summary>
		/// Create a new instance of the PolygonFence class.
		/// </summary>
		/// <param name="info">Serialisation info</param>
		/// <param name="context">Serialisation context</param>
		protected PolygonFence(SerializationInfo info, StreamingContext context)
		{	
			SyraLorLicense.CheckCanUseGeoFences();
			// Reads the key that GetObjectData writes; the bounding box is not stored under this
			// path and is rebuilt from the points.
			LatLon[] points = (LatLon[])info.GetValue("Points", typeof(LatLon[]));
			m_points = new List<LatLon>(points);
			RecalculateBoundingBox();
		}
		
		#region IList members
		/// <summary>
		/// Add an LatLon corner to the end of the polygon fence
		/// </summary>
		/// <param name="point">The corner to be added.</param>
		public void Add(LatLon point)
		{
			m_points.Add(point);
			// Clear sets the box to null, so the first Add after a Clear has to create it again.
			if(boundingBox == null)
				boundingBox = new BoundingBox();
			boundingBox.Add(point);
		}
		
		/// <summary>
		/// Check if the polygon contains the point.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool Contains(LatLon point)
		{
			// The bounding box test is a cheap early reject; a null box (after Clear) means no
			// point is inside.
			if(boundingBox == null || !boundingBox.Contains(point))
				return false;

			
			int n = 0;
			int pointsCount;
			double d_lon, s_lon, d_lat, s_lat;
			LatLon curPoint;
			LatLon prevPoint;

			pointsCount = m_points.Count;


			// Fewer than three corners enclose no area, so the result is always false. The Count
			// read above already relies on the list being non-null.
			if (m_points == null || pointsCount < 3)
				return false;

			prevPoint = m_points[0];
			// Ray casting: count the edges crossed by a ray running toward +x from the point. This
			// loop covers edges 0→1 … (n-2)→(n-1), and the closing edge (n-1)→0 is handled after
			// it.
			for (int P1 = 0, P2 = 1; P2 < pointsCount; P1++, P2++)
			{
				curPoint = prevPoint;
				prevPoint = m_points[P2];
				
				//X's of the line
				s_lon = curPoint.x; 
				d_lon = prevPoint.x; 
				//Y's of the line
				s_lat = curPoint.y;
				d_lat = prevPoint.y;

				// A point that lands exactly on a start corner counts as outside. Points on an
				// edge between corners are not caught here.
				if(s_lon == point.x && s_lat == point.y)
					return false;

				// Half-open test (<= on one side, > on the other) so that a vertex shared by two
				// edges counts only once. A horizontal edge never passes, which keeps the division
				// below from ever dividing by zero.
				if (s_lat <= point.y && d_lat > point.y || s_lat > point.y && d_lat <= point.y)
				{
					double horizontal_dist = point.y - s_lat;
					double r = horizontal_dist/(d_lat - s_lat);
					// Longitude where the edge meets the point's latitude. Example: edge
					// (0,0)→(10,10) and point y=5 give r=0.5 and cross_point=5.
					double cross_point = s_lon + (r * (d_lon - s_lon));
					if (point.x < cross_point)
						n++;
				}
			}
			// Closing edge from the last corner back to the first, tested the same way.
			curPoint = prevPoint;
			prevPoint = m_points[0];
			
			//X's of the line
			s_lon = curPoint.x; 
			d_lon = prevPoint.x; 
			//Y's of the line
			s_lat = curPoint.y;
			d_lat = prevPoint.y;


			//Special case - when we start or end exactly on the perimeter of the polygon...
			if(s_lon == point.x && s_lat == point.y)
				return false;
			//END special case.

			if (s_lat <= point.y && d_lat > point.y || s_lat > point.y && d_lat <= point.y)
			{
				double horizontal_dist = point.y - s_lat;
				double r = horizontal_dist / (d_lat - s_lat);
				double cross_point = s_lon + (r * (d_lon - s_lon));
				if (point.x < cross_point)
					n++;
			}
			
			// An odd number of crossings means the point is inside.
			return ((n & 1) == 1);
		}
		
		/// <summary>
		/// Find the index of point within the polygon.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int IndexOf(LatLon value)
		{
			return m_points.IndexOf(value);
		}
		
		/// <summary>
		/// Insert a coordinate at a specific point within the polygon array.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void Insert(int index, LatLon value)
		{
			m_points.Insert(index, value);
			if(boundingBox == null)
				boundingBox = new BoundingBox();
			boundingBox.Add(value);
		}
		
		/// <summary>
		/// This will always be false.
		/// </summary>
		public bool IsFixedSize
		{
			get { return false; }
		}
		
		/// <summary>
		/// This will allways be false.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}
		
		/// <summary>
		/// Remove an object.
		/// </summary>
		/// <param name="value"></param>
		public bool Remove(LatLon value)
		{
			// Unlike Add and Insert, removal leaves the bounding box as it was; it may stay larger
			// than the points until RecalculateBoundingBox is called.
			return m_points.Remove(value);
		}
		
		/// <summary>
		/// Remove the object at specified index.
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(int index)
		{
			m_points.RemoveAt(index);
		}
		
		/// <summary>
		/// Get or Set the object at the specified index.
		/// </summary>
		public object this[int index]
		{
			get
			{
				return m_points[index];
			}
			set
			{
				// Assigning a value that is not a LatLon throws InvalidCastException. The bounding
				// box is widened to take in the new value.
				m_points[index]= (LatLon)value;
				if(boundingBox == null)
					boundingBox = new BoundingBox();
				boundingBox.Add((LatLon)value);
			}
		}
		#endregion
		
		#region ICollection Members
		
		/// <summary>
		/// Copy polygon to Array, starting at specified index.
		/// </summary>
		/// <param name="array">Array to copy points to.</param>
		/// <param name="index">Placement index.</param>
		public void CopyTo(LatLon[] array, int index)
		{
			m_points.CopyTo(array, index);
		}
		
		/// <summary>
		/// Number of objects within the polygon.
		/// </summary>
		public int Count
		{
			get { return m_points.Count; }
		}
		
		/// <summary>
		/// This will always be false.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}
		
		/// <summary>
		/// The underlying array of objects.
		/// </summary>
		public object SyncRoot
		{
			get { return m_points; }
		}
		#endregion
		
		#region IEnumerable Members
		
		/// <summary>
		/// Returns enumerator.
		/// </summary>
		/// <returns></returns>
		public IEnumerator<LatLon> GetEnumerator()
		{
			return m_points.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		/// <summary>
		/// Re-calculate a minimal bounding box for the polygon fence.
		/// </summary>
		public void RecalculateBoundingBox()
		{
			this.boundingBox = new BoundingBox();
			for(int i = 0; i < m_points.Count; i++)
			{	boundingBox.Add(m_points[i]);
			}
		}

		/// <summary>
		/// Gets or sets the pen used to render the border of this polygon.
		/// </summary>
		public Pen RenderPen { get { return _pen; } set { _pen = value; } }

		/// <summary>
		/// Gets or sets the brush to be used to fill the inside of this polygon.
		/// </summary>
		public Brush RenderBrush { get { return _brush; } set { _brush = value; } }

		#region IMapRenderer Members
				
		/// <summary>
		/// Gets the required rendering modes of this object.
		/// </summary>
		public RenderMode RequiredRendermodes
		{ get { return RenderMode.PreLabelling; } }

		/// <summary>
		/// Render this polygon onto a graphics context.
		/// </summary>
		public void Render(Graphics graphics,  RenderContext rc)
		{
			if(rc.Mode == RenderMode.PreLabelling)
			{
				IMap map = rc.Map;
	
				if (m_points.Count < 1)
					return;

				// The screen box is built from the top-left and bottom-right pixels; fences
				// outside it are skipped.
				if(!boundingBox.Intersects(new BoundingBox(new LatLon[]{map.XYtoLatLon(0,0), map.XYtoLatLon(map.Size.Width, map.Size.Height)})))
					return;
				
				// One or two corners cannot form a polygon, so they are drawn as a 3x3 dot or a
				// line. With no pen they fall through to the polygon calls.
				if(m_points.Count == 1 && this.RenderPen != null) // render a dot
				{
					int x,y;
					map.LatLontoXY(out x, out y, m_points[0]);
					graphics.FillEllipse(new SolidBrush(RenderPen.Color), x - 1, y - 1, 3, 3);
					return;
				}
				
				if(m_points.Count == 2 && this.RenderPen != null) // render a line joining the points
				{	int x1,y1,x2,y2;
					map.LatLontoXY(out x1, out y1, m_points[0]);
					map.LatLontoXY(out x2, out y2, m_points[1]);
					graphics.DrawLine(RenderPen, x1,y1,x2,y2);
					return; 
				}

				Point[] renderPoints = new Point[m_points.Count];
				int count = 0;
				
				int x3, y3;
	
				foreach (LatLon point in m_points) 
				{
					map.LatLontoXY(out x3, out y3, point);
					renderPoints[count++] = new Point(x3, y3);
				}
				
				if(RenderBrush != null)
					graphics.FillPolygon(RenderBrush, renderPoints);

				if(RenderPen != null)
					graphics.DrawPolygon(RenderPen, renderPoints);
			}		
		}
		#endregion

		/// <summary>
		/// Array of polygons.
		/// </summary>
		[Serialize(SerializeAs = "points", StartAtVersion = "3.7.0.0")]
		public LatLon[] Points
		{
			get { return m_points.ToArray(); }
			// Replacing the points rebuilds the bounding box from them.
			set { m_points = new List<LatLon>(value); RecalculateBoundingBox(); }
		}

		/// <summary>
		/// Gets the bounding box.
		/// </summary>
		public BoundingBox BoundingBox { get { return boundingBox != null && boundingBox.IsValid ? new BoundingBox(boundingBox) : new BoundingBox(); } }
		
		private void BuildBoundingBox()
		{
			boundingBox = new BoundingBox();
			foreach (LatLon p in m_points) 
				boundingBox.Add(p);	
		}

		/// <summary>
		/// Clears the polygon array.
		/// </summary>
		public void Clear()
		{
			m_points.Clear();
			// A null box makes Contains return false until Add or Insert creates a new one.
			boundingBox = null;
		}
		
		/// <summary>
		/// Get GeoFenceCollection from snapped streets.
		/// </summary>
		/// <returns></returns>
		public GeoFenceCollection SnapToStreets()
		{
			// In repository mode the snapping runs remotely: the fence is sent to GeoFence.ashx,
			// and every element of the returned ArrayList must be a PolygonFence.
			if(Zennetia.SyraLor.Repositories.Repository.CurrentThreadIsRemote)
			{	if(Points.Length == 0)
					return null;

				Zennetia.SyraLor.Repositories.GeoStreamRepository repo = Zennetia.SyraLor.Repositories.Repository.CurrentThreadRepository as Zennetia.SyraLor.Repositories.GeoStreamRepository;

				object result = repo.Invoke("GeoFence.ashx", "SnapToStreets", new object[]{this});
				GeoFenceCollection output = new GeoFenceCollection();
				foreach(PolygonFence geofence in (result as ArrayList))
					output.Add(geofence);
				return output;
			}
			
			if(m_points.Count == 0)
				return null;
			
			
			// To Snap to streets, need:
			//   A) Accurate encompassing streets
			all_links = new ArrayList();
			// OnLink runs once for each street link in the box and keeps only the links that lie
			// wholly inside the fence, collecting them in all_links. That field is shared, so
			// concurrent calls on one instance interfere with each other.
			RoutingNativeBridge.CountInRectangle(this.BoundingBox.Rectangle, new RouteLinkCallback(OnLink));

			return PolygonFence.CreateFromStreetLinks(all_links);
		}

		
		
		/// <summary>
		/// Create a new GeoFenceCollection from a collection of LocalStreetLinks.
		/// </summary>
		/// <param name="all_links"></param>
		/// <returns></returns>
		public static GeoFenceCollection CreateFromStreetLinks(ArrayList all_links)
		{
			//   B) Rasterize them / connect them together
			ArrayList Polygons = new ArrayList();
						
			//Trace a shape around each segment of each link
			foreach(LocalStreetLink link in all_links)
			{	for(int i = 0; i < link.Points.Length -1; i++)
				{	ArrayList inflated_shape = inflateLine(link.Points[i], link.Points[i+1], .0001);

					// Each segment becomes a closed outline about 0.0001 degrees wide around it;
					// the union below merges overlapping outlines into whole areas.
					Polygons.Add(inflated_shape);
				}
			}

			//Union each polygon together
			ArrayList[] polygon_list = GpcWrapper.unionToMultiPolygon((ArrayList[])Polygons.ToArray(typeof(ArrayList)));

			//Split this diagram into a collection of multiple fences.
			GeoFenceCollection gfc = new GeoFenceCollection();
			PolygonFence pf;
			for(int i = 0; i < polygon_list.Length; i++)
			{	pf = new PolygonFence();

				//Add this fence to the points
				foreach(LatLon ll in polygon_list[i])
					pf.m_points.Add(ll);
				
				//Add this fence to the collection
				gfc.Add(pf);
				// The points are written straight into m_points, which skips Add's box update, so
				// the box has to be built here.
				pf.BuildBoundingBox();
			}

			return gfc;
		}

		private void OnLink(IntPtr nul, Rectangle rect, ushort dist, ushort flags, FeatureInfo street, byte link_no, ulong link_id)
		{	LocalStreetLink link = LocalStreetLink.GetStreetLink(street, link_no);
			if(EntirelyContains(link))
			{	all_links.Add(link);
			}
		}
		
		/// <summary>
		/// Builds a closed octagonal capsule around p1→p2 at distance dist. Steps 0–4 sweep half a
		/// circle around p1 and steps 4–8 around p2, with p2's first offset leading. dx and dy go
		/// into the LatLon constructor's first and second arguments as the shape's latitude and
		/// longitude offsets.
		/// </summary>
		private static ArrayList inflateLine(LatLon p1, LatLon p2, double dist)
		{	//Angle perpendicular to the line
			double angle = Math.Atan2(p2.y - p1.y, p2.x - p1.x) + Math.PI/2; //Angle of linelimb
			ArrayList inflation = new ArrayList();
			
			// When both ends are the same point the direction is meaningless, so a plain octagon
			// is drawn around that point.
			bool pixelMode = (p1.x == p2.x && p1.y == p2.y); //Zero-length link: inflate around a single point

			//Produce an octangular version of a line, to smoothe out connection angles.
			for(int i = 0; i < 8; i++)
			{	//Pick an angle either horisontally or vertically from the end of the line
				double n_angle = angle + (Math.PI/4)*i;

				//Produce the delta value from this segment.
				double dy = dist * Math.Cos(n_angle);
				double dx = dist * Math.Sin(n_angle);
					
				//Add the first point vertically-ish to the line end.
				if(pixelMode)
				{	LatLon twoWide = new LatLon(p1.y + dx, p1.x + dy);
					inflation.Add(twoWide);
				}
				else
				{	if(i == 0)
					{	LatLon nextWide = new LatLon(p2.y + dx, p2.x + dy);
						inflation.Add(nextWide);
					}
					if(i <= 4)
					{	LatLon arm = new LatLon(p1.y + dx, p1.x + dy);
						inflation.Add(arm);
					}
					if(i >= 4)
					{	LatLon arm = new LatLon(p2.y + dx, p2.x + dy);
						inflation.Add(arm);
					}
				}
			}
			
			//Close the shape
			inflation.Add(inflation[0]);
			
			//output
			return inflation;
		}
		
		private bool EntirelyContains(StreetLink link)
		{	foreach(LatLon point in link.Points)
				if(!Contains(point))
			   	{	return false;
				}
			return true;
		}
		
		ArrayList all_links = new ArrayList();
		
		#region ISerializable Members

		/// <summary>
		/// Serialises the polygon fence.
		/// </summary>
		/// <param name="info">Serialisation info.</param>
		/// <param name="context">Serialisation context.</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Writes under the same "Points" key the serialisation constructor reads.
			LatLon[] points = new LatLon[m_points.Count];
			m_points.CopyTo(points);

			info.AddValue("Points", points);
		}

		#endregion
	}
}
