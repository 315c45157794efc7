using System.Collections.Generic;
using System.Drawing;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;

namespace Support
{
    using Rectangle = System.Drawing.Rectangle;
	/// <summary>
	/// Builds the screen polygons for an arrow drawn along a movement.
	/// </summary>
	internal class MovementArrowRenderer
	{
		private Movement _movement;
		private RenderContext _context;
		/// <summary> Half the width of the arrow shaft, in metres. </summary>
		private double _halfWidth;
		/// <summary> Half the width of the arrow head, in metres. </summary>
		private double _headHalfWidth;
		/// <summary> Length of the arrow head, in metres. </summary>
		private double _headLength;
		/// <summary> How far the shaft reaches into the arrow head, in metres. </summary>
		private double _headInset;
		/// <summary> Remaining length of the arrow, in metres. </summary>
		private double _arrowLength;
		/// <summary> Distance of the tip past the end of the movement, in metres. </summary>
		private double _tipOffset;
		/// <summary> Vertical shift applied to placed rectangles in the tilted view. </summary>
		private int _perspectiveOffset;
		private PathPoint2 _start;
		private PathPoint2 _end;
		private List<Point[]> _polygons;

		public MovementArrowRenderer(Movement movement, RenderContext context, double length,
			double offset, double width, double height, double scale)
		{
			// Scales the lengths in pixels by the zoom-independent factor before turning them into
			// metres.
			length *= scale;
			offset *= scale;
			width *= scale;
			height *= scale;
			_movement = movement;
			_context = context;

			// Work out how many metres a pixel covers across the middle of the map.
			LatLon left = _context.Map.XYtoLatLon(0, _context.Map.Size.Height / 2);
			LatLon right = _context.Map.XYtoLatLon(_context.Map.Size.Width - 1, _context.Map.Size.Height / 2);
			// Metres per pixel measured across the middle row, e.g. 1200 m across an 800 px wide
			// map gives 1.5 m per pixel.
			double metresPerPixel = left.DistanceTo(right, DistanceUnit.METERS) / _context.Map.Size.Width;

			_halfWidth = metresPerPixel * width;
			// Head proportions follow the shaft width: with a 3 m half width the head is 7.5 m
			// half wide and 15 m long, and the shaft reaches 4.5 m into it.
			_headHalfWidth = _halfWidth * 2.5;
			_headLength = _halfWidth * 5d;
			_headInset = _halfWidth * 1.5;
			_arrowLength = metresPerPixel * length;
			_tipOffset = metresPerPixel * offset;
			// Only the 2.5D view shifts placed rectangles; the flat view uses no shift.
			_perspectiveOffset = _context.Map.Perspective == MapPerspective.TwoPointFiveD ? (int)height : 0;
			_polygons = new List<Point[]>();

			// Both ends start at the first node, then the end is walked forward segment by segment
			// until it reaches the last node of the movement.
			_start = _end = new PathPoint2(_movement.FirstNode, 0);
			while (_end.Node != _movement.LastNode)
			{
				_end = _end.Next.End;
			}
		}

		public Point ApplyPerspective(Point point)
		{
			return new Point(point.X, point.Y - _perspectiveOffset);
		}

		public List<Point[]> BuildPolygons()
		{
			// Returns null, not an empty list, when neither end of the movement lies on the map.
			if (!_context.Map.Contains(_start.Position) && !_context.Map.Contains(_end.Position))
			{
				return null;
			}
			Build();
			return _polygons;
		}

		private void Build()
		{
			PathPoint2 point = null;
			LatLon tip;
			bool passedStart;
			double distance;
			LatLon last;

			bool shortRoundabout = false;
			if ((_movement.MovementType & MovementType.Roundabout) != 0)
			{
				LatLon startPosition = _start.Position;
				// On a roundabout whose start and end lie closer than one shaft width, the tip
				// stays on the end point instead of running past it.
				shortRoundabout = startPosition.DistanceTo(_end.Position, DistanceUnit.METERS) < 2d * _halfWidth;
			}

			if (shortRoundabout)
			{
				tip = _end.Position;
				point = _end;
			}
			else
			{
				// Find where the tip of the arrow lies.
				point = _end;
				// Consumes whole segments past the movement end until the remaining tip offset
				// falls inside one segment.
				for (; point.Next != null && point.Next.Length < _tipOffset; point = point.Next.End)
				{
					_tipOffset -= point.Next.Length;
				}
				if (point.Next == null)
				{
					tip = point.Position;
				}
				else if (point.Next.Length > 1d)
				{
					tip = MathUtil.Interpolate(point.Position, point.Next.End.Position, _tipOffset / point.Next.Length);
				}
				else
				{
					tip = point.Position;
				}
			}

			// Walk back until there is room for the arrow head.
			passedStart = false;
			LatLon position = point.Position;
			distance = position.DistanceTo(tip, DistanceUnit.METERS);
			// Steps back until the point lies at least one shaft width from the tip; passing the
			// start marks that later length counts against the arrow length.
			while (distance < 2d * _halfWidth && point.Previous != null)
			{
				if (point.Node == _start.Node && point.Index == _start.Index)
				{
					passedStart = true;
				}
				point = point.Previous.Start;
				LatLon previousPosition = point.Position;
				distance = previousPosition.DistanceTo(tip, DistanceUnit.METERS);
			}
			// No room for a head anywhere behind the tip, so nothing is drawn.
			if (distance < 2d * _halfWidth)
			{
				return;
			}

			// Only distance covered after the start is subtracted from the arrow length; before
			// it, the head is drawn without using length up.
			if (distance >= _halfWidth + _headLength)
			{
				if (passedStart)
				{
					if (distance >= _arrowLength)
					{
						double fraction = _arrowLength / distance;
						AddHead(MathUtil.Interpolate(tip, point.Position, fraction), tip);
						return;
					}
					AddHead(point.Position, tip);
					_arrowLength -= distance;
				}
				else
				{
					AddHead(point.Position, tip);
				}
			}
			else
			{
				// Too short for shaft plus head, so the head is stretched forward past the tip to
				// the full half width plus head length.
				double fraction = (_halfWidth + _headLength) / distance;
				AddHead(point.Position, MathUtil.Interpolate(point.Position, tip, fraction));
				if (passedStart)
				{
					if (_arrowLength > _halfWidth + _headLength)
					{
						_arrowLength -= _halfWidth + _headLength;
					}
					else
					{
						return;
					}
				}
			}

			// Add shaft pieces behind the head until the arrow is long enough.
			last = point.Position;
			// Pieces shorter than one shaft width are skipped; the next piece then runs from the
			// same last point.
			while (_arrowLength >= 2d * _halfWidth)
			{
				if (point.Previous == null)
				{
					return;
				}
				if (point.Node == _start.Node && point.Index == _start.Index)
				{
					passedStart = true;
				}
				point = point.Previous.Start;
				double step = point.Position.DistanceTo(last, DistanceUnit.METERS);
				if (!(step < 2d * _halfWidth))
				{
					if (passedStart)
					{
						if (step >= _arrowLength)
						{
							double fraction = _arrowLength / step;
							AddShaft(MathUtil.Interpolate(last, point.Position, fraction), last);
							return;
						}
						AddShaft(point.Position, last);
						_arrowLength -= step;
					}
					else
					{
						AddShaft(point.Position, last);
					}
					last = point.Position;
				}
			}
		}

		private Point OffsetToScreen(LatLon origin, double heading, double angle, double distance)
		{
			return ToScreen(MathUtil.MoveAhead(origin, MathUtil.ToDegrees(heading) + angle, distance, DistanceUnit.METERS));
		}

		private Point ToScreen(LatLon location)
		{
			int x, y;
			_context.Map.LatLontoXY(out x, out y, location);
			return new Point(x, y);
		}

		private void AddPolygon(params Point[] points)
		{
			_polygons.Add(points);
		}

		/// <summary> Adds the arrow head, pointing from <paramref name="from"/> to <paramref name="to"/>. </summary>
		private void AddHead(LatLon from, LatLon to)
		{
			double heading = MathUtil.ToRadians(MathUtil.GetHeading(from, to));
			double length = from.DistanceTo(to, DistanceUnit.METERS);
			Point tipPoint = ToScreen(to);

			// Neck is where the shaft ends inside the head, measured back from the tip.
			LatLon neck = MathUtil.Interpolate(to, from, (_headLength - _headInset) / length);
			Point neckPoint = ToScreen(neck);
			LatLon neckLeft = MathUtil.MoveAhead(neck, MathUtil.ToDegrees(heading) - 90d, _halfWidth, DistanceUnit.METERS);
			LatLon neckRight = MathUtil.MoveAhead(neck, MathUtil.ToDegrees(heading) + 90d, _halfWidth, DistanceUnit.METERS);

			LatLon headBase = MathUtil.Interpolate(to, from, _headLength / length);
			Point headBasePoint = ToScreen(headBase);
			LatLon barbLeft = MathUtil.MoveAhead(headBase, MathUtil.ToDegrees(heading) - 90d, _headHalfWidth, DistanceUnit.METERS);
			Point barbLeftPoint = ToScreen(barbLeft);
			LatLon barbRight = MathUtil.MoveAhead(headBase, MathUtil.ToDegrees(heading) + 90d, _headHalfWidth, DistanceUnit.METERS);
			Point barbRightPoint = ToScreen(barbRight);

			LatLon tailLeft = MathUtil.MoveAhead(from, MathUtil.ToDegrees(heading) - 90d, _halfWidth, DistanceUnit.METERS);
			Point tailLeftPoint = ToScreen(tailLeft);
			LatLon tailRight = MathUtil.MoveAhead(from, MathUtil.ToDegrees(heading) + 90d, _halfWidth, DistanceUnit.METERS);
			Point tailRightPoint = ToScreen(tailRight);
			Point tailPoint = ToScreen(from);

			// Where the shaft edges meet the sides of the head.
			double along, across;
			// The intersection parameter places each shoulder on its shaft edge where that edge
			// meets the line from neck to barb.
			MathUtil.TrySolveIntersection(tailLeft, neckLeft, neck, barbLeft, out along, out across);
			LatLon shoulderLeft = MathUtil.Interpolate(tailLeft, neckLeft, along);
			Point shoulderLeftPoint = ToScreen(shoulderLeft);
			MathUtil.TrySolveIntersection(tailRight, neckRight, neck, barbRight, out along, out across);
			LatLon shoulderRight = MathUtil.Interpolate(tailRight, neckRight, along);
			Point shoulderRightPoint = ToScreen(shoulderRight);

			AddPolygon(new Point[] { shoulderLeftPoint, barbLeftPoint, tipPoint, barbRightPoint, shoulderRightPoint });
			AddPolygon(new Point[] { tailLeftPoint, shoulderLeftPoint, neckPoint, shoulderRightPoint, tailRightPoint });

			// Reserve the space taken by the arrow.
			double bearing = MathUtil.PixelBearing(tailPoint, tipPoint);
			int width = (int)MathUtil.DistanceBetween(tailPoint, tipPoint);
			int height = (int)MathUtil.DistanceBetween(tailLeftPoint, tailRightPoint);
			// Two rectangles are reserved, one for the whole arrow and one for the head, both
			// rotated to the arrow's bearing.
			_context.Place(new System.Drawing.Rectangle(ApplyPerspective(tailLeftPoint), new Size(width, height)), 0, bearing);
			width = (int)MathUtil.DistanceBetween(headBasePoint, tipPoint);
			height = (int)MathUtil.DistanceBetween(barbLeftPoint, barbRightPoint);
			_context.Place(new System.Drawing.Rectangle(ApplyPerspective(barbLeftPoint), new Size(width, height)), 0, bearing);
		}

		/// <summary> Adds a shaft piece from <paramref name="from"/> to <paramref name="to"/> with a rounded front end. </summary>
		private void AddShaft(LatLon from, LatLon to)
		{
			int arcSteps = 5;
			Point[] points = new Point[arcSteps + 2];
			double heading = MathUtil.ToRadians(MathUtil.GetHeading(from, to));
			points[0] = OffsetToScreen(from, heading, -90d, _halfWidth);
			points[points.Length - 1] = OffsetToScreen(from, heading, 90d, _halfWidth);
			int step;
			double angle;
			for (step = 0; step < arcSteps; step++)
			{
				// Spreads the arc evenly from -90 to 90 degrees, so five steps give -90, -45, 0,
				// 45 and 90.
				angle = 180d * ((double)step / (arcSteps - 1)) - 90d;
				points[step + 1] = OffsetToScreen(to, heading, angle, _halfWidth);
			}
			AddPolygon(points);

			// Reserve the space taken by the shaft.
			double bearing = MathUtil.PixelBearing(points[0], points[1]);
			// Width runs from the back centre to the middle arc point, which is the front of the
			// rounded end.
			int width = (int)MathUtil.DistanceBetween(ToScreen(from), points[(arcSteps + 1) / 2]);
			int height = (int)MathUtil.DistanceBetween(points[0], points[points.Length - 1]);
			_context.Place(new System.Drawing.Rectangle(ApplyPerspective(points[0]), new Size(width, height)), 0, bearing);
		}
	}
}
