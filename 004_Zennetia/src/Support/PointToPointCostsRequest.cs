/*
 * Requests path costs between a series of stops from the "/path-cost" endpoint. ToXml writes the
 * vehicle, the routing strategy and the stops into a PointToPointCostsRq element, and
 * ParseResponse reads the cost profiles from the reply and passes them to the caller's callback.
 * The cost types and the settings callback are passed on to the base request.
 */
using System;
using System.Xml;
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor;

namespace Support
{
    internal class PointToPointCostsRequest : RouteRequestBase
    {
        private Zennetia.SyraLor.LatLon[] stops;
        private Zennetia.SyraLor.Routing.RoutingStrategy routingStrategy;
        private Zennetia.SyraLor.Routing.VehicleSpec vehicleSpec;
        private Action<CostProfile[]> costsCallback;

        public PointToPointCostsRequest(Zennetia.SyraLor.LatLon[] stops,
                                        Zennetia.SyraLor.Routing.RoutingStrategy strategy,
                                        Zennetia.SyraLor.Routing.VehicleSpec vehicle,
                                        Action<CostProfile[]> callback,
                                        Action<Zennetia.SyraLor.Routing.RoutingStrategy, Zennetia.SyraLor.Routing.VehicleSpec>
                                            settingsCallback,
                                        params Zennetia.SyraLor.InternalAPI.Routing.CostType[]
                                            costTypes)
            : base(costTypes, settingsCallback)
        {
            this.stops = stops;
            routingStrategy = strategy;
            vehicleSpec = vehicle;
            costsCallback = callback;
        }

        public override int TimeoutMilliseconds
        {
            // The timeout grows with the number of stops: 5 stops allow 20000 ms.
            get { return stops.Length * 4000; }
        }

        public override String RelativePath
        {
            get { return "/path-cost"; }
        }

        internal override XmlElement ToXml(
            XmlDocument document)
        {
            var request = document.CreateElement("PointToPointCostsRq");
            request.SetAttribute("version", "1.0");
            vehicleSpec.ToXml(request);
            routingStrategy.ToXml(request);
            StopsEncoder.WriteStops(request,
                                    stops);
            return request;
        }

        internal override void ParseResponse(XmlElement response)
        {
            // A reply with any other root element is turned into an exception, so the callback
            // runs only on a successful reply.
            if (response.Name != "PointToPointCostsRsp")
            {
                throw ChErrorDecoder.ParseError(
                    response);
            }
            costsCallback.Invoke(
                MatrixSerializer.ReadEntriesFromXml(response));
        }
    }
}
