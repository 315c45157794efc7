/*
 * A route path key that adds a speed limit to the inherited path data, so equality, hashing and
 * constraint matching all take the speed into account. One factory builds the link path with a
 * given speed limit. The other fills the key from a link pair and uses speed limit 0.
 */
using System;
using System.Linq;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Internal;
using System.Collections.Generic;

namespace Support
{
  using Zennetia.SyraLor.Routing;

  class RouteSegmentKey : RoutePath2
  {
    readonly uint _speedLimit; // Mph.
    internal RouteSegmentKey(uint maxSpeed) 
    {
      
      _speedLimit = maxSpeed;
    }

    public override bool Equals(object obj) 
    {
      if (obj == null)
      {
        return false;
      }

      // Requires an exact runtime type match, so a plain RoutePath2 or a subclass never equals
      // this key, even with the same locations.
      if(obj.GetType() != GetType())
      {
        return false;
      }

      var rhs = (RouteSegmentKey)obj;

      return StartLocation == rhs.StartLocation && FirstInterLocation == rhs.FirstInterLocation 
          && EndLocation == rhs.EndLocation && _speedLimit == rhs._speedLimit;
    }

    public override int GetHashCode() 
    {
      var startHash = StartLocation;
      // EndLocation uses GetHashCodeWithLevels unlike the other fields; matching locations still
      // give equal hashes.
      return startHash.GetHashCode() ^ FirstInterLocation.GetHashCode() ^ EndLocation.GetHashCodeWithLevels() 
             ^ _speedLimit.GetHashCode();
    }

    public override bool MatchesConstraints(ConstraintLinks constraints) 
    {
      // The speed limit is tested before the base checks. A key from CreateFromLinkPair has 0, so
      // it matches only constraints whose milesPerHour is 0.
      if(_speedLimit != constraints.milesPerHour) 
      {
        return false;
      }

      return base.MatchesConstraints(constraints);
    }

    internal override void LoadFromNative(IntPtr handle) 
    {
      
      // Passes the inherited link ids as an array with their count, together with the three
      // locations and the speed limit, to the native constraint builder.
      RoutingNativeMethods.CreateConstraintWithSpeedLimit(handle, FirstLinkId, _linkIds.ToArray(), 
                                                                          _linkIds.Count, StartLocation, FirstInterLocation, EndLocation, _speedLimit);
    }

    internal static RouteSegmentKey CreateFromDirectionLinks(DirectionLink customLink, DirectionLink link, uint maxSpeed) 
    {
      var ll = new RouteSegmentKey(maxSpeed);
      ll.BuildLinkPath(customLink, link);
      return ll;
    }

    internal static RouteSegmentKey CreateFromLinkPair(DirectionLink dl0, DirectionLink dl2) 
    {
      // The path becomes dl0's link followed by dl2's, running from dl0's first point through
      // dl0's last point to dl2's last point.
      var ll = new RouteSegmentKey(0);
      var ids = new List<ulong>();
      ids.Add(dl2.LinkId);
      ll.Initialize(dl0.LinkId, ids, dl0.FirstPoint, dl0.LastPoint, dl2.LastPoint);
      return ll;
    }
  }
}
