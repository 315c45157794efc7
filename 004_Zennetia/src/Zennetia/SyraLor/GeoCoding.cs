using Support;
using System;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    [JSONSerializable]
    public class GeoCodeFull
    {
        /// <summary>
        /// The address found at the location.
        /// </summary>
        [Serialize]
        public Address Address;

        [Serialize]
        public LatLon Intersection;

        /// <summary>
        /// Street that lies at the cross street of the address.
        /// </summary>
        [Serialize("crossStreet")]
        public Street CrossStreet
        {
            // A missing pair or a missing value both read as no cross street.
            get
            {
                if (LazyCrossStreet == null)
                    return null;
                else if (LazyCrossStreet.Value == null)
                    return null;
                else
                    return LazyCrossStreet.Value.Street;
            }
            internal set
            {
                // Setting either half rebuilds the pair and keeps the other half's current value.
                // Setting the street while no pair exists keeps the intersection at LatLon.Empty.
                LazyCrossStreet = new DeferredValue<CrossStreetPair>(new CrossStreetPair(value, CrossStreetIntersection));
            }
        }

        /// <summary>
        /// Intersection of the cross street with the matching line section of the street in the Address.
        /// </summary>
        [Serialize("crossStreetIntersection")]
        public LatLon CrossStreetIntersection
        {
            get
            {
                // Gives LatLon.Empty rather than null when no cross street is known.
                if (LazyCrossStreet == null)
                    return LatLon.Empty;
                else if (LazyCrossStreet.Value == null)
                    return LatLon.Empty;
                else
                    return LazyCrossStreet.Value.Intersection;
            }
            internal set
            {
                LazyCrossStreet = new DeferredValue<CrossStreetPair>(new CrossStreetPair(CrossStreet, value));
            }
        }

        // dirty hack to make sure data is serialized correctly client side
        [Serialize]
        bool crossStreetFound
        {
            // Serialized so that clients get an explicit flag even when CrossStreet itself
            // serializes to null.
            get
            {
                return CrossStreet != null;
            }
        }

        /// <summary>
        /// Indicates where the coordinate lies along the Address
        /// </summary>
        [Serialize] public StreetLink StreetLink;

        /// <summary>
        /// Time zone the cooordinate falls into.
        /// </summary>
        [Serialize]
        [OptionalMember]
        public TimeZone? TimeZone;

        /// <summary>
        /// The street's direction, or the closest heading if this is an across street
        /// </summary>
        [Serialize]
        internal double heading = 1000.0;

        internal DeferredValue<CrossStreetPair> LazyCrossStreet;
    }
}

namespace Support
{
    /// <summary>
    /// An immutable street and intersection pair, held together so that the two values always
    /// change together.
    /// </summary>
    internal class CrossStreetPair
    {
        public CrossStreetPair(Street newCrossStreet, LatLon newCrossStreetIntersection)
        {
            crossStreet = newCrossStreet;
            crossStreetIntersection = newCrossStreetIntersection;
        }

        public Street Street
        {
            get { return crossStreet; }
        }

        public LatLon Intersection
        {
            get { return crossStreetIntersection; }
        }

        Street crossStreet;
        LatLon crossStreetIntersection;
    }
}
