/*
 * Draws street-name labels at the intersections nearest to one or more tracked positions, or at
 * the map centre and heading when none are set, and draws nothing on a remote repository thread.
 * Render builds one RenderState per pass and shares it across all positions. For each position it
 * reverse-geocodes the current street, labels it, then walks out from both ends of that street to
 * label the links that meet there, following interchange and ramp links further. Draw picks
 * candidate points along a link, and PlaceTest tries each one against the render context's overlay
 * mask before drawing. The labels table is cleared at the start of each Render, so within one pass
 * each street name is drawn at most once.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor
{
	public class IntersectionLabeller : IMapRenderer
	{
		/// <summary>
		/// Label font, used by PlaceTest both to measure the text and to draw it.
		/// </summary>
		Font font = new Font(FontFamily.GenericSansSerif, 8);
		Brush brush = Brushes.Black;
		Pen pen = Pens.Black;
		/// <summary>
		/// Set by UpdatePosition; while empty, Render falls back to the map centre and heading.
		/// </summary>
		List<Position> positions = new List<Position>();
		/// <summary>
		/// Used as a set of street names already labelled in the current Render pass.
		/// </summary>
		Hashtable labels = new Hashtable();

		public IntersectionLabeller()
		{
		}

		public Font Font
		{
			get { return font; }
			set { font = value; }
		}

		public Brush Brush
		{
			get { return brush; }
			set { brush = value; }
		}

		public Pen Pen
		{
			get { return pen; }
			set { pen = value; }
		}


		/// <summary>
		/// Replaces all tracked positions with this one.
		/// </summary>
		public void UpdatePosition(LatLon location, double heading)
		{
			positions.Clear();
			positions.Add(new Position(location, heading));
		}

		/// <summary>
		/// Replaces the tracked positions with the contents of the array.
		/// </summary>
		public void UpdatePosition(Position[] positions)
		{
			this.positions.Clear();
			this.positions.AddRange(positions);
		}

		/// <summary>
		/// Fills a 5x5 dot centred on the location's screen point, covering x-2 to x+2.
		/// </summary>
		public void DrawPoint(Graphics gr, RenderContext rc, Brush br, LatLon ll)
		{
			int x,y;
			rc.Map.LatLontoXY(out x, out y, ll);
			gr.FillEllipse(br, new RectangleF(x-2, y-2, 5, 5));
		}

		/// <summary>
		/// Scratch state for one Render pass, passed through the recursive helpers. The sine and
		/// cosine of the negated heading are computed once here so PlaceTest can rotate every
		/// offset cheaply.
		/// </summary>
		class RenderState
		{
			/// <summary>
			/// VisitedNodes is keyed by link.linkid.offset and filled when a label is placed.
			/// VisitedLinks is keyed by LinkId and filled when a link is drawn from an endpoint.
			/// LeaveIntersection skips links found in either, which also ends its recursion.
			/// </summary>
			public Dictionary<uint, bool> VisitedNodes = new Dictionary<uint, bool>();
			public Dictionary<ulong, bool> VisitedLinks = new Dictionary<ulong, bool>();
			public Graphics Graphics;
			public double HeadingRadians;
			public RenderContext Context;

			public double SinHeading;
			public double CosHeading;
		}

		/// <summary>
		/// Labelling is requested only on threads that are not remote.
		/// </summary>
		public RenderMode RequiredRendermodes
		{
			get
			{
				if (Repository.CurrentThreadIsRemote)
					return RenderMode.None;
				return RenderMode.Labelling;
			}
		}

		public void Render(Graphics g, RenderContext rc)
		{
			if (Repository.CurrentThreadIsRemote)
				return;

			RenderState rco = new RenderState();
			rco.VisitedNodes = new Dictionary<uint, bool>();
			labels.Clear();
			rco.VisitedLinks = new Dictionary<ulong, bool>();
			rco.Graphics = g;
			rco.Context = rc;
			// The heading is negated before sin and cos, so offsets are rotated by the opposite of
			// the map rotation.
			rco.HeadingRadians = MathUtil.ConvertUnits(rco.Context.Map.Heading, DistanceUnit.DEGREES, DistanceUnit.RADIANS);
			rco.SinHeading = Math.Sin(-rco.HeadingRadians);
			rco.CosHeading = Math.Cos(-rco.HeadingRadians);

			// Every position shares rco, so a link or name labelled for one position is not
			// labelled again for another.
			if (positions.Count > 0)
			{
				foreach (Position pos in positions)
				{
					Render(rco, pos.Location, pos.Heading, true);
				}
			}
			else
				Render(rco, rc.Map.Center, rc.Map.Heading, true);
		}

		LatLon Median(LatLon a, LatLon b)
		{
			return new LatLon((a.Lat+b.Lat)/2.0, (a.Lon+b.Lon)/2.0);
		}

		/// <summary>
		/// Returns without drawing if the reverse geocode finds nothing within MaxDistance 0.001.
		/// Links are queried inside the box spanned by the found street's two endpoints, which
		/// gives the candidates that LeaveIntersection matches against those endpoints.
		/// </summary>
		void Render(RenderState rctx, LatLon ptInMap, double heading, bool drawLine)
		{
			GeoCodeFull gcf = LocalGeoCoder.ReverseGeoCodeDetailed(new ReverseGeoCodeArgs(ptInMap) { Heading = heading, MaxDistance = 0.001, Global = false });

			if (gcf == null)
				return;
			BoundingBox bb = new BoundingBox();
			bb.Add(gcf.StreetLink.FirstPoint);
			bb.Add(gcf.StreetLink.LastPoint);

			StreetLink[] links = DataQuery.QueryLinks(bb);

			// The current street is labelled first, starting from the geocoded intersection.
			Draw(rctx, gcf.Intersection, gcf.StreetLink);
			LeaveIntersection(rctx, gcf.StreetLink.FirstPoint, gcf.StreetLink.LastPoint, links);
		}

		bool LinkNearby(StreetLink test, LatLon ptInMap, double heading)
		{
			List<LatLon> latlons = new List<LatLon>(test.Points);

			int start;
			MathUtil.Distance(latlons, out start, ptInMap);

			double testheading = MathUtil.GetHeading(latlons[start], latlons[start+1]);
			double headingdiff = MathUtil.HeadingDiff(heading, testheading);
			
			return Math.Abs(headingdiff) <= 90;
		}

		/// <summary>
		/// For each unvisited link with an endpoint equal to pt, or failing that equal to maxDist,
		/// draws its label starting from that endpoint. Interchange and ramp links are then
		/// followed: the call recurses with the link's far end as the new pt and its near end as
		/// maxDist. For example, for a ramp A–B reached at A, the next call receives pt = B and
		/// maxDist = A. The link is added to VisitedLinks before recursing, so the walk cannot loop
		/// back along it.
		/// </summary>
		private void LeaveIntersection(RenderState rctx, LatLon pt, LatLon maxDist, StreetLink[] links)
		{
			// Draw all the _start_labels_
			foreach (StreetLink link in links)
			{
				if (!rctx.VisitedLinks.ContainsKey(link.LinkId) && !rctx.VisitedNodes.ContainsKey(link.linkid.offset))
				{
					if (link.Points[0].Equals(pt) || link.Points[link.Points.Length - 1].Equals(pt))
					{
						Draw(rctx, pt, link);
						rctx.VisitedLinks.Add(link.LinkId, true);

						if (link.Flags.INTERINTER || link.Flags.RAMP)
						{
							if (link.Points[0].Equals(pt))
								LeaveIntersection(rctx, link.LastPoint, link.FirstPoint, links);
							else
								LeaveIntersection(rctx, link.FirstPoint, link.LastPoint, links);
						}
					}
					else if (link.Points[0].Equals(maxDist) ||
						link.Points[link.Points.Length - 1].Equals(maxDist))
					{
						Draw(rctx, maxDist, link);
						rctx.VisitedLinks.Add(link.LinkId, true);

						if (link.Flags.INTERINTER || link.Flags.RAMP)
						{
							if (link.Points[0].Equals(maxDist))
								LeaveIntersection(rctx, link.LastPoint, link.FirstPoint, links);
							else
								LeaveIntersection(rctx, link.FirstPoint, link.LastPoint, links);
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks along the link from the firstPt end and stops at the first point where PlaceTest
		/// succeeds. Links with no name, or whose endpoints don't match firstPt, are skipped.
		/// </summary>
		void Draw(RenderState rctx, LatLon firstPt, StreetLink link)
		{
			if (link.Names.Length == 0 || link.Names[0].Trim().Length == 0)
				return;

			int direction, start, end;
			if (link.Points[0].EqualsNoZ(firstPt))
			{
				start = 0;
				direction = 1;
				end = link.Points.Length;
			}
			else if (link.Points[link.Points.Length - 1] == firstPt)
			{
				start = link.Points.Length - 1;
				direction = -1;
				end = -1;
			}
			else
				return;

			// The first candidate lies 5 pixels' worth of ground distance from the end, and each
			// failed try moves 15 pixels further on. For example, with 2 m pixels the candidates
			// fall at 10 m, 40 m, 70 m and so on along the link.
			double dist = MathUtil.ConvertUnits(rctx.Context.Map.PixelSizeMeters * 5, DistanceUnit.METERS, DistanceUnit.RADIANS);
			double kept = dist * 3;
			// Whole segments are consumed while the remaining distance covers them. The loop ends
			// when the walk reaches the link's other end, since end lies one step past it.
			while (start + direction != end)
			{
				double linkdist = link.Points[start].DistanceTo(link.Points[start+direction], DistanceUnit.RADIANS);
				if (dist >= linkdist)
				{
					dist -= linkdist;
					start += direction;
				}
				else
				{
					//vector add
					double w = dist/linkdist;
					LatLon pt = new LatLon((1-w) * link.Points[start].Lat + w * link.Points[start+direction].Lat,
							(1-w) * link.Points[start].Lon + w * link.Points[start+direction].Lon);

					if (PlaceTest(rctx,firstPt, link,pt))
						return;

					// After a failed try, the loop re-checks the same segment with the larger
					// distance and may move past it.
					dist += kept;
				}
			}
		}
		
		/// <summary>
		/// Tries to label the link's first name at pt and returns true only if it drew the label.
		/// It returns false for a name already labelled in this pass.
		/// </summary>
		private bool PlaceTest(RenderState rctx, LatLon firstPt, StreetLink link, LatLon pt)
		{
			if (link.Names.Length == 0 || string.IsNullOrEmpty(link.Names[0])) 
				return false;
			if (labels.ContainsKey(link.Names[0]))
				return false;

			SizeF textsize = rctx.Graphics.MeasureString(link.Names[0], font);

			int x,y;
			rctx.Context.Map.LatLontoXY(out x, out y, pt);

			// dy is negated because screen y grows downward while latitude grows upward.
			double dx = pt.Lon - firstPt.Lon;
			double dy = firstPt.Lat - pt.Lat;

			double x2 = rctx.CosHeading * dx - rctx.SinHeading * dy;
			double y2 = rctx.CosHeading * dy + rctx.SinHeading * dx;

            double labelSpacing = 20.0;
			int extendx, extendy;
			// A candidate lying on the intersection itself gets no leader line offset.
			if (dx == 0 && dy == 0)
			{
				extendx = 0;
				extendy = 0;
			}
			else
			{
				// Scales the offset so the leader line is about 20 px long, whatever the ground
				// distance. For example, at heading 0, dx=3e-4 and dy=4e-4 have length 5e-4, so
				// mult is 40000 and the extent is (12,16).
				double mult = labelSpacing/(double)Math.Sqrt(dx*dx + dy*dy);
				extendx = (int)(x2 * mult);
				extendy = (int)(y2 * mult);
			}

			System.Drawing.Rectangle labelpos = new System.Drawing.Rectangle(x + extendx, y + extendy, (int)textsize.Width, (int)textsize.Height);

			// A mostly horizontal leader centres the label vertically on the line end and puts the
			// label on the left if the line points left. Otherwise the label is centred
			// horizontally and goes above the line if it points up.
			if (Math.Abs(extendx) > Math.Abs(extendy))
			{
				labelpos.Y -= (int)textsize.Height/2;
				if (extendx < 0)
					labelpos.X -= (int)textsize.Width;
			}
			else
			{
				labelpos.X -= (int)textsize.Width/2;
				if (extendy < 0)
					labelpos.Y -= (int)textsize.Height;
			}

			// realpos keeps the unclipped box for drawing the text, while labelpos is clipped to
			// the map for the collision test and the bar.
			RectangleF realpos = new RectangleF(labelpos.X, labelpos.Y, labelpos.Width, labelpos.Height);


			if (labelpos.X < 0)
			{
				labelpos.Width += labelpos.X;
				labelpos.X = 0;
			}
			if (labelpos.X + labelpos.Width > rctx.Context.Map.Size.Width)
			{
				Size sz = rctx.Context.Map.Size;
				labelpos.Width = sz.Width - labelpos.X;
			}

			if (labelpos.Y < 0)
			{
				labelpos.Height += labelpos.Y;
				labelpos.Y = 0;
			}
			if (labelpos.Y + labelpos.Height > rctx.Context.Map.Size.Height)
				labelpos.Height = rctx.Context.Map.Size.Height - labelpos.Y;

			if (0 > labelpos.Height)
				return false;
			// Test checks that the overlay mask is free here, and Place reserves the box so later
			// labels avoid it.
			if (rctx.Context.Test(labelpos, 0, 0, RenderMask.Overlay))
			{
				rctx.Context.Place(labelpos, 0, 0, RenderMask.Overlay);

				// The bar runs along the label edge that faces the leader line's end.
				if (Math.Abs(extendx) > Math.Abs(extendy))
				{
					if (extendx < 0)
						rctx.Graphics.DrawLine(pen, labelpos.X+labelpos.Width, labelpos.Y, labelpos.X+labelpos.Width, labelpos.Y+labelpos.Height);
					else
						rctx.Graphics.DrawLine(pen, labelpos.X, labelpos.Y, labelpos.X, labelpos.Y+labelpos.Height);
				}
				else
				{
					if (extendy < 0)
						rctx.Graphics.DrawLine(pen, labelpos.X, labelpos.Y+labelpos.Height, labelpos.X+labelpos.Width, labelpos.Y+labelpos.Height);
					else
						rctx.Graphics.DrawLine(pen, labelpos.X, labelpos.Y, labelpos.X+labelpos.Width, labelpos.Y);
				}
				rctx.Graphics.DrawLine(pen, x, y, x+extendx, y+extendy);

				// Draw street name.
				rctx.Graphics.DrawString(link.Names[0], font, brush, realpos.X, realpos.Y-1);

				// Recording the name and offset stops the same name being labelled again and makes
				// LeaveIntersection skip links with this offset.
				labels[link.Names[0]] = true;
				rctx.VisitedNodes[link.linkid.offset] = true;
				return true;
			}

			return false;
		}

		/// <summary>
		/// An immutable location and heading pair, passed to UpdatePosition.
		/// </summary>
		public class Position
		{
			LatLon location;
			double heading;

			public Position(LatLon location, double heading)
			{
				this.location = location;
				this.heading = heading;
			}

			public LatLon Location { get { return location; } }
			public double Heading { get { return heading; } }
		}
	}
}
