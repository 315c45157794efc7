/*
 * Describes a path between a stop and an ordered list of control points, built in code or read
 * from an XML element and written back with GetXml. CheckForErrors and Validate check the point
 * list before use. GetRequest turns a Bidirectional request into a single-direction one. Which end
 * of the list holds the stop decides whether GetEnumerator and GetControlPointsOrderedFromStop
 * reverse the list.
 */
namespace Zennetia.SyraLor.InternalAPI.Routing.AccessPath
{
	#region
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using Zennetia.SyraLor.Internal;
	using Zennetia.SyraLor;
	#endregion

	#region Types
	[JSONSerializable]
	public class AccessPathRequest
	{
		#region Enums
		public enum Type
		{
			Invalid,
			Approach,
			Departure,
			Bidirectional
		}
		#endregion

		#region Serialized Members
		/// <summary>
		/// Optional unique identifier for the described access path.
		/// </summary>
		[Serialize, OptionalMember]
		public string Id { get; private set; }
		/// <summary>
		/// The type of path being described.
		/// Typically this will be one of Approach, Departure, Bidirectional.
		/// </summary>
		[Serialize]
		public Type PathType;

		/// <summary>
		/// The location of the stop the AccessPath will lead to and from.
		/// </summary>
		[Serialize]
		public LatLon StopLocation { get; private set; }
		/// <summary>
		/// Point the path should definitely start or end at depending on PathType.
		/// 
		/// </summary>
		[Serialize]
		public List<RequestPoint> ControlPoints;

		/// <summary>
		/// Threshold distance in meters below which the access path control points will be merged
		/// </summary>
		[Serialize, OptionalMember]
		public float MergeControlPointsThresholdMeter = 5.0f;

		#endregion

		public readonly Version MinVersion = InternalJSONFormatter.v4_8;

		#region Computed accessors
		/// <summary>
		/// Bidirectional counts as both approach and departure, so Invalid is the only type for
		/// which IsApproach and IsDeparture are both false, and CheckForErrors rejects it.
		/// </summary>
		public bool IsApproach { get { return PathType == Type.Approach || PathType == Type.Bidirectional; } }
		public bool IsDeparture { get { return PathType == Type.Departure || PathType == Type.Bidirectional; } }
		#endregion

		#region Constructors
		/// <summary>
		/// ControlPoints is not assigned here, so it stays null until a caller or deserialization
		/// sets it.
		/// </summary>
		public AccessPathRequest()
		{
			Id = string.Empty;
			PathType = Type.Invalid;
			StopLocation = LatLon.Empty;
		}
		public AccessPathRequest(string id, Type type, LatLon stopLocation, List<RequestPoint> controlPoints)
		{
			Id = id;
			PathType = type;
			StopLocation = stopLocation;
			ControlPoints = controlPoints;
		}

		public AccessPathRequest(string id, Type type, LatLon stopLocation, List<RequestPoint> controlPoints, float mergeControlPointsThresholdMeter)
		{
			Id = id;
			PathType = type;
			StopLocation = stopLocation;
			ControlPoints = controlPoints;
			MergeControlPointsThresholdMeter = mergeControlPointsThresholdMeter;
		}

		/// <summary>
		/// Enum.Parse matches the PathType attribute ignoring case and throws for a name not in
		/// Type. Only child elements named RequestPoint become control points.
		/// MergeControlPointsThresholdMeter is not read here, so it keeps its 5.0 default.
		/// </summary>
		internal AccessPathRequest(XmlElement pathNode)
		{
			Id = pathNode.GetAttribute("Id");
			var pathType = pathNode.GetAttribute("PathType");
			PathType = (Type)Enum.Parse(PathType.GetType(), pathType, true);
			var stopLocation = pathNode.GetAttribute("StopLocation");
			StopLocation = new LatLon(stopLocation);
			ControlPoints = new List<RequestPoint>();
			foreach (XmlElement geoPoint in pathNode.ChildNodes)
			{
				if (geoPoint.Name == "RequestPoint")
				{
					ControlPoints.Add(new RequestPoint(geoPoint));
				}
			}
		}
		#endregion

		#region Overrides
		#endregion

		#region Methods
		/// <summary>
		/// A matching type returns this same instance, not a copy. A Bidirectional request asked
		/// for Approach or Departure returns a new request with cloned points and the same
		/// threshold. Every other case returns null, e.g. a Departure request asked for Approach.
		/// </summary>
		public AccessPathRequest GetRequest(Type type)
		{
			AccessPathRequest pathRequest = null;
			if (PathType == type)
			{
				pathRequest = this;
			}
			else if (PathType == Type.Bidirectional)
			{
				if (type == Type.Approach || type == Type.Departure)
				{
					pathRequest = new AccessPathRequest(Id, type, StopLocation, CloneControlPoints(), MergeControlPointsThresholdMeter);
				}
			}
			return pathRequest;
		}

		/// <summary>
		/// Each point is rebuilt from its LatLon, SnapBehavior and SnapStreetLinkThresholdMeter, so
		/// the split request and the original do not share RequestPoint objects.
		/// </summary>
		private List<RequestPoint> CloneControlPoints()
		{
			var controlPoints = new List<RequestPoint>();
			foreach (var controlPoint in ControlPoints)
			{
				controlPoints.Add(new RequestPoint(controlPoint.LatLon, controlPoint.SnapBehavior, controlPoint.SnapStreetLinkThresholdMeter));
			}
			return controlPoints;
		}

		internal void CheckForErrors()
		{
			//Making sure we don't have sequential duplicates in the control points.
			var last = LatLon.Empty;
			// last starts as Empty, so the first point is never compared. For example, A,B,B
			// throws at the third point, while A,B,A passes because only neighbours are compared.
			foreach (var controlPoint in ControlPoints)
			{
			    if (last!=LatLon.Empty && last.Equals(controlPoint.LatLon))
				{
					throw new InvalidOperationException("ControlPoints must not contain sequential duplicates.");
				}
				last = controlPoint.LatLon;
			}

			// Index 0 is read here, so this check needs at least one control point.
			if (ControlPoints[0].LatLon != StopLocation && ControlPoints[ControlPoints.Count-1].LatLon != StopLocation)
				throw new InvalidOperationException("AccessPathDescription control points must either begin or end at the stop");

			if (!IsApproach && !IsDeparture)
				throw new InvalidOperationException("AccessPathDescription must be for approach, departure, or both. This one describes neither.");
			if (StopLocation == LatLon.Empty)
				throw new InvalidOperationException("AccessPathDescription stop location can't be empty.");
		}
		/// <summary>
		/// The list is reversed when the stop is first but travel goes toward it, or the stop is
		/// last but travel leaves it. For example, [Stop,P1,P2] with towardStop true yields
		/// P2,P1,Stop.
		/// </summary>
		internal bool NeedsReversal(bool towardStop)
		{
			return (towardStop && StopLocation == ControlPoints[0].LatLon) || (!towardStop && StopLocation == ControlPoints[ControlPoints.Count-1].LatLon);
		}

		internal IEnumerable<RequestPoint> GetEnumerator(bool towardStop)
		{
			var start = 0;
			var end = ControlPoints.Count;
			var step = 1;

			if (NeedsReversal(towardStop))
			{
				start = end - 1;
				end = -1;
				step = -1;
			}

			// The loop stops on inequality rather than less-than. With step -1 and end -1, i runs
			// from Count-1 down to 0.
			for (var i = start; i != end; i += step)
			{
				yield return ControlPoints[i];
			}
		}

		internal XmlElement GetXml(XmlDocument doc)
		{
			var pathNode = doc.CreateElement("AccessPathRequest");
			var idAttribute = doc.CreateAttribute("Id");
			idAttribute.Value = Id;
			pathNode.Attributes.Append(idAttribute);
			var pathTypeAttribute = doc.CreateAttribute("PathType");
			pathTypeAttribute.Value = PathType.ToString();
			pathNode.Attributes.Append(pathTypeAttribute);
			var endLocationAttribute = doc.CreateAttribute("StopLocation");
			// The stop is written with ToStringWithZ. MergeControlPointsThresholdMeter is not
			// written, matching the XML constructor, which does not read it.
			endLocationAttribute.Value = StopLocation.ToStringWithZ();
			pathNode.Attributes.Append(endLocationAttribute);
			foreach (var geoPoint in ControlPoints)
			{
				var geoPointNode = geoPoint.GetXml(doc);
				pathNode.AppendChild(geoPointNode);
			}
			return pathNode;
		}

		/// <summary>
		/// Only index 0 may use Snap.Insert. The message is one-based, so Insert at index 2 of four
		/// points reports position 3 of 4.
		/// </summary>
		public void Validate()
		{
			for (int i = 0; i < ControlPoints.Count; i++)
			{
				var cp = ControlPoints[i];

				if (cp.SnapBehavior == RequestPoint.Snap.Insert && i != 0)
				{
					throw new ArgumentException(string.Format(
								"'Insert' RequestPoint is only allowed at the start not position {0} of {1}.",
								i + 1, ControlPoints.Count));
				}
			}
		}

		/// <summary>
		/// The result is always a new list, so the caller can reorder it without touching
		/// ControlPoints. If the stop is at both ends, the first branch wins. An empty list, or a
		/// stop at neither end, gives an unreversed copy.
		/// </summary>
		public List<RequestPoint> GetControlPointsOrderedFromStop()
		{
			// Reverse list if ordered to splice at tail
			if (ControlPoints.Count > 0)
			{
				if (ControlPoints[0].LatLon == StopLocation)
				{
					return new List<RequestPoint>(ControlPoints);
				}
				
				if (ControlPoints[ControlPoints.Count - 1].LatLon == StopLocation)
				{
					var reversed = new List<RequestPoint>(ControlPoints);
					reversed.Reverse();
					return reversed;
				}
			}
			
			return new List<RequestPoint>(ControlPoints);
		}
		#endregion
	}
	#endregion
}
