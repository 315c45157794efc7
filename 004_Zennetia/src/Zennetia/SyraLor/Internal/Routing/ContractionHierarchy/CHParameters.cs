using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.Internal.Routing.ContractionHierarchy
{
    /// <summary>
    /// CH Parameters
    /// </summary>
    public struct CHParameters
    {
        /// <summary>
        /// The setters are internal, so code outside this assembly can read these values but cannot
        /// set them.
        /// </summary>
        private RoutingStrategy strategy;
        private VehicleSpec vehicleSpecification;

        /// <summary>Which routing strategy to use.</summary>
        public RoutingStrategy Strategy { get { return strategy; } internal set { strategy = value; } }

        /// <summary>Generic vehicle specification.</summary>
        public VehicleSpec VehicleSpec { get { return vehicleSpecification; } internal set { vehicleSpecification = value; } }
    }
}
