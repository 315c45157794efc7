/*
 * Asks for one row of a cost matrix: the costs from an origin to a set of destinations, with the
 * row placed at a given start column. The constructor stores the destinations, column index,
 * routing strategy, vehicle spec and result callback, and passes the cost types and the
 * strategy-applied callback to RouteRequestBase. ToXml writes a CostMatrixRowRq element. An XML or
 * binary reply is decoded into a CostProfile array and passed to the callback. A JSON reply raises
 * NotSupportedException.
 */
#region

using System;
using System.Xml;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.InternalAPI.Routing;

#endregion

namespace Support
{
    /// <summary>
    ///   Retrieve a row of costs in the cost matrix.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     The matrix row request represents a row of costs in the total matrix. The
    ///     row request will give costs from the origin destination to all other destinations.
    ///   </para>
    /// </remarks>
    internal class CostMatrixRowRequest : RouteRequestBase
    {
        private LatLon[] destinations;

        private RoutingStrategy routingStrategy;

        private VehicleSpec vehicleSpec;

        /// <summary>
        /// Receives the decoded costs once per successful reply; it is called directly from the
        /// parse methods, on whatever thread runs them.
        /// </summary>
        private Action<CostProfile[]> response;

        /// <summary>
        /// Written into the request as StartColumnIndex so the returned row lines up with the right
        /// matrix column.
        /// </summary>
        private int startColumnIndex;

        public CostMatrixRowRequest(LatLon[] destinations, int startColumnIndex, RoutingStrategy strategy, VehicleSpec vehicleSpec, Action<CostProfile[]> response, Action<RoutingStrategy, VehicleSpec> strategyApplied, params CostType[] costTypes)
            : base(costTypes, strategyApplied)
        {
            this.destinations = destinations;
            this.routingStrategy = strategy;
            this.vehicleSpec = vehicleSpec;
            this.response = response;
            this.startColumnIndex = startColumnIndex; 
        }

        public override int TimeoutMilliseconds
        {
            // The timeout grows linearly at 4000 ms per destination: 25 destinations give 100000
            // ms, and an empty array gives 0.
            get { return destinations.Length * 4000; }
        }

        public override string RelativePath
        {
            get { return "/matrix-row"; }
        }

        public LatLon[] Coordinates
        {
            get { return destinations; }
        }

        public int StartColumnIndex
        {
            get { return startColumnIndex; }
        }

        #region implemented abstract members of RouteRequestBase

        internal override XmlElement ToXml(XmlDocument document)
        {
            var element = document.CreateElement("CostMatrixRowRq");
            element.SetAttribute("version", "1.0");
            // Children are appended in a fixed order: vehicle spec, routing strategy,
            // StartColumnIndex, then the stop list.
            vehicleSpec.ToXml(element);
            routingStrategy.ToXml(element);

            var index = document.CreateElement("StartColumnIndex");
            element.AppendChild(index);
            // Setting InnerText after AppendChild still changes the node, because it is the same
            // object that is already in the tree.
            index.InnerText = startColumnIndex.ToString();

            StopsEncoder.WriteStops(element, destinations);

            return element;
        }

        internal override void ParseResponse(XmlElement documentXmlElement)
        {
            // Any root element other than the expected response is handed to ChErrorDecoder, and
            // the exception it returns is thrown, so the callback is not invoked.
            if (documentXmlElement.Name != "CostMatrixRowRsp")
                throw ChErrorDecoder.ParseError(documentXmlElement);

            var destinationCosts = MatrixSerializer.ReadEntriesFromXml(documentXmlElement);
            response(destinationCosts);
        }

        internal override void ReadBinaryResponse(ResultReader results)
        {
            int col;
            // The column read from the binary stream goes into a local variable; the callback
            // receives only the cost array.
            var destinationCosts = MatrixSerializer.ReadEntries(results, out col);
            response(destinationCosts);
        }

        internal override void ReadJsonResponse(JsonDocument document)
        {
            // JSON replies are not handled for this request type, so any JSON path fails at once.
            throw new NotSupportedException();
        }

        #endregion
    }
}
