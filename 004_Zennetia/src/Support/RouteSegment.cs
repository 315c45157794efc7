using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Navigation;

namespace Support
{
	internal class RouteSegment : RoutePath2
	{
		private readonly uint customRoutingAccessFlags;

		/// <summary>
		/// Constructor is private, users of this object will instantiate through the static factory methods.
		/// </summary>
		/// <param name="customRoutingAccessFlags"></param>
		private RouteSegment(uint customRoutingAccessFlags)
		{
			this.customRoutingAccessFlags = customRoutingAccessFlags;
		}

		public static RouteSegment CreateWithLinkIds(Zennetia.SyraLor.Routing.DirectionLink start, Zennetia.SyraLor.Routing.DirectionLink end, uint customRoutingAccessFlags)
		{
			RouteSegment routeLink = new RouteSegment(customRoutingAccessFlags);
			System.Collections.Generic.List<ulong> linkIds = new System.Collections.Generic.List<ulong>();
			// The path holds only the end link; the start link is passed separately as the first
			// link.
			linkIds.Add(end.LinkId);
			routeLink.Initialize(start.LinkId, linkIds, start.FirstPoint, start.LastPoint, end.LastPoint);
			return routeLink;
		}

		internal override void LoadFromNative(System.IntPtr nativeHandle)
		{
			// The native constraint is built from the first link, the remaining link ids and the
			// three locations, with the access flags passed as the time penalty.
			RoutingNativeMethods.CreateConstraintWithTimePenalty(nativeHandle, FirstLinkId, _linkIds.ToArray(), _linkIds.Count, StartLocation, FirstInterLocation, EndLocation, customRoutingAccessFlags);
		}

		/// <summary>
		/// A factory method to create a RouteSegment spanning two direction links.
		/// </summary>
		/// <param name="start">The direction link containing the first part of the segment.</param>
		/// <param name="end">The direction link containing the second part of the segment.</param>
		/// <param name="customRoutingAccessFlags">The custom routing access flags of the segment.</param>
		/// <returns></returns>
		internal static RouteSegment CreateBetween(Zennetia.SyraLor.Routing.DirectionLink start, Zennetia.SyraLor.Routing.DirectionLink end, uint customRoutingAccessFlags)
		{
			RouteSegment routeLink = new RouteSegment(customRoutingAccessFlags);
			routeLink.BuildLinkPath(start, end);
			return routeLink;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (!obj.GetType().Equals(GetType())) return false;

			RouteSegment other = (RouteSegment)obj;
			// Equality requires the same concrete type, the same three locations and the same
			// access flags, and the hash combines those same four values.
			return base.StartLocation == other.StartLocation && base.FirstInterLocation == other.FirstInterLocation && base.EndLocation == other.EndLocation && this.customRoutingAccessFlags == other.customRoutingAccessFlags;
		}

		public override int GetHashCode()
		{
			return base.StartLocation.GetHashCode() ^ base.FirstInterLocation.GetHashCode() ^ EndLocation.GetHashCodeWithLevels() ^ this.customRoutingAccessFlags.GetHashCode();
		}

		public override bool MatchesConstraints(Zennetia.SyraLor.Routing.ConstraintLinks links)
		{
			// A segment only matches links whose time penalty in milliseconds is exactly ten times
			// its access flags, so flags 5 match a 50 ms penalty.
			if (customRoutingAccessFlags * 10u != Convert.ToUInt32(links.TimePenalty.TotalMilliseconds))
				return false;
			return base.MatchesConstraints(links);
		}
	}
}
