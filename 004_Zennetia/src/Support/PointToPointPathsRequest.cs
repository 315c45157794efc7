/*
 * Builds an XML request for paths between a list of stops and turns the matching XML reply into
 * RoutePath arrays passed to the success callback. The vehicle, strategy and stops are captured at
 * construction and written out in ToXml. Any reply other than PointToPointPathsRsp is decoded as
 * an error and thrown, and binary replies are rejected.
 */
#region

using System;
using System.Xml;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;

#endregion

namespace Support
{
    /// <summary>
    /// Returns Paths between two points.
    /// </summary>
    internal class PointToPointPathsRequest : ApiRequest
    {
        private LatLon[] _stops;
        private RoutingStrategy _strategy;
        private VehicleSpec _vehicle;
        private Action<RoutePath[]> _callback;

        public PointToPointPathsRequest(LatLon[] stops, RoutingStrategy rs, VehicleSpec cv,
            Action<RoutePath[]> callback, Action<RoutingStrategy, VehicleSpec> failureCallback) : base(failureCallback)
        {
            _stops = stops;
            _strategy = rs;
            _vehicle = cv;
            _callback = callback;
        }

        /// <summary>
        /// The timeout grows linearly with the number of stops, so 5 stops allow 20000 ms.
        /// </summary>
        public override int TimeoutMilliseconds
        {
            get { return _stops.Length*4000; }
        }

        public override string RelativePath
        {
            get { return @"/path"; }
        }

        /// <summary>
        /// CreateElement does not attach the element to doc, so the caller must place the returned
        /// element. Children are appended in this order: vehicle, strategy, stops.
        /// </summary>
        internal override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement stopsElement = doc.CreateElement("PointToPointPathsRq");
            stopsElement.SetAttribute("version", "1.0");

            _vehicle.ToXml(stopsElement);
            _strategy.ToXml(stopsElement);
            StopsEncoder.WriteStops(stopsElement, _stops);

            return stopsElement;
        }

        internal override void ParseResponse(XmlElement element)
        {
            // Any other root name is treated as an error reply, and the exception that
            // ChErrorDecoder builds from it is thrown.
            if (element.Name != "PointToPointPathsRsp")
            {
                throw ChErrorDecoder.ParseError(element);
            }

            _callback(RouteDataReader.ReadRoutes(element));
        }

        internal override void ReadBinaryResponse(ResultReader reader)
        {
            // This request only handles XML replies.
            throw new NotSupportedException();
        }
    }
}
