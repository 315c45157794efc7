using System;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// A movement of the route as the navigator announces it: the movement, the messages bundle
    /// its text comes from, and the distance and time to it, which the navigator updates as the
    /// vehicle approaches (see Navigator.UpdateCurrentAndNext).
    /// </summary>
    public class NavigationEvent
    {
        private readonly Movement dir;
        private readonly MessagesBundle messagesBundle;

        /// <summary>Distance to where the movement begins, in radians.</summary>
        internal double DistanceUntilBeginAppearance;

        /// <summary>Seconds until the movement begins.</summary>
        internal double DistanceUntilMovementType;

        /// <summary>Ordinal of the turn (the 2nd left, ...) or the roundabout exit number.</summary>
        internal int m_Number;

        public NavigationEvent(Movement dir, MessagesBundle messagesBundle)
        {
            this.dir = dir;
            this.messagesBundle = messagesBundle;
            if (dir != null && dir.Dir != null)
            {
                DistanceUntilBeginAppearance = dir.Dir.distance;
                DistanceUntilMovementType = dir.Dir.Time;
            }
            TurnMovement turn = dir as TurnMovement;
            RoundAboutMovement roundAbout = dir as RoundAboutMovement;
            if (turn != null)
            {
                m_Number = turn.TurnNum;
            }
            else if (roundAbout != null)
            {
                m_Number = roundAbout.ExitNumber;
            }
        }

        /// <summary>The movement announced.</summary>
        public Movement Dir
        {
            get { return dir; }
        }

        /// <summary>How street names are shown in the text.</summary>
        public Func<DisplayNameMode> DisplayNameFunc { get; set; }

        /// <summary>GPS quality when the distances were last updated.</summary>
        public GpsQuality GpsQualityOnCreate { get; set; }

        /// <summary>Set once the event has been announced.</summary>
        public bool IsAnnounced { get; set; }

        /// <summary>Where the movement takes place.</summary>
        public LatLon Location
        {
            get { return dir == null ? LatLon.Empty : dir.Location; }
        }

        /// <summary>The street the movement leads onto.</summary>
        public string TargetStreet
        {
            get { return dir == null ? null : dir.Street; }
        }

        /// <summary>Ordinal of the turn or roundabout exit.</summary>
        public int Number
        {
            get { return m_Number; }
        }

        /// <summary>Distance to the movement.</summary>
        public double GetDistance(DistanceUnit units)
        {
            return MathUtil.DistToUnits(DistanceUntilBeginAppearance, units);
        }

        /// <summary>Time to the movement.</summary>
        public TimeSpan Time
        {
            get { return TimeSpan.FromSeconds(DistanceUntilMovementType); }
        }

        /// <summary>The kind of manoeuvre.</summary>
        public DirectionType DirectionType
        {
            get
            {
                if (dir is ArrivalMovement)
                {
                    return DirectionType.Destination;
                }
                if (dir is RoundAboutMovement)
                {
                    return DirectionType.RbExit;
                }
                if (dir is SFRampMovement)
                {
                    return DirectionType.FwEnter;
                }
                if (dir is FSRampMovement)
                {
                    return DirectionType.FwExit;
                }
                if (dir is FFRampMovement)
                {
                    return DirectionType.FwChange;
                }
                if (dir is SplitMovement)
                {
                    return DirectionType.GetInLane;
                }
                if (dir is FerryMovement)
                {
                    return (dir.MovementType & MovementType.DisembarkFerry) != 0 ? DirectionType.DisembarkFerry : DirectionType.TakeFerry;
                }
                if (dir is TurnMovement)
                {
                    if ((dir.MovementType & MovementType.UTurn) != 0)
                    {
                        return DirectionType.UTurn;
                    }
                    double angle = Math.Abs(dir.Dir.inter.MovementDegrees);
                    if (angle < 45)
                    {
                        return DirectionType.Bear;
                    }
                    if (angle > 135)
                    {
                        return DirectionType.Sharp;
                    }
                    return DirectionType.Turn;
                }
                return DirectionType.None;
            }
        }

        /// <summary>The side of the manoeuvre.</summary>
        public TurnDirection TurnDirection
        {
            get
            {
                if (dir is TurnMovement)
                {
                    return ((TurnMovement)dir).Direction;
                }
                if (dir is SplitMovement)
                {
                    return ((SplitMovement)dir).Direction;
                }
                if (dir is ArrivalMovement)
                {
                    return ((ArrivalMovement)dir).Direction;
                }
                if (dir is FFRampMovement)
                {
                    return ((FFRampMovement)dir).Direction;
                }
                MovementType type = dir == null ? MovementType.None : dir.MovementType;
                if ((type & MovementType.Left) != 0)
                {
                    return TurnDirection.Left;
                }
                if ((type & MovementType.Right) != 0)
                {
                    return TurnDirection.Right;
                }
                return TurnDirection.None;
            }
        }

        /// <summary>What else holds at the end of the manoeuvre.</summary>
        public DirectionQualifier DirectionQualifier
        {
            get
            {
                if (dir is TurnMovement && dir.XmlDirectionId.StartsWith("gb_turn_at_end_of", StringComparison.Ordinal))
                {
                    return DirectionQualifier.EndOfStreet;
                }
                return DirectionQualifier.None;
            }
        }

        /// <summary>The text of the movement.</summary>
        public override string ToString()
        {
            if (dir == null)
            {
                return string.Empty;
            }
            if (messagesBundle != null)
            {
                return messagesBundle.GetString("Directions", dir.XmlDirectionId, dir);
            }
            return dir.ToString();
        }
    }
}
