using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;
using static Zennetia.SyraLor.Routing.Intersection;

namespace Zennetia.SyraLor.InternalAPI.Routing.AccessPath
{
	/// <summary>
	/// Describes a specific path (Approach or Departure) to or from a vehicle and a stop location.
	/// </summary>
	[JSONSerializable]
	public class AccessPath
	{
		// 3 meters is 10 feet
		internal const double OnStreetInferenceThresholdMeters = 3.0;
		/// <summary>
		/// Snap threshold given to every request point rebuilt by
		/// GetAPRequestFromExistingControlPoints.
		/// </summary>
		internal const float DefaultSnapThreshold = 10.0f;

		private AccessPathRequest apr;

		/// <summary>
		/// If this is true it means that AccessPath has been generated from an AccessPathRequest.
		/// For example, if an AccessPathRequest was used in a JSON request and the 
		/// RouteStop.Approaches list was empty, the generated access paths will be returned
		/// because the AccessPathRequest is useful information.
		/// </summary>
		internal bool GeneratedFromAPR;

		public readonly Version MinVersion = InternalJSONFormatter.CurrentVersion;

		#region DefaultConstructors

		/// <summary>
		/// Initializes a new instance of AccessPath
		/// </summary>
		public AccessPath()
		{
			// An empty path has no key points, so validation of it passes without errors.
			SyraLorLicense.CheckCanUseAccessPaths();
			this.Points = new List<PathPoint>();
			this.ValidateAccessPath();
		}

		/// <summary>
		/// Initializes a new instance of AccessPath with a preset list of access points
		/// </summary>
		/// <param name="points">A list of points comprising the access path</param>
		internal AccessPath(List<PathPoint> points)
		{
			this.Points = points;
			this.ValidateAccessPath();
		}

		#endregion DefaultConstructors

		/// <summary>
		/// Automatically generates key points to route a single approach or departure.
		/// </summary>
		/// <param name="request">The access path request used to generate key points</param>
		public AccessPath(AccessPathRequest request)
		{
			SyraLorLicense.CheckCanUseAccessPaths();

			// Exactly one of approach and departure must be set; a request with both or neither is
			// rejected.
			if (request.IsApproach == request.IsDeparture)
				throw new InvalidOperationException("AccessPath must be either an approach or a departure.");

			request.CheckForErrors();
			this.AccessPathRequest = request;

			// If we don't have a GeoStream repository on this thread then just use the built-in
			//  algorithm to generate access paths.
			if (Repository.CurrentThreadRepository is GeoStreamRepository)
			{
				// The server supplies the points, and this constructor returns before the local
				// ValidateAccessPath call.
				InitializeAccessPathFromRemoteServer(request);
				return;
			}

			this.Points = new List<PathPoint>();

			// 1. The snap and segment and route tasks are separate so they can be tested separately.
			List<PathSegment> segments = SnapAndSegmentPoints(request);
			// Points are appended in the order the request enumerates them for this direction.
			// They are reversed afterwards only when the request asks for it.
			RoutePathSegments(segments);

			if (request.NeedsReversal(request.IsApproach))
				this.Points.Reverse();

			this.ValidateAccessPath();
		}
		
		/// <summary>
		/// Initializes this AccessPath from its Xml representation
		/// <i>(Normally generated using the <see cref="GetXml"/> method)</i>
		/// </summary>
		/// <param name="pathNode">The XmlNode of an AccessPath</param>
		internal AccessPath(XmlElement pathNode)
		{
			SyraLorLicense.CheckCanUseAccessPaths();

			List<PathPoint> tempPoints = new List<PathPoint>();
			foreach (XmlElement node in pathNode.ChildNodes)
			{
				if (node.Name == "AccessPathRequest")
					AccessPathRequest = new AccessPathRequest(node);

				if (node.Name == "PathPoint")
				{
					string s = node.GetAttribute("Location");
					// Unfortunately we can no longer make the PrevLinkID or NextLinkID mandatory.
					// They are optional for PathPoint instances that are off street.
					if (node.HasAttribute("IsOnStreet") &&
						node.HasAttribute("PointType") &&
						node.HasAttribute("IsKeyPoint"))
					{
						PathPoint.PointType np = (PathPoint.PointType) Enum.Parse(typeof (PathPoint.PointType),
																				  node.GetAttribute("PointType"),
																				  true);
						LatLon npnp = new LatLon(s);
						// The comparison ignores case; any value other than "true" reads as false.
						bool b = node.GetAttribute("IsOnStreet").ToLower().Equals("true");
						bool iKeyPoint = node.GetAttribute("IsKeyPoint").ToLower().Equals("true");

						// A missing link id falls back to OffStreetLinkId, the same value GetXml
						// leaves unwritten.
						ulong prevLinkID = node.HasAttribute("PrevLinkId") ? Convert.ToUInt64(node.GetAttribute("PrevLinkId")) : Link.OffStreetLinkId;
						ulong nextLinkID = node.HasAttribute("NextLinkId") ? Convert.ToUInt64(node.GetAttribute("NextLinkId")) : Link.OffStreetLinkId;
						tempPoints.Add(new PathPoint(np, npnp, b, iKeyPoint, prevLinkID, nextLinkID));
					}
					else
						throw new ArgumentException("Invalid XML. PathPoint element requires attributes IsOnStreet, PointType and IsKeyPoint.");
				}
			}

			// AccessPath can either contain Points for being an approach or departure XOR an AccessPathRequest
			// which is used to dynamically generate points.
			if (tempPoints.Count > 0)
				Points = tempPoints;
			else if (AccessPathRequest != null && AccessPathRequest.ControlPoints.Count > 0)
			{
				// If users don't supply a list of AccessPath Points (which are the means of routing, practically) then generate
				// the AccessPath from the AccessPathRequest (which explains what should be routed).
				AccessPath ap = new AccessPath(AccessPathRequest);
				this.Points = ap.Points;
				this.GeneratedFromAPR = true;
			}
			else
				throw new ArgumentException("Invalid XML. <AccessPath> Elements must contain a list of <PathPoint> elements.\nOr an <AccessPathResquest>.");

			this.ValidateAccessPath();
		}

		/// <summary>
		/// Preserves the request used to make the ap where relevant
		/// </summary>
		public AccessPathRequest AccessPathRequest
		{
			get { return apr; }
			internal set { apr = value; }
		}

		/// <summary>
		/// The id of an access path to use for association.
		/// </summary>
		[OptionalMember]
		[Serialize(StartAtVersion = "4.4.5.0")]
		internal string Id
		{
			get { return AccessPathRequest == null ? "" : AccessPathRequest.Id; }
		}

		/// <summary>
		/// Tells us whether the intended path is going to the destination, or coming from it.
		/// </summary>
		[Serialize(StartAtVersion = "4.4.5.0")]
		[OptionalMember]
		internal bool IsApproach
		{
			get { return AccessPathRequest != null && AccessPathRequest.IsApproach; }
		}

		/// <summary>
		/// Tells us whether the intended path is going away from the destination.
		/// </summary>
		[OptionalMember]
		[Serialize(StartAtVersion = "4.4.5.0")]
		internal bool IsDeparture
		{
			get { return AccessPathRequest != null && AccessPathRequest.IsDeparture; }
		}

		/// <summary>
		/// The points of this access path.
		/// </summary>
		[Serialize]
		internal List<PathPoint> Points { get; set; }

		/// <summary>
		/// Serialize this AccessPath to an X/HTML document
		/// </summary>
		/// <param name="doc">The document to create this XML fragment with</param>
		/// <returns>The XmlElement representing this AccessPath</returns>
		internal XmlElement GetXml(XmlDocument doc)
		{
			XmlElement ap = doc.CreateElement("AccessPath");

			if (this.AccessPathRequest != null)
			{
				var aprNode = this.AccessPathRequest.GetXml(doc);
				ap.AppendChild(aprNode);
			}
			
			foreach (PathPoint point in Points)
			{
				XmlElement pointNode = doc.CreateElement("PathPoint");

				XmlAttribute locationAttr = doc.CreateAttribute("Location");
				XmlAttribute isOnStreetAttr = doc.CreateAttribute("IsOnStreet");
				XmlAttribute isKeyPointAttr = doc.CreateAttribute("IsKeyPoint");
				XmlAttribute isAttr = doc.CreateAttribute("PointType");

				locationAttr.Value = point.Point.ToStringWithZ();
				isOnStreetAttr.Value = point.IsOnStreet.ToString();
				isKeyPointAttr.Value = point.IsKeyPoint.ToString();
				isAttr.Value = point.Type.ToString();

				pointNode.Attributes.Append(locationAttr);
				pointNode.Attributes.Append(isOnStreetAttr);
				pointNode.Attributes.Append(isKeyPointAttr);
				pointNode.Attributes.Append(isAttr);

				// If this point is on a link in our set it might have a previous link id and/or next link id.
				if (point.IsKeyPoint && point.IsOnStreet)
				{
					// Link ids are written only when set, so reading the XML back gives the same
					// OffStreetLinkId defaults.
					if (point.PrevLinkID != Link.OffStreetLinkId) // previous links are optional
					{
						XmlAttribute plidAttr = doc.CreateAttribute("PrevLinkId");
						plidAttr.Value = point.PrevLinkID.ToString();
						pointNode.Attributes.Append(plidAttr);
					}
					if (point.NextLinkID != Link.OffStreetLinkId)// Are any to the Next points required ?
					{
						XmlAttribute nlidAttr = doc.CreateAttribute("NextLinkId");
						nlidAttr.Value = point.NextLinkID.ToString();
						pointNode.Attributes.Append(nlidAttr);
					}
				}

				ap.AppendChild(pointNode);
			}

			return ap;
		}

		/// <summary>
		/// Returns the AccessPath points in Travel Order
		/// </summary>
		/// <returns><see cref="PathPoint"/></returns>
		internal IEnumerable<PathPoint> PointsInTravelOrder(RouteStop stop, bool isDeparting)
		{
			if (this.Points.Count == 0)
				return this.Points;

			// In travel order a departure starts at the stop and an approach ends there. A
			// reversed copy is returned, so the stored list keeps its order.
			if ((isDeparting && Points[0].Point != stop.Location) || (!isDeparting && Points[0].Point == stop.Location))
			{
				// List<T> has a reverse, but PathPoint is not immutable (Point and IsOnStreet are readonly),
				// so to be safe we construct a brand new set for our enumeration.
				var result = new List<PathPoint>(this.Points);
				result.Reverse();
				return result;
			}

			return this.Points;
		}

		/// <summary>
		/// Returns the list of access points for this approach or departure. We will only validate that this AccessPath
		/// has keypoints that adjoin the stop point and the merge point.
		/// </summary>
		/// <remarks>
		/// We validate:
		///	1)	Consecutive points have the right link ID relations.
		///	2)	If there are more than two points, implicit points must be on street, sandwiched between on street path points,
		///		and cannot be in the first or last position (as they are not explicitly provided by the user).
		/// </remarks>
        public void ValidateAccessPath()
        {
            List<PathPoint> stopToEndPoints = PathPoint.GetKeyPoints(Points);

            string stopToEndPointsErrorMessage = ValidateKeyPoints(stopToEndPoints);
            // Key points may be stored stop-to-end or end-to-stop. The path is rejected only when
            // neither direction passes.
            stopToEndPoints.Reverse();
            string endToStopPointsErrorMessage = ValidateKeyPoints(stopToEndPoints);

            if (stopToEndPointsErrorMessage != string.Empty && endToStopPointsErrorMessage != string.Empty)
                throw new ArgumentException("Not a valid Approach:\n" +
                    stopToEndPointsErrorMessage + "\n\nOr Departure:\n" + endToStopPointsErrorMessage);

            for (int i = 0; i < Points.Count; ++i)
            {
                PathPoint pathPoint = Points[i];
                // An implicit point may only sit second or second-to-last. With 5 points, only
                // indexes 1 and 3 qualify.
                if (pathPoint.Type == PathPoint.PointType.Implicit && i != 1 && i != Points.Count - 2)
                {
                    throw new ArgumentException(string.Format("'Implicit' PathPoint is not allowed in position {0} of {1}.", i + 1, Points.Count));
                }

                if (Points[i].Type == PathPoint.PointType.Implicit && !Points[i].IsOnStreet)
                {
                    throw new ArgumentException(string.Format("'Implicit' PathPoint in position {0} of {1} must be onstreet.", i + 1,
                                                        Points.Count));
                }

                // The earlier checks restrict i to 1 or Count-2. With more than two points, both
                // neighbours therefore exist for the indexing below.
                if (Points[i].Type == PathPoint.PointType.Implicit && Points.Count > 2)
                {
                    PathPoint nextPoint = Points[i + 1];
                    if (!nextPoint.IsOnStreet)
                    {
                        PathPoint prevPoint = Points[i - 1];
                        if (!prevPoint.IsOnStreet)
                        {
                            throw new ArgumentException(
                                string.Format("'Implicit' PathPoint in position {0} of {1} must have an OnStreet PathPoint adjacent to itself.", i + 1,
                                              Points.Count));
                        }
                    }
                }
            }

            if (this.AccessPathRequest != null)
                this.AccessPathRequest.Validate();
        }

		internal string ValidateKeyPoints(List<PathPoint> keyPoints)
		{
			// check the next link and previous link of key points
			for (int i = 0; i < keyPoints.Count; ++i)
			{
				if (!keyPoints[i].IsOnStreet)
				{
					if (keyPoints[i].NextLinkID != Link.OffStreetLinkId)
					{
						return string.Format("Extraneous Next Link Id on Point {0}.", keyPoints[i].Point.ToStringWithZ());
                    }
                    else if (keyPoints[i].PrevLinkID != Link.OffStreetLinkId)
                    {
                        return string.Format("Extraneous Previous Link Id on Point {0}.", keyPoints[i].Point.ToStringWithZ());
                    }
                }
                else
                {
                    // Between two consecutive on-street key points, this point's PrevLinkID must
                    // equal the following point's NextLinkID. Only the first problem found is
                    // reported, and an empty string means the list is valid.
                    if (i < keyPoints.Count - 1 && keyPoints[i + 1].IsOnStreet)
                    {
                        if (keyPoints[i].PrevLinkID == Link.OffStreetLinkId)
                        {
                            return string.Format("Missing previous Link Id on Point {0}.", keyPoints[i].Point.ToStringWithZ());
                        }
                        else if (keyPoints[i].PrevLinkID != keyPoints[i + 1].NextLinkID)
                        {
                            return keyPoints[i + 1].NextLinkID == Link.OffStreetLinkId
                                       ? string.Format("Missing next Link Id on Point {0}.", keyPoints[i + 1].Point.ToStringWithZ())
                                       : string.Format("Mismatch Link Id:\nPoint\t{0} prev:\t{1}\nOther\t{2} next:\t{3}", keyPoints[i].Point.ToStringWithZ(),
                                                       keyPoints[i].PrevLinkID, keyPoints[i + 1].Point.ToStringWithZ(), keyPoints[i + 1].NextLinkID);
						}
					}
					
					// This is the mirror of the check above, comparing against the preceding
					// on-street key point.
					if (i > 0 && keyPoints[i - 1].IsOnStreet)
					{
						if (keyPoints[i].NextLinkID == Link.OffStreetLinkId)
						{
							return string.Format("Missing next Link Id on Point {0}.", keyPoints[i].Point.ToStringWithZ());
                        }
                        else if (keyPoints[i].NextLinkID != keyPoints[i - 1].PrevLinkID)
                        {
                            return keyPoints[i - 1].NextLinkID == Link.OffStreetLinkId
                                       ? string.Format("Missing previous Link Id on Point {0}.", keyPoints[i - 1].Point.ToStringWithZ())
                                       : string.Format("Mismatch Link Id:\nPoint\t{0} next:\t{1}\nOther\t{2} prev:\t{3}", keyPoints[i].Point.ToStringWithZ(),
                                                       keyPoints[i].PrevLinkID, keyPoints[i - 1].Point.ToStringWithZ(), keyPoints[i - 1].NextLinkID);
						}
					}
				}
			}

			return string.Empty;
		}

		#region private methods

		/// <summary>
		/// Returns a list of path segments.
		/// </summary>
		/// <remarks>
		/// Key points are snapped and clustered into onstreet or offstreet sections. Implicit and explicit off-street, and implicit on-street
		/// points are also detected.
		/// </remarks>
		private List<PathSegment> SnapAndSegmentPoints(AccessPathRequest request)
		{
			// 1. Snap the key points and add them to their appropriate segments.
			// Note that after each iteration we will no longer have a reference to the last point snapped. Use prevPoint.
			PathPoint prevPoint = new PathPoint(PathPoint.PointType.Control, LatLon.Empty, false, false);
			List<PathSegment> segments = new List<PathSegment>();

			List<RequestPoint> requestPoints = new List<RequestPoint>(request.GetEnumerator(request.IsApproach));
			// Process the key points snapping them if necessary.
			for (int i = 0; i < requestPoints.Count; ++i)
			{
				RequestPoint requestPoint = requestPoints[i];

				PathPoint? implicitPathPoint = null; // Nullable.
				PathPoint pathPoint = SnapCheckIfOnStreet(requestPoint, request.StopLocation, out implicitPathPoint);

				// Ignore the implicit pathpoint if the last one was offstreet because we can't use back-track on off-street points.
				// Off-street implicit points will be detected just below.
				if (implicitPathPoint != null)
				{
					// When the first point is snapped, the next request point is snapped a second
					// time (an extra reverse geocode) to see whether it is on street. If it is
					// not, the implicit point is dropped.
					if (prevPoint.Point != LatLon.Empty && !prevPoint.IsOnStreet)
					{
						implicitPathPoint = null;
					}else if (prevPoint.Point == LatLon.Empty && i < requestPoints.Count - 1)
					{
						PathPoint? nextPathPoint;
						var snappedNextPoint = SnapCheckIfOnStreet(requestPoints[i + 1], request.StopLocation, out nextPathPoint);

						if (!snappedNextPoint.IsOnStreet)
						{
							implicitPathPoint = null;
						}
					}
				}
				
				// Near-duplicate on-street points are skipped. Because prevPoint is not updated on
				// a skip, distance is always measured from the last kept point. The stop location
				// and Prohibit points are never merged away.
				if (prevPoint.Point != LatLon.Empty && prevPoint.IsOnStreet && pathPoint.IsOnStreet && pathPoint.Point != request.StopLocation &&
					requestPoint.SnapBehavior != RequestPoint.Snap.Prohibit)
				{
					double d = prevPoint.Point.DistanceTo(pathPoint.Point, DistanceUnit.METERS);
					if (d == 0.0 || d <= request.MergeControlPointsThresholdMeter)
						continue; // Ignore duplicates and points close to one another.
				}

				prevPoint = pathPoint;
				PathSegment currentSegment;
				if (segments.Count > 0)
				{
					currentSegment = segments[segments.Count - 1];

					// Add implicit point to the previous segment.
					if (requestPoint.SnapBehavior == RequestPoint.Snap.Insert && implicitPathPoint != null && currentSegment.IsOnStreet)
						currentSegment.Points.Add(implicitPathPoint.Value);

					// A change between on street and off street starts a new segment. This lets
					// each on-street run be routed on its own.
					if (currentSegment.IsOnStreet != pathPoint.IsOnStreet)
					{
						currentSegment = new PathSegment(pathPoint.IsOnStreet);
						segments.Add(currentSegment);
					}
					currentSegment.Points.Add(pathPoint);
				}
				else // Very first point.
				{
					currentSegment = new PathSegment(pathPoint.IsOnStreet);
					currentSegment.Points.Add(pathPoint);
					segments.Add(currentSegment);

					// Add implicit point to the new segment.
					if (requestPoint.SnapBehavior == RequestPoint.Snap.Insert && implicitPathPoint != null && !currentSegment.IsOnStreet)
					{
						currentSegment = new PathSegment(true);
						segments.Add(currentSegment);
						currentSegment.Points.Add(implicitPathPoint.Value);
					}
				}
			}
			
			return segments;
		}

		internal static Directions GetAPDirectionsForSegment(PathSegment segment)
		{
			using (var r = new Route())
			{
				// With U-turns disallowed, a route that has to double back goes around instead of
				// reversing on the spot.
				r.Strategy.AllowUTurns = false;
				for (int i = 0; i < segment.Points.Count; ++i)
				{
					PathPoint pt = segment.Points[i];
					// The ends become stops and the inner points become waypoints, so the route
					// passes through the segment's points in order.
					if (i == 0 || i == segment.Points.Count - 1)
					{
						r.AddStopAtEnd(new RouteStop(pt.Point));
					}
					else
					{
						r.AddStopAtEnd(new Waypoint(pt.Point));
					}
				}

				return r.GetQuickDirections();
			}
		}

		/// <summary>
		/// Add segments of a route to the PathPoint list
		/// </summary>
		/// <param name="ap">AccessPath</param>
		/// <param name="dirLinks">The directional links to add to the segment</param>
		internal static void AddSegmentToPoints(AccessPath ap, DirectionLink[] dirLinks, PathSegment segment)
		{
			// It is possible to route through the same point multiple times, so a segment index counter is required.
			int segmIdx = 0;

			for (int i = 0; i < dirLinks.Length; ++i)
			{
				DirectionLink dirLink = dirLinks[i];   // The directional link
				
				// For each point on the directional link, add a new Pathpoint to the AccessPath.
				for (int j = 0; j < dirLink.Points.Length; ++j)
				{
					LatLon point = dirLink.Points[j], prev, next;
					StreetLink streetLink = dirLink.GetStreetLink();

					// From the RPC directions API some will return directional links with a single point in them. 
					// This only seems evident with routes that contain loops (45 right, 360.00 unnamed right),
					// which are illigal by definition in AccessPaths.
					bool keyPoint = segment.Points[segmIdx].Point.Equals(point);

					segmIdx += keyPoint ? 1 : 0;

					if (j == 0)
					{
						// The previous link's second-to-last point is used. The result is Empty at
						// the start of the path or when that link has fewer than two points.
						int idx = i - 1;
						prev = idx >= 0 && dirLinks[idx].Points.Length >= 2
						       	? dirLinks[idx].Points[dirLinks[idx].Points.Length - 2]
						       	: LatLon.Empty;
					}
					else
						prev = dirLink.Points[j - 1];

					if (j == dirLink.Points.Length - 1)
					{
						// The next link's second point is used. The result is Empty at the end of
						// the path or when that link has fewer than two points.
						int idx = i + 1;
						next = idx < dirLinks.Length && dirLinks[idx].Points.Length >= 2
						       	? dirLinks[idx].Points[1]
						       	: LatLon.Empty;
					}
					else
						next = dirLink.Points[j + 1];
					// Special cases to deal with directly repeating the same point twice (For example a loop where it does a U-turn and come back continuing in
					// the same direction) These need to be keypoints but are not caught by the start/end points
					// of the directional links, or by checking whether they are repeated as the price iterator doesn't artificially create secondary points.
					bool firstInDirLink = streetLink.FirstPoint == point;
					bool lastInDirLink = streetLink.LastPoint == point;
					bool firstInAP = i == 0 && j == 0;
					bool lastInAP = i == dirLinks.Length - 1 && j == dirLink.Points.Length - 1;
					// Equal neighbours mean the path doubles back through this point, so the point
					// must be a key point.
					bool repeated = prev.Equals(next);

					// definitely a keypoint if it is in the current directional array at the ends and the point is identical.
					bool isKeyPoint = firstInDirLink || lastInDirLink || firstInAP || lastInAP || repeated;

					// A key point at the end of this link takes the link as PrevLinkID, and one at
					// its start takes it as NextLinkID. A doubled-back point takes it for both.
					ulong previousLinkId = (isKeyPoint && dirLink.Points[dirLink.Points.Length - 1] == point) || repeated
					                       	? dirLink.LinkId
					                       	: Link.OffStreetLinkId;
					ulong nextLinkId = (isKeyPoint && dirLink.Points[0] == point) || repeated ? dirLink.LinkId : Link.OffStreetLinkId;

					PathPoint ptPoint =
						new PathPoint(keyPoint ? ControlOrImpicit(point, segment) : PathPoint.PointType.Direction, point,
						              true, // always on street
						              isKeyPoint, // key point if is about to be added to a keypoint, or last point link, or first point of the first link
						              previousLinkId, nextLinkId); // assign correct previous link and next link


					// The DirectionsAPI may return duplicates, so only add unique points
					ap.MergePointIfDuplicateOfPrevious(ptPoint, ap.Points);
				}
			}
		}

		private void RouteOnStreetPathSegment(PathSegment segment)
		{
			Directions apDirections = GetAPDirectionsForSegment(segment);
			AddSegmentToPoints(this, apDirections.GetDirectionLinks(), segment);
		}

		private static PathPoint.PointType ControlOrImpicit(LatLon point, PathSegment segment)
		{
			PathPoint px = segment.Points[0];
			if (px.Type == PathPoint.PointType.Implicit && px.Point == point)
				return PathPoint.PointType.Implicit;

			px = segment.Points[segment.Points.Count - 1];
			if (px.Type == PathPoint.PointType.Implicit && px.Point == point)
				return PathPoint.PointType.Implicit;

			return PathPoint.PointType.Control;
		}

		private void RoutePathSegments(List<PathSegment> segments)
		{
			foreach (PathSegment segment in segments)
			{
				// Off-street segments and single-point on-street segments are not routed. Their
				// points are added directly as on-street or off-street control key points.
				if (segment.IsOnStreet && segment.Points.Count > 1)
				{
					RouteOnStreetPathSegment(segment);
				}
				else // Keypoints and implicit points.
				{
					foreach (PathPoint point in segment.Points)
					{
						PathPoint p = new PathPoint(
							PathPoint.PointType.Control, point.Point, point.IsOnStreet, true);
						MergePointIfDuplicateOfPrevious(p, this.Points);
					}
				}
			}
		}

		private void InitializeAccessPathFromRemoteServer(AccessPathRequest request)
		{
			JSONCall c = new JSONCall("Route.ashx");
			GeoStreamRepository repo = Repository.CurrentThreadRepository as GeoStreamRepository;

			var rs = (RouteStop) c.Invoke(repo,"GetRouteStopWithAccessPaths",
				Internal.GeoStreamMode.NotSpecified,
				new object[] {new AccessPathRequest[] {request}});

			// Only the first approach or departure in the server's reply is used, matching the
			// single request sent.
			if (request.IsApproach)
			{
				this.Points = rs.Approaches[0].Points;
			}
			else
			{
				this.Points = rs.Departures[0].Points;
			}
		}

		/// <summary>
		/// Appends the point to the list, merging it into the last element when both are at the same location
		/// </summary>
		/// <param name="point">Point to add to the list <paramref name="list"/></param>
		/// <param name="list">List to append to</param>
		private void MergePointIfDuplicateOfPrevious(PathPoint point, List<PathPoint> list)
		{
			// Empty locations and a null list are ignored.
			if (point.Point != LatLon.Empty && list != null)
			{
				if (list.Count == 0)
				{
					list.Add(point);
					return;
				}

				PathPoint prevPoint = list[list.Count - 1];

				if (point.Point != prevPoint.Point)
				{
					list.Add(point);
					return;
				}

				// 1. The list is not empty as we've checked that already in the first if condition.
				// 2. We know that the point is at the same location as the last one.
				// 3. Merge the last access path to store the link ids if possible.

				prevPoint.IsKeyPoint |= point.IsKeyPoint;
				// Link ids already on the earlier point are kept; only missing ones are filled
				// from the duplicate.
				if (prevPoint.PrevLinkID == Link.OffStreetLinkId)
				{
					prevPoint.PrevLinkID = point.PrevLinkID;
				}
				if (prevPoint.NextLinkID == Link.OffStreetLinkId)
				{
					prevPoint.NextLinkID = point.NextLinkID;
				}

				// Assume all onstreet segments are unique, so the last point is of the same segment since
				// the preceding point has the same location.
				list.RemoveAt(list.Count - 1);
				list.Add(prevPoint);
			}
		}

		private static PathPoint SnapCheckIfOnStreet(RequestPoint reqPoint, LatLon stopLocation, out PathPoint? implicitPathPoint)
		{
			implicitPathPoint = null;
			var reverseGeoCode = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(reqPoint.LatLon) { Mode = ReverseGeoCodeMode.VehiclesAllowedOnly });
			if (reverseGeoCode != null)
			{
				bool snapped = false;
				LatLon point = reqPoint.LatLon;

				// An offset of exactly zero means the request point already lies on the
				// intersection. Only then is a stop, Prohibit or Insert point marked as on street.
				double offset = reqPoint.LatLon.DistanceTo(reverseGeoCode.Intersection, DistanceUnit.METERS);
				if (reqPoint.SnapBehavior == RequestPoint.Snap.Insert && offset != 0.0)
				{
					// If the closest cross street is defined (which may be the case with intersections existing on several zoom levels)
					// pick the closer one.
					if (reverseGeoCode.Intersection.IsValid || reverseGeoCode.CrossStreetIntersection.IsValid)
					{
						var virtualPos = reverseGeoCode.Intersection;
						if (!reverseGeoCode.Intersection.IsValid && reverseGeoCode.CrossStreetIntersection.IsValid)
							virtualPos = reverseGeoCode.CrossStreetIntersection;

						implicitPathPoint = new PathPoint(PathPoint.PointType.Implicit, virtualPos, true, true);
					}
				}
				
				// Stop locations and Prohibit or Insert points keep their original position and
				// are never moved to a snapped one.
				if (reqPoint.LatLon == stopLocation || reqPoint.SnapBehavior == RequestPoint.Snap.Prohibit || reqPoint.SnapBehavior == RequestPoint.Snap.Insert)
				{
					// Snap=0 - reject
					// Snap=1 - snap if on access point
					// Snap=2 - snap if on route
					return new PathPoint(PathPoint.PointType.Control, reqPoint.LatLon, offset == 0.0, false);
				}

				// When there is no intersection but there is a cross street, the point always
				// snaps to it, however far away it is.
				if (reverseGeoCode.CrossStreetIntersection.IsValid && !reverseGeoCode.Intersection.IsValid)
				{
					// Where there are unnamed segments, or a street fronting street, there will be no Intersection for the street at all.
					// In this case we will just route to the cross street (Even if it is far away).
					snapped = true;
					point = reverseGeoCode.CrossStreetIntersection;
				}
				else if (reverseGeoCode.Intersection.IsValid && offset <= reqPoint.SnapStreetLinkThresholdMeter)
				{
					// If the intersection is closer that the cross street then route to the actual intersection instead.
					snapped = true;
					point = reverseGeoCode.Intersection;
				}
				else if (reqPoint.SnapBehavior == RequestPoint.Snap.Reject)
				{
					// If when refined, a reverse geo code on an unnamed segment 
					// suggests a cross street that is quite far away (like 300m), we will still
					// want to route to that point (snapping it).
					if (reverseGeoCode.CrossStreetIntersection.IsValid && !reverseGeoCode.Intersection.IsValid)
					{
						snapped = true;
						point = reverseGeoCode.CrossStreetIntersection;
					}
					else if (reverseGeoCode.Intersection.IsValid)
					{
						snapped = true;
						point = reverseGeoCode.Intersection;
					}
				}
				return new PathPoint(PathPoint.PointType.Control, point, snapped, false);
			}

			return new PathPoint(PathPoint.PointType.Control, reqPoint.LatLon, false, false);
		}
		#endregion private methods

		internal IntPtr MakeUnmanaged(RouteStop routeStop, List<IntPtr> allocated)
		{
			SyraLorLicense.CheckCanUseAccessPaths();

			AccessPathUnmanaged accessPathUnmanaged = new AccessPathUnmanaged();
			
			List<PathPoint> points = PathPoint.GetKeyPoints(this.Points);

			// The key points must start or end at the stop. They are reversed when needed, so the
			// native array always ends at the stop.
			if (points[0].Point != routeStop.Location && points[points.Count - 1].Point != routeStop.Location)
				throw new InvalidOperationException("AccessPath must begin or end at the route stop.");

			if (points[0].Point == routeStop.Location)
				points.Reverse();

			accessPathUnmanaged.NumIntersectionPoints = (uint) points.Count;
			accessPathUnmanaged.IntersectionPoints = PathPoint.MarshalToNative(points, allocated);

			// Every native allocation is added to allocated, and the caller must free them all.
			IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(AccessPathUnmanaged)));
			allocated.Add(ptr);
			Marshal.StructureToPtr(accessPathUnmanaged, ptr, false);

			return ptr;
		}
		
		internal static IntPtr MakeUnmanaged(RouteStop routeStop, List<AccessPath> paths, List<IntPtr> allocated)
		{
			if (paths == null || paths.Count < 1)
				return IntPtr.Zero;

			// This is an array of pointers, one per path, each pointing to its own
			// AccessPathUnmanaged block. It returns IntPtr.Zero for a null or empty list.
			IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)) * paths.Count);
			allocated.Add(intPtr);

			for (int i = 0; i < paths.Count; ++i)
			{
				Marshal.WriteIntPtr(intPtr, Marshal.SizeOf(typeof (IntPtr))*i,
				                    paths[i].MakeUnmanaged(routeStop, allocated));
			}

			return intPtr;
		}

		/// <summary>
		/// Rebuilds the <see cref="AccessPathRequest">access path request</see> from the existing 
		/// <see cref="Points"/> and their <see cref="PathPoint.PointType"/>
		/// </summary>
		public AccessPathRequest GetAPRequestFromExistingControlPoints(string id, AccessPathRequest.Type type, LatLon stopLocation)
		{
			// Control and implicit points become Prohibit request points, so a path regenerated
			// from this request keeps them where they are.
			AccessPathRequest result = new AccessPathRequest(id, type, stopLocation,
				Points.FindAll(delegate(PathPoint pathPoint)
				{
					return pathPoint.Type == PathPoint.PointType.Control || pathPoint.Type == PathPoint.PointType.Implicit;
				}).ConvertAll(delegate(PathPoint pathPoint)
				{
					return new RequestPoint()
							{
								LatLon = pathPoint.Point,
								SnapBehavior = RequestPoint.Snap.Prohibit,
								SnapStreetLinkThresholdMeter = DefaultSnapThreshold
							};
				}));
			return result;
		}

		internal class PathSegment
		{
			public PathSegment(bool isOnStreet)
			{
				Points = new List<PathPoint>();
				IsOnStreet = isOnStreet;
			}
			public List<PathPoint> Points { get; private set; }
			public bool IsOnStreet { get; private set; }
		}
	}

	#region Unmanaged structures

	/// <summary>
	/// The sequential layout and field order must match the native structure read by the routing
	/// code.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct AccessPathUnmanaged
	{
		public uint NumIntersectionPoints;
		public IntPtr IntersectionPoints;	// UnmanagedPathPoint*, sized via NumIntersectionPoints
		public IntPtr Extensions;			// pchar*, NULL-termed array of '\0' terminated strings.
	};

	#endregion Unmanaged structures
}
