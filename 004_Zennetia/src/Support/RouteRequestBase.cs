/*
 * Base for routing API requests that appends a cost_types parameter to the inherited query string,
 * defaulting to distance then time.
 */
using System;
using System.Text;
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Routing;

namespace Support
{
    internal abstract class RouteRequestBase : ApiRequest
    {
        private CostType[] costTypes = new CostType[] { CostType.Distance, CostType.Time };

        public RouteRequestBase(CostType[] costTypes, Action<RoutingStrategy, VehicleSpec> configure)
            : base(configure)
        {
            // An empty array keeps the defaults, so after construction costTypes always holds at
            // least one entry.
            if (costTypes.Length > 0)
            {
                this.costTypes = costTypes;
            }
        }

        /// <summary>Custom routing access keys the route may use, as given by the caller.</summary>
        internal string[] CustomRoutingAccessKeys { get; set; }

        public CostType[] CostTypes
        {
            get
            {
                // Returns a copy so callers cannot change this request's cost types through the
                // array.
                return (CostType[])costTypes.Clone();
            }
        }

        public override string QueryString
        {
            get
            {
                var builder = new StringBuilder();
                builder.Append(base.QueryString);

                if (costTypes.Length == 0)
                {
                    return builder.ToString();
                }

                // The ampersand is added only when the base query string has content.
                if (builder.Length > 0)
                {
                    builder.Append("&");
                }

                builder.Append("cost_types=");
                // Flags are appended back to back with no separator, so the defaults give
                // cost_types= followed by the distance flag then the time flag.
                foreach (var costType in costTypes)
                {
                    builder.Append(costType.HeaderFlag);
                }

                return builder.ToString();
            }
        }
    }
}
