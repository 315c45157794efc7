using System;
using System.Xml.Serialization;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// Represents a cost to traverse a particular part of the route.
    /// </summary>
    /// <remarks>
    /// Due to the use of routing constraints costs in the SyraLor routing system are no longer
    /// just a number, but a combination of cost, time and meters traveling. <br />
    /// There are two main constants used by the system UndesirableLinkPenalty and Never.
    /// UndesirableLinkPenalty the penalty added to a link when an undesirable link is forced true.
    /// Never is the biggest single routing cost, values above this number are used for specific purposes
    /// and are not allowed in a route without routing constraints being relaxed.<br />
    /// At the Cost level, values below UndesirableLinkPenalty already equate to a desirable link,
    /// values between UndesirableLinkPenalty and Never equate to an undesirable link. Values above
    /// Never equate to a deliberatingly ignored link.<br />
    /// The constants, Free and Infinite can be used to represent the group tuples that the cost
    /// are also comprised of.
    /// </remarks>
    [JSONSerializable]
    public struct LinkCost
    {
        /// <summary>
        /// The top bit of the cost marks a prohibited link, on top of whatever penalty has been
        /// added.
        /// </summary>
        private const uint ProhibitedLinkCost = 0x80000000;

        /// <summary>
        /// Each field also has a private alias property below that reads and writes the same
        /// storage. Both serialized names therefore fill one value.
        /// </summary>
        [Serialize(StartAtVersion = "3.5.2.18")]
        private uint _Cost;
        [Serialize(StartAtVersion = "3.5.2.18")]
        private uint _Meters;
        [Serialize(StartAtVersion = "3.5.2.18")]
        private uint _Time;

        public LinkCost(uint cost, uint meters, uint time)
        {
            _Cost = cost;
            _Meters = meters;
            _Time = time;
        }

        /// <summary>
        /// Infinite distance, infinite time and infinite cost.
        /// </summary>
        internal static LinkCost Infinite = new LinkCost(uint.MaxValue, uint.MaxValue, uint.MaxValue);
        /// <summary>
        /// Zero metres distance, zero time, zero cost.
        /// </summary>
        public static LinkCost Free = new LinkCost(0, 0, 0);

        /// <summary>
        /// Link cost applied to undesirable links.
        /// </summary>
        /// <remarks>
        /// If a link is judged to be undesirable after the routing constraints have been applied
        /// a cost of IU is added to the cost of the link. Links with a cost greater than Never
        /// are not allowed into a route. Links with a cost lower than Undesirable are considered
        /// desirable.
        /// </remarks>
        internal static uint UndesirableLinkPenalty = 10000000;
        /// <summary>
        /// The largest cost allowed within a route. Cost values greater than this constitute long detours
        /// from the shortest path with additional constraints being enabled.
        /// </summary>
        public static LinkCost Never = new LinkCost(UndesirableLinkPenalty, 0, 0);
        /// <summary>
        /// Prohibited links constitute a cost greater than Never. Prohibited links will not be
        /// included in routes unless there is no other alternative.
        /// </summary>
        internal static LinkCost Prohibited = new LinkCost(UndesirableLinkPenalty, 0, 0);

        [Serialize(SerializeAs = "_xd83e7fb7c6f7f176", StopAtVersion = "3.5.2.18")]
        private uint _Cost_xd83e7fb7c6f7f176
        {
            get { return _Cost; }
            set { _Cost = value; }
        }

        /// <summary>
        /// The routing cost for a cost type of this LinkCost
        /// </summary>
        public uint Cost
        {
            get
            {
                return _Cost;
            }
        }

        [Serialize(SerializeAs = "_x3f75ad3d03ae6c5b", StopAtVersion = "3.5.2.18")]
        private uint _Meters_x3f75ad3d03ae6c5b
        {
            get { return _Meters; }
            set { _Meters = value; }
        }

        /// <summary>
        /// The distance for the link represented by this LinkCost
        /// </summary>
        public uint Meters
        {
            get
            {
                return _Meters;
            }
        }

        /// <summary>
        /// The time for the link represented by this LinkCost
        /// </summary>
        public uint Time
        {
            get
            {
                return _Time;
            }
        }

        [Serialize(SerializeAs = "_xa6342b350e917726", StopAtVersion = "3.5.2.18")]
        private uint _Time_xa6342b350e917726
        {
            get { return _Time; }
            set { _Time = value; }
        }

        public override string ToString()
        {
            return string.Format("Cost:{0} Meters:{1} Time:{2}", Cost, Meters, Time);
        }

        /// <summary>
        /// Adds each component separately, with every component clamped at uint.MaxValue.
        /// </summary>
        internal void Add(LinkCost cost)
        {
            addCost(cost.Cost);
            addMeters(cost.Meters);
            addTime(cost.Time);
        }

        /// <summary>
        /// In unchecked arithmetic a wrapped sum is smaller than the addend. For example,
        /// 0xFFFFFFF0 + 0x20 gives 0x10, which is below 0x20, so the result is clamped to
        /// uint.MaxValue.
        /// </summary>
        public void addCost(uint cost)
        {
            unchecked
            {
                _Cost += cost;
                if (cost > _Cost)
                    _Cost = uint.MaxValue;
            }
        }

        /// <summary>
        /// Negative values subtract. Overflowing upward clamps to uint.MaxValue and dropping below
        /// zero clamps to 1, so a cost of 5 plus -10 gives 1.
        /// </summary>
        public void addCost(int cost)
        {
            try
            {
                if (cost >= 0)
                    _Cost = checked(_Cost + (uint)cost);
                else
                    _Cost = checked(_Cost - (uint)(0 - cost));
            }
            catch (OverflowException)
            {
                if (cost > 0)
                    _Cost = uint.MaxValue;
                else
                    _Cost = 1;
            }
        }

        /// <summary>
        /// Same saturating rule as addCost(uint).
        /// </summary>
        public void addMeters(uint meters)
        {
            unchecked
            {
                _Meters += meters;
                if (meters > _Meters)
                    _Meters = uint.MaxValue;
            }
        }

        /// <summary>
        /// Same rules as addCost(int), including the floor of 1.
        /// </summary>
        public void addMeters(int meters)
        {
            try
            {
                if (meters >= 0)
                    _Meters = checked(_Meters + (uint)meters);
                else
                    _Meters = checked(_Meters - (uint)(0 - meters));
            }
            catch (OverflowException)
            {
                if (meters > 0)
                    _Meters = uint.MaxValue;
                else
                    _Meters = 1;
            }
        }

        /// <summary>
        /// Same saturating rule as addCost(uint).
        /// </summary>
        public void addTime(uint time)
        {
            unchecked
            {
                _Time += time;
                if (time > _Time)
                    _Time = uint.MaxValue;
            }
        }

        /// <summary>
        /// Same rules as addCost(int), including the floor of 1.
        /// </summary>
        public void addTime(int time)
        {
            try
            {
                if (time >= 0)
                    _Time = checked(_Time + (uint)time);
                else
                    _Time = checked(_Time - (uint)(0 - time));
            }
            catch (OverflowException)
            {
                if (time > 0)
                    _Time = uint.MaxValue;
                else
                    _Time = 1;
            }
        }

        /// <summary>
        /// True once Cost reaches 10,000,000. The setter adds the penalty once when Cost is below
        /// it, whatever value is assigned. A Cost of 2,000 becomes 10,002,000, and setting it again
        /// leaves the cost unchanged.
        /// </summary>
        public bool UndesirableLink
        {
            get { return Cost >= UndesirableLinkPenalty; }
            set
            {
                if (Cost < UndesirableLinkPenalty)
                    _Cost += UndesirableLinkPenalty;
            }
        }

        /// <summary>
        /// The getter tests only the top bit, so Infinite also reads as prohibited. Setting true on
        /// a cost of 500 gives 10,000,500 with the top bit set, which is 2,157,484,148. Clearing it
        /// removes only the top bit, leaving 10,000,500.
        /// </summary>
        public bool ProhibitedLink
        {
            get { return ((Cost & ProhibitedLinkCost) != 0); }
            set
            {
                if (value)
                    _Cost = (Cost + Prohibited.Cost) | ProhibitedLinkCost;
                else
                    _Cost &= ~ProhibitedLinkCost;
            }
        }

        /// <summary>
        /// All three components must match. The XOR hash agrees with this equality.
        /// </summary>
        public static bool operator ==(LinkCost rc1, LinkCost rc2)
        {
            return rc1.Cost == rc2.Cost && rc1.Meters == rc2.Meters && rc1.Time == rc2.Time;
        }

        public static bool operator !=(LinkCost rc1, LinkCost rc2)
        {
            return !(rc1 == rc2);
        }

        public override bool Equals(object obj)
        {
            return obj is LinkCost && this == (LinkCost)obj;
        }

        public override int GetHashCode()
        {
            return Cost.GetHashCode() ^ Meters.GetHashCode() ^ Time.GetHashCode();
        }
    }
}
