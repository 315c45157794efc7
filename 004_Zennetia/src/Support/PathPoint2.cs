/*
 * A point on a chain of movement nodes, named by a node and an index into its outbound points.
 * Previous and Next each build the neighbouring point and the segment between them on first
 * access, then cache the result, null included. Each new segment is also stored as the neighbour's
 * opposite link, so both points share one segment.
 */
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;

namespace Support
{
	/// <summary>
	/// A point along a movement: a node and the index of one of its outbound points.
	/// Neighbouring points are found lazily.
	/// </summary>
	internal class PathPoint2
	{
		public MovementNode Node;
		public int Index;
		private PathSegment _previous;
		private bool _previousResolved;
		private PathSegment _next;
		private bool _nextResolved;

		public PathPoint2(MovementNode node, int index)
		{
			Node = node;
			Index = index;
		}

		public LatLon Position
		{
			get
			{
				if (Index == 0)
				{
					return Node.Location;
				}
				return Node.OutboundPoints[Index];
			}
		}

		public PathSegment Previous
		{
			get
			{
				if (!_previousResolved)
				{
					PathPoint2 point = null;
					if (Index > 0)
					{
						point = new PathPoint2(Node, Index - 1);
					}
					else if (Node.Prev != null)
					{
						if (Node.Prev.OutboundPoints.Length > 2)
						{
							// With four outbound points this steps back to index 2, the point that
							// Next hands on from.
							point = new PathPoint2(Node.Prev, Node.Prev.OutboundPoints.Length - 2);
						}
						else if (Node.Prev.OutboundPoints.Length == 2 && !Node.Prev.OutboundPoints[0].EqualsNoZ(Node.Prev.OutboundPoints[1]))
						{
							point = new PathPoint2(Node.Prev, 0);
						}
					}
					if (point != null)
					{
						point.Next = _previous = new PathSegment(point, this);
					}
					_previousResolved = true;
				}
				return _previous;
			}
			set
			{
				_previous = value;
				_previousResolved = true;
			}
		}

		public PathSegment Next
		{
			get
			{
				if (!_nextResolved)
				{
					PathPoint2 point = null;
					if (Node.Next != null)
					{
						// With four outbound points, indexes 0 and 1 advance within the node and
						// index 2 moves to the next node's index 0.
						if (Index + 2 < Node.OutboundPoints.Length)
						{
							point = new PathPoint2(Node, Index + 1);
						}
						else if (Node.OutboundPoints.Length > 2 || Node.OutboundPoints.Length == 2 && !Node.OutboundPoints[0].EqualsNoZ(Node.OutboundPoints[1]))
						{
							point = new PathPoint2(Node.Next, 0);
						}
					}
					if (point != null)
					{
						// The setter also marks the neighbour resolved.
						point.Previous = _next = new PathSegment(this, point);
					}
					_nextResolved = true;
				}
				return _next;
			}
			set
			{
				_next = value;
				_nextResolved = true;
			}
		}
	}
}
