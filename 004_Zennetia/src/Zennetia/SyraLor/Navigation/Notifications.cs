using System;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Exceptions;

namespace Zennetia.SyraLor.Navigation
{
	/// <summary>
	/// Represents a notification that navigation code is looking for
	/// </summary>
	public abstract class Notification
	{
		/// <exclude/>
		protected NotificationDelegate m_Handler;
		/// <exclude/>
		public abstract bool ShouldRaiseMapFollow(Position pos, LatLon loc);
		/// <exclude/>
		public abstract bool ShouldRaise(NavigationEvent desc, Position pos, LatLon loc, DistanceMeter interDist);
		/// <exclude/>
		protected Notification() { }
		/// <summary>
		/// The callback this notification is regestered for
		/// </summary>
		public NotificationDelegate Handler { get { return m_Handler; } }
	}

	/// <summary>
	/// Represents a notification based on time
	/// </summary>
	public abstract class TimeNotification : Notification
	{
		/// <exclude/>
		protected TimeNotification() { }
	}

	/// <summary>
	/// Represents a time notification that fires after each instruction
	/// </summary>
	public class BeforeTurnTimeNotification : TimeNotification
	{
		/// <exclude/>
		protected TimeSpan earliest;
		/// <exclude/>
		protected TimeSpan latest;
		/// <exclude/>
		protected NavigationEvent lastEvent;

		/// <summary>
		/// A new BeforeTurnTimeNotification
		/// </summary>
		/// <param name="earliest">The earliest time before the event to raise this notification</param>
		/// <param name="latest">The latest time, betfore the event to raise this notification</param>
		/// <param name="handler">The callback to call when we raise</param>
		public BeforeTurnTimeNotification
			(TimeSpan earliest, TimeSpan latest, NotificationDelegate handler)
		{
			// Values are time before the event, so earliest is the larger span. Together with the
			// next check, both must be non-negative. Equal values pass but leave an empty window,
			// so the notification never raises.
			if (earliest < latest)
				throw new UnexpectedArgumentException("earliest must be greater than latest");
			else if (latest < TimeSpan.Zero)
				throw new UnexpectedArgumentException("earliest and latest must both be greater than zero");
			
			this.earliest = earliest;
			this.latest = latest;
			m_Handler = handler;
		}

		/// <exclude/>
		public override bool ShouldRaiseMapFollow(Position pos, LatLon loc) { return false; }
		/// <exclude/>
		public override bool ShouldRaise(NavigationEvent desc, Position pos, LatLon loc, DistanceMeter interDist)
		{
			// Raises at most once per event; while the same event stays current, further calls
			// return false.
			if (desc == lastEvent)
				return false;
			// Both bounds are exclusive. With earliest 30 s and latest 10 s, it raises only when
			// Time is strictly between 10 and 30 s.
			if (desc.Time < earliest && desc.Time > latest)
			{
				lastEvent = desc;
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Represents a notification based on distance
	/// </summary>
	public abstract class DistanceNotification : Notification
	{
		/// <exclude/>
		protected DistanceNotification() { }
	}

	/// <summary>
	/// Represents a distance notification that fires N distance away from each instruction
	/// </summary>
	public class BeforeTurnDistanceNotification : DistanceNotification
	{
		/// <exclude/>
		protected double earliest;
		/// <exclude/>
		protected double latest;
		/// <exclude/>
		protected DistanceUnit units;
		/// <exclude/>
		protected NavigationEvent lastEvent;

		/// <summary>
		/// Constructs a new BeforeTurnDistanceNotification
		/// </summary>
		/// <param name="earliest">The earliest distance before an event to raise</param>
		/// <param name="latest">The latest distance before an event to raise</param>
		/// <param name="units">The units of measurement</param>
		/// <param name="handler">The callback to call when we raise</param>
		public BeforeTurnDistanceNotification
			(double earliest, double latest, DistanceUnit units, NotificationDelegate handler)
		{
			// Same ordering and non-negative rule as the time variant, with both values in the
			// given units.
			if (earliest < latest)
				throw new UnexpectedArgumentException("earliest must be greater than latest");
			else if (latest < 0)
				throw new UnexpectedArgumentException("earliest and latest must both be greate than zero");

			this.earliest = earliest;
			this.latest = latest;
			this.units = units;
			m_Handler = handler;
		}

		/// <exclude/>
		public override bool ShouldRaiseMapFollow(Position pos, LatLon loc)
		{
			return false;
		}

		/// <exclude/>
		public override bool ShouldRaise(NavigationEvent desc, Position pos, LatLon loc, DistanceMeter interDist)
		{
			if (desc == lastEvent)
				return false;
			// Both bounds are exclusive and compared in the constructor's units. With earliest 500
			// and latest 100, it raises only strictly between them.
			if (desc.GetDistance(units) < earliest && desc.GetDistance(units) > latest)
			{
				lastEvent = desc;
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Represents a notification after a turn instruction
	/// </summary>
	public class AfterTurnDistanceNotification : DistanceNotification
	{	
		/// <exclude/>
		protected double distance;
		/// <exclude/>
		protected DistanceUnit units;
		/// <exclude/>
		protected NavigationEvent lastEvent;

		/// <summary>
		/// Constructs a new AfterTurnDistanceNotification
		/// </summary>
		/// <param name="distance">The distance after an event to raise</param>
		/// <param name="units">The units of measurement</param>
		/// <param name="handler">The callback to call when we raise</param>
		public AfterTurnDistanceNotification(double distance, DistanceUnit units, NotificationDelegate handler)
		{
			if (distance < 0)
				throw new UnexpectedArgumentException("distance must be greater than or equal to zero");
			this.distance = distance;
			this.units = units;
			m_Handler = handler;
		}

		/// <summary>
		/// Constructs a new AfterTurnDistanceNotification that raises at equal to or immediately after an event
		/// </summary>
		public AfterTurnDistanceNotification(NotificationDelegate handler)
			: this(0, DistanceUnit.RADIANS, handler) { }

		/// <exclude/>
		public override bool ShouldRaiseMapFollow(Position pos, LatLon loc) { return false; }

		/// <exclude/>
		public override bool ShouldRaise(NavigationEvent desc, Position pos, LatLon loc, DistanceMeter interDist)
		{
			// Once per event. The comparison is inclusive, so a distance of 0 raises on the first
			// call for each new event.
			if (lastEvent == desc)
				return false;
			if (interDist.Distance(units) >= distance)
			{
				lastEvent = desc;
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Represents a notification that fires every N distance
	/// </summary>
	public class DistanceIntervalNotification : DistanceNotification
	{	
		/// <exclude/>
		protected double distance;
		/// <exclude/>
		protected DistanceUnit units;
		/// <exclude/>
		protected LatLon lastloc = new LatLon(-180,-180);

		/// <summary>
		/// Constructs a new DistanceIntervalNotification
		/// </summary>
		/// <param name="distance">The interval distance between raises</param>
		/// <param name="units">The units of measurement</param>
		/// <param name="handler">The callback to call when we raise</param>
		public DistanceIntervalNotification(double distance, DistanceUnit units, NotificationDelegate handler)
		{
			if (distance < 0)
				throw new UnexpectedArgumentException("distance must be greater than or equal to zero");
			this.distance = distance;
			this.units = units;
			m_Handler = handler;
		}

		/// <exclude/>
		public override bool ShouldRaiseMapFollow(Position pos, LatLon loc)
		{
			// A lastloc that is not valid only takes the current fix as the start point and does
			// not raise.
			if (lastloc.IsValid == false)
			{
				lastloc = loc;
				return false;
			}
			// Measured from the fix at the last raise, so each interval restarts where the
			// previous one fired. A distance of 0 raises on every later call.
			if (lastloc.DistanceTo(loc, units) >= distance)
			{
				lastloc = loc;
				return true;
			}
			return false;
		}
		/// <exclude/>
		public override bool ShouldRaise(NavigationEvent desc, Position pos, LatLon loc, DistanceMeter interDist)
		{
			// The event is ignored. This shares lastloc with map-follow calls, so both kinds of
			// call advance the same interval.
			return ShouldRaiseMapFollow(pos, loc);
		}
	}

	/// <summary>
	/// Represents a notification that is raised when a roundabout is exited
	/// </summary>
	public class RoundaboutExitNotification : Notification
	{
		private RoundAboutMovementEvent tmproun;
		private double stepsize;

		/// <summary>
		/// Constructs a new RoundaboutExitNotification
		/// </summary>
		/// <param name="handler">The callback to call when the roundabout is exited</param>
		public RoundaboutExitNotification(NotificationDelegate handler) { m_Handler = handler; }

		/// <exclude/>
		public override bool ShouldRaiseMapFollow(Position pos, LatLon loc)
		{
			return false;
		}

		/// <exclude/>
		public override bool ShouldRaise(NavigationEvent desc, Position pos, LatLon loc, DistanceMeter interDist)
		{
			// On the first roundabout event, the walk goes from the intersection after Entry up
			// to, but not including, tmproun.inter. It adds up inbound points along the way.
			// stepsize becomes the distance at the last intersection with exactly one traversable
			// other link, or 0 if there is none.
			if (tmproun == null && desc.Dir.Dir is RoundAboutMovementEvent)
			{
				tmproun = desc.Dir.Dir as RoundAboutMovementEvent;
				stepsize = 0;
				DistanceMeter dm = new DistanceMeter();
				for (IntersectionDescription id = tmproun.Entry.next; !ReferenceEquals(id, tmproun.inter); id = id.next)
				{
					foreach (LatLon ll in id.inbound.points)
						dm.Add(ll);
					if (id.OtherLinks.Count == 1)
					{
						StreetLink sl = id.OtherLinks[0];
						if (id.LinkCanBeTraversedFromHere(sl))
							stepsize = dm.Distance(DistanceUnit.RADIANS);
					}
				}
			}
			else if (tmproun != null && !ReferenceEquals(tmproun, desc.Dir.Dir) && desc.GetDistance(DistanceUnit.RADIANS) > stepsize)
			{
				tmproun = null;
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Represents a notification that is raised at departure
	/// </summary>
	public class DepartureNotification : Notification
	{
		/// <summary>
		/// Constructs a new DepartureNotification
		/// </summary>
		/// <param name="handler">The callback to call at departure</param>
		public DepartureNotification(NotificationDelegate handler) { m_Handler = handler; }

		/// <exclude/>
		public override bool ShouldRaiseMapFollow(Position pos, LatLon loc) { return false; }

		/// <exclude/>
		public override bool ShouldRaise(NavigationEvent desc, Position pos, LatLon loc, DistanceMeter interDist)
		{
			// Tolerates a null event or direction. Returns true on every call while the current
			// event is a departure, because nothing records an earlier raise.
			return (desc != null && desc.Dir != null && desc.Dir.Dir is DepartureMovementEvent);
		}
	}
}
