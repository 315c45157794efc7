/*
 * Draws a schematic picture of the next manoeuvre of a navigation event: a framed box with the
 * approach street coming up from below the centre, the other streets at the junction as gray
 * spokes, and the route as a blue arrow. Painting goes through RenderBox, which draws the frame,
 * finds the centre and spoke length, and then picks the roundabout drawing or the plain turn
 * drawing by the event's movement type. As a map renderer, the same control reserves its screen
 * rectangle before labelling and draws itself onto the map graphics afterwards. Assigning
 * CurrentEvent also sets SourceHeading and repaints.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Navigation;
using Support;

namespace Zennetia.SyraLor.Navigation
{
	public class TurnBox : System.Windows.Forms.UserControl, Zennetia.SyraLor.IMapRenderer
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The event being drawn; while it is null, RenderBox draws nothing.
		/// </summary>
		private NavigationEvent m_NavEvent;

		public double SourceHeading;

		public Pen OnRoute;
		public Pen OffRouteBig;
		public Pen OffRouteSmall;

		public Zennetia.UI.ControlStyle ControlStyle;

		public TurnBox() : this(null)
		{

		}

		/// <summary>
		/// RenderRoundaboutTurns overwrites this from the repository for the roundabout's country,
		/// so the set value only matters for plain turns; it decides the arc direction and which
		/// spoke counts as the entry.
		/// </summary>
		public DrivingSide DrivingSide = DrivingSide.Right;
		public Color Background = Color.White;
		public Color AliasColor = Color.Navy;
		public int textHeight = 20;
		public int marginToDraw = 5;
		/// <summary>
		/// When true, Render reserves the control's rectangle in the pre-labelling pass so map
		/// labels are kept out of it.
		/// </summary>
		public bool MaskLabels = true;

		public TurnBox(NavigationEvent ne)
		{
			InitializeComponent();
			m_NavEvent = ne;

			// Gray off-route pens: width 7 for the streets of the busiest class at the junction, 4
			// for the rest.
			OffRouteBig = new Pen(Color.Gray, 7);
			OffRouteSmall = new Pen(Color.Gray, 4);
			OnRoute = new Pen(Color.Blue, 8);
			OnRoute.StartCap = System.Drawing.Drawing2D.LineCap.Round;
			OnRoute.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
			// The arrow end cap makes the last point of every route line or path drawn with
			// OnRoute an arrowhead.
			OnRoute.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;

			ControlStyle = new Zennetia.UI.FlatRoundControlStyle();
		}

		/// <summary>
		/// Unlike CurrentEvent, this setter neither updates SourceHeading nor repaints.
		/// </summary>
		public NavigationEvent Event
		{
			get
			{
				return m_NavEvent;
			}
			set
			{
				m_NavEvent = value;
			}
		}

		public NavigationEvent CurrentEvent
		{
			get
			{
				return m_NavEvent;
			}
			set
			{
				m_NavEvent = value;
				if (m_NavEvent != null)
				{
					// Starts from the intersection's entry heading, then uses the first link's end
					// heading for turns or its start heading for roundabouts; assigning null keeps
					// the old heading and does not repaint.
					SourceHeading = m_NavEvent.Dir.Dir.inter.EntryHeading;
					if (m_NavEvent.Dir.Dir is TurnMovementEvent)
						SourceHeading = (m_NavEvent.Dir.Dir as TurnMovementEvent).FirstLink.EndHeading;
					else if (m_NavEvent.Dir.Dir is RoundAboutMovementEvent)
						SourceHeading = (m_NavEvent.Dir.Dir as RoundAboutMovementEvent).FirstLink.StartHeading;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "TurnBox";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.TurnBox_Paint);
		}
		#endregion

		private void TurnBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			RenderBox(e.Graphics);
		}

		/// <summary>
		/// Draws a non-roundabout junction rotated so the approach comes from below and points up:
		/// angle 0 is up and 90 is right, and ptsPerM is the spoke length in pixels from the centre
		/// (Oxy, Oyy).
		/// </summary>
		private void RenderShortStraightTurns(Graphics graphics, float ptsPerM, int Oxy, int Oyy)
		{
			// After the loop, maxLoad holds the lowest FUNC_CLASS among the other links and
			// minLoad the highest; for classes 2, 4 and 5 that gives maxLoad 2 and minLoad 5. With
			// no other links they stay 9 and 0.
			uint maxLoad = 9;
			uint minLoad = 0;
			
			//Draw other streets
			DrivingEvent Dir = m_NavEvent.Dir.Dir;
			IntersectionDescription inter = Dir.inter;

			if (Dir is TurnMovementEvent)
				inter = ((TurnMovementEvent)Dir).InterDesc;

			for (int i = 0; i < inter.OtherHeadings.Count; i++)
			{
				StreetLink link = inter.OtherLinks[i];

				if (link.Flags.FUNC_CLASS > minLoad)
					minLoad = link.Flags.FUNC_CLASS;
				
				if (link.Flags.FUNC_CLASS < maxLoad)
					maxLoad = link.Flags.FUNC_CLASS;
			}

			double ang;
			for (int i = 0; i < inter.OtherHeadings.Count; i++)
			{
				StreetLink link = inter.OtherLinks[i];
				double heading = (double)inter.OtherHeadings[i];
				// Relative angle to the entry, wrapped into -180..180; heading 350 with entry 10
				// gives 340, then -20.
				ang = heading - inter.EntryHeading;
				if (ang < -180) ang += 360;
				if (ang > 180) ang -= 360;
				// Spokes within 15 degrees of straight ahead are pushed out to ±15 (exactly 0
				// becomes 15), so they do not lie under the route line.
				if (ang > -15 && ang < 15)
				{
					if (ang < 0) ang = -15;
					else ang = 15;
				}
				// Sin for x and negative cos for y turn a compass-style angle into screen
				// coordinates, where y grows downward.
				graphics.DrawLine((link.Flags.FUNC_CLASS == maxLoad) ? OffRouteBig : OffRouteSmall, Oxy, Oyy, 
					(int)(Oxy + ptsPerM * (float)Math.Sin(ang * Math.PI / 180)), 
					(int)(Oyy + ptsPerM * (float)-Math.Cos(ang * Math.PI / 180)));
			}

			// firstLoad and lastLoad fall back to minLoad, so approach and exit with no flags are
			// drawn with the small pen unless every class is equal.
			ang = inter.MovementDegrees;
			uint firstLoad = minLoad;
			uint lastLoad = minLoad;
			if (Dir.inter.inbound != null)
				if (Dir.inter.inbound.Flags != null)
					firstLoad = Dir.inter.inbound.Flags.FUNC_CLASS;
			if (Dir.inter.outbound != null)
				if (Dir.inter.outbound.Flags != null)
					lastLoad = Dir.inter.outbound.Flags.FUNC_CLASS;

			if (Dir is TurnMovementEvent)
			{
				TurnMovementEvent tme = (TurnMovementEvent)Dir;
				// For turns the exit angle is recomputed from the last link's start heading
				// relative to the junction's entry heading, replacing MovementDegrees.
				ang = tme.LastLink.StartHeading - tme.InterDesc.EntryHeading;
				if (tme.FirstLink.Flags != null)
					firstLoad = tme.FirstLink.Flags.FUNC_CLASS;
				if (tme.LastLink.Flags != null)
					lastLoad = tme.LastLink.Flags.FUNC_CLASS;

				if (ang < -180) ang += 360;
				if (ang > 180) ang -= 360;
			}

			Point pt = new Point((int)(ptsPerM * (float)Math.Sin(ang * Math.PI / 180)), 
				(int)(ptsPerM * (float)-Math.Cos(ang * Math.PI / 180)));

			// Gray approach and exit legs come first at full length, then the route is drawn over
			// them from 70% below the centre to 90% toward the exit, so the gray ends stay
			// visible.
			graphics.DrawLine((firstLoad == maxLoad) ? OffRouteBig : OffRouteSmall, Oxy, (int)(ptsPerM + Oyy), Oxy, Oyy);
			graphics.DrawLine((lastLoad == maxLoad) ? OffRouteBig : OffRouteSmall, Oxy, Oyy, Oxy + pt.X, Oyy + pt.Y);
			graphics.DrawLines(OnRoute, new Point[]
				{new Point(Oxy, (int)(ptsPerM * .7f + Oyy)),
					 new Point(Oxy, Oyy),
					 new Point((int)(pt.X * .9f + Oxy), (int)(pt.Y * .9f + Oyy))});
		}

		/// <summary>
		/// Draws a ring at 0.35 of the spoke length, finds the roundabout's arms from map data,
		/// draws them rotated so the entry arm is at the bottom, and draws the route around the
		/// ring; it returns the arm points.
		/// </summary>
		private ArrayList RenderRoundaboutTurns(Graphics graphics, float ptsPerM, int Oxy, int Oyy)
		{
			RoundAboutMovementEvent e = (RoundAboutMovementEvent)m_NavEvent.Dir.Dir;

			Country country = Country.Unknown;
			if (e.FirstLink.m_Address != null)
				country = e.FirstLink.m_Address.Country;
			else if (e.LastLink.m_Address != null)
				country = e.LastLink.m_Address.Country;

			// The country comes from the first link's address, else the last link's, else Unknown;
			// the driving side comes from the repository that holds the first link's street file.
			DrivingSide = Repositories.SimpleRepository.GetRepositoryForFile(e.FirstLink.Street.file).GetDrivingSide(country);

			double ang = e.LastLink.Next.StartHeading - e.FirstLink.StartHeading;
			if (ang < -180) ang += 360;
			if (ang > 180) ang -= 360;

			graphics.DrawEllipse(OffRouteSmall, (int)(-ptsPerM*.35f + Oxy), 
				(int)(-ptsPerM*.35f + Oyy), 
				(int)(ptsPerM*.7f), (int)(ptsPerM*.7f));

			ArrayList coords = new ArrayList();
			Hashtable foundIts = new Hashtable();
			Hashtable notFoundIts = new Hashtable();
			ArrayList inHeadings = new ArrayList();

			int inx = -1;
			int outx = -1;
			BoundingBox bbox = new BoundingBox();

			DirectionLink seg = e.FirstLink;

			// Moves to a link that ends on a real junction of the ring, falling back to FirstLink
			// if LastLink is reached first.
			while (seg.m_To.Inter is VirtualIntersection2 && seg != e.LastLink)
			{
				seg = seg.Next;
			}
			if (seg == null || seg == e.LastLink)
				seg = e.FirstLink;

			coords.Add(seg.LastPoint);

			// Breadth-first walk over the ring. Each queued point is queried with a small box
			// around it, and links that touch the point at neither end are skipped. Roundabout
			// links queue their far end, so the walk follows the ring until no new ring link
			// appears. Other links that can be used at this point become arms. Both hashtables
			// keep each link to one visit.
			while (coords.Count > 0)
			{
				LatLon point = (LatLon)coords[0];
				coords.RemoveAt(0);

				BoundingBox bv = new BoundingBox(new LatLon[]{point, point});
				bv.Inflate(.0005);
				StreetLink[] links = DataQuery.QueryLinks(bv);
				for (int i = 0; i < links.Length; i++)
				{
					if (foundIts.ContainsKey(links[i].GetHashCode()))
						continue;

					if (notFoundIts.ContainsKey(links[i].GetHashCode()))
						continue;

					if (!links[i].Points[0].EqualsNoZ(point) && !links[i].Points[links[i].Points.Length-1].EqualsNoZ(point))
						continue;

					if (links[i].Flags.ROUNDABOUT)
					{
						foundIts[links[i].GetHashCode()] = links[i];
						bbox.Add(point);
						if (links[i].Points[0].Equals(point))
							coords.Add(links[i].Points[links[i].Points.Length-1]);
						else
							coords.Add(links[i].Points[0]);
					}
					else
					{
					    // An arm counts when it is two-way ('B'), forward ('F') and starting here,
					    // or 'T' and ending here. inx marks the arm where the route enters and
					    // outx the arm where it leaves.
					    if (links[i].Flags.DIR_TRAVEL == 'B')
						{
							notFoundIts[links[i].GetHashCode()] = links[i];

							if (point.Equals(e.FirstLink.LastPoint))
								inx = inHeadings.Count;

							if (point.Equals(e.LastLink.FirstPoint))
								outx = inHeadings.Count;
							
							inHeadings.Add(point);
						}
						else if (links[i].Flags.DIR_TRAVEL == 'F' && links[i].Points[0].Equals(point))
						{
							notFoundIts[links[i].GetHashCode()] = links[i];
							if (links[i].Points[links[i].Points.Length-1].Equals(e.FirstLink.FirstPoint))
								inx = inHeadings.Count;

							if (point.Equals(e.LastLink.FirstPoint))
								outx = inHeadings.Count;

							inHeadings.Add(point);
						}
						else if (links[i].Flags.DIR_TRAVEL == 'T' && links[i].Points[links[i].Points.Length-1].Equals(point))
						{
							notFoundIts[links[i].GetHashCode()] = links[i];
							if (links[i].Points[0].Equals(e.FirstLink.FirstPoint))
								inx = inHeadings.Count;
							
							if (point.Equals(e.LastLink.FirstPoint))
								outx = inHeadings.Count;
							
							inHeadings.Add(point);
						}
					}
				}
			}

			// When no arm matched the entry, the reversed heading from the ring centre to the
			// first link's end is used. The arm with the smallest relative heading is taken for
			// right-hand traffic and the largest for left-hand traffic.
			if (inx < 0)
			{
				double heading = MathUtil.GetHeading(bbox.Center, e.FirstLink.LastPoint);
				heading += 180;
				while (heading > 180) heading -= 360;
				while (heading < -180) heading += 360;
				double max = DrivingSide == DrivingSide.Left ? -180 : 180;

				for (int i = 0; i < inHeadings.Count; i++)
				{
					LatLon ll = (LatLon)inHeadings[i];
					double lHeading = MathUtil.GetHeading(bbox.Center, ll);
					lHeading -= heading;

					if (lHeading < -180) lHeading += 360;
					if (lHeading > 180) lHeading -= 360;
					if (DrivingSide == DrivingSide.Right && lHeading < max)
					{
						inx = i;
						max = lHeading;
					}
					if (DrivingSide == DrivingSide.Left && lHeading > max)
					{
						inx = i;
						max = lHeading;
					}
				}
			}

			// inx can still be -1 here if no spoke was found; then only the route is drawn.
			if (inx < 0)
			{
				DrawRoundaboutOut(graphics, ptsPerM, .35f, 0, Oxy, Oyy);
				return inHeadings;
			}
			LatLon cPoint = (LatLon)inHeadings[inx];

			// Adding 180 puts the entry arm at relative angle 180, straight down; an entry arm at
			// heading 90 from the centre gives bHeading -90 and relative angle 180.
			double bHeading = MathUtil.GetHeading(bbox.Center, cPoint);
			bHeading += 180;
			while (bHeading > 180) bHeading -= 360;
			while (bHeading < -180) bHeading += 360;

			double maxHeading = 0;

			for (int i = 0; i < inHeadings.Count; i++)
			{
				cPoint = (LatLon)inHeadings[i];
				double lHeading = MathUtil.GetHeading(bbox.Center, cPoint);
				lHeading -= bHeading;
				if (lHeading < -180) lHeading += 360;
				if (lHeading > 180) lHeading -= 360;

				// The exit arm's relative angle is where the route leaves the ring; if no arm
				// matched outx, it stays 0, straight up.
				if (i == outx)
					maxHeading =  lHeading;

				// Each arm runs from the ring's edge (0.35) out to the full spoke length.
				graphics.DrawLine(OffRouteSmall, 
					(int)(ptsPerM*.35f * Math.Sin(lHeading * Math.PI / 180) + Oxy), 
					(int)(-ptsPerM*.35f * Math.Cos(lHeading * Math.PI / 180) + Oyy),
					(int)(ptsPerM * Math.Sin(lHeading * Math.PI / 180) + Oxy),
					(int)(-ptsPerM * Math.Cos(lHeading * Math.PI / 180) + Oyy)
					);
			}

			DrawRoundaboutOut(graphics, ptsPerM, .35f, maxHeading, Oxy, Oyy);

			return inHeadings;
		}

		/// <summary>
		/// Builds the route as one path: up from 0.7 below the centre to the bottom of the ring of
		/// radius rrAngl × ptsPerM, then along the ring, then out to 0.9 of the spoke length at
		/// bCurAngl.
		/// </summary>
		private void DrawRoundaboutOut(Graphics graphics, float ptsPerM, float rrAngl, double bCurAngl, int Oxy, int Oyy)
		{
			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			path.AddLine(Oxy, (int)(ptsPerM * .7f + Oyy), 
				Oxy, (int)(ptsPerM * rrAngl + Oyy));
			
			// GDI+ arc angles run clockwise from the +x axis, so 90 is the bottom of the ring.
			// Left-hand traffic sweeps clockwise by 180 + bCurAngl and right-hand
			// counter-clockwise by bCurAngl - 180; an exit at 90 (right) gives sweeps of 270 and
			// -90, both ending at angle 0.
			if (DrivingSide == DrivingSide.Left)
			{
				path.AddArc((float)(-ptsPerM * rrAngl + Oxy), -ptsPerM * rrAngl + Oyy,
					(float)(ptsPerM * rrAngl * 2), (float)(ptsPerM * rrAngl * 2), 90, (float)(180 + bCurAngl));
			}
			else
			{
				path.AddArc((float)(-ptsPerM * rrAngl + Oxy), -ptsPerM * rrAngl + Oyy,
					(float)(ptsPerM * rrAngl * 2), (float)(ptsPerM * rrAngl * 2), 90, (float)(bCurAngl - 180));
			}
			path.AddLine((float)(Oxy + ptsPerM * rrAngl * Math.Sin(bCurAngl * Math.PI / 180)), (float)(Oyy - ptsPerM * rrAngl * Math.Cos(bCurAngl * Math.PI / 180)),
				(float)(Oxy + ptsPerM * .9f * Math.Sin(bCurAngl * Math.PI / 180)), (float)(Oyy - ptsPerM * .9f * Math.Cos(bCurAngl * Math.PI / 180)));
			graphics.DrawPath(OnRoute, path);
			// GraphicsPath holds unmanaged resources, so it is released right after drawing.
			path.Dispose();
		}

		private ArrayList RenderBox(Graphics graphics)
		{
			return RenderBox(graphics, 0, 0);
		}

		/// <summary>
		/// left and top offset the drawing when it is painted onto map graphics rather than onto
		/// the control. It returns the roundabout arm points, or null otherwise.
		/// </summary>
		private ArrayList RenderBox(Graphics graphics, int left, int top)
		{
			if (m_NavEvent == null)
				return null;

			DrivingEvent Dir = m_NavEvent.Dir.Dir;

			float rWidth = this.Width;
			float rHeight = this.Height;

			// Antialiasing is switched on only for this drawing; the caller's smoothing mode is
			// restored before returning.
			System.Drawing.Drawing2D.SmoothingMode sMode = graphics.SmoothingMode;
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			ControlStyle.RenderBox(graphics, left + this.marginToDraw, top + this.marginToDraw,
				rWidth-marginToDraw*2, rHeight-marginToDraw*2, Zennetia.UI.ControlStyleStatus.Normal);

			int Oxy = (int)rWidth / 2 + left;
			int Oyy = (int)rHeight / 2 + top;

			// The spoke length is 80% of half the smaller side; a 200×150 control gives 75 × 0.8 =
			// 60 pixels.
			float ptsPerM = (float)Math.Min(rWidth, rHeight) / 2;

			ptsPerM *= .8f;

			ArrayList points = null;
			if (Dir is RoundAboutMovementEvent)
			{
				points = RenderRoundaboutTurns(graphics, ptsPerM, Oxy, Oyy);
			}
			else
				RenderShortStraightTurns(graphics, ptsPerM, Oxy, Oyy);

			graphics.SmoothingMode = sMode;

			return points;
		}

		public RenderMode RequiredRendermodes
		{
			get { return RenderMode.PreLabelling | RenderMode.PostLabelling; }
		}

		/// <summary>
		/// Nothing is drawn once the repository is disposed. The pre-labelling pass only reserves
		/// the rectangle when MaskLabels is set, and the post-labelling pass draws the box at the
		/// control's own position.
		/// </summary>
		public void Render(Graphics graphics, RenderContext rc)
		{
			if (Repositories.Repository.Disposed)
				return;

			if (rc.Mode == RenderMode.PreLabelling)
			{
				if (this.MaskLabels)
				{
					rc.Place(this.Left, this.Top, this.Width, this.Height, 0, 0.0);
				}
				return;
			}
			else if (rc.Mode == RenderMode.PostLabelling)
			{
				RenderBox(graphics, this.Left, this.Top);
			}
		}
	}
}
