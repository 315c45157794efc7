using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A list of LatLon points that allow for a ramp end instruction to be run.
    /// Meant to be read only
    /// </summary>
    [Unobfuscated]
    class RampEnds : GISObject, IMapFeature
    {
        #region IMapFeature Members

        /// <summary>
        /// Both setters are private, so instances are read-only to callers.
        /// </summary>
        public LatLon Intersection { get; private set; }

        public LatLon[] RampEndLocations { get; private set; }

        public override FeatureType FeatureType
        {
            get { return FeatureType.Point; }
        }

        /// <summary>
        /// Only the intersection point forms the feature's geometry; ramp end locations are not
        /// included.
        /// </summary>
        public override string WKT
        {
            get { return "POINT(" + Intersection.WKT + ")"; }
        }

        public override double DistanceTo(LatLon location, DistanceUnit units)
        {
            return Intersection.DistanceTo(location, units);
        }

        #endregion
    }
}
