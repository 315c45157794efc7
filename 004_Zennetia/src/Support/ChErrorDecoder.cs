/*
 * Turns an error element from the CH server into an exception for the caller to throw, choosing
 * the type from the text of its Code child, with a fallback for any unrecognized code.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;
using Zennetia.SyraLor.InternalAPI.Routing;

namespace Support
{
    using Zennetia.SyraLor.Exceptions;
    using Zennetia.SyraLor.Internal.Routing.ContractionHierarchy;
    using global::Zennetia.SyraLor.Routing;
    using System.Linq;

    internal static class ChErrorDecoder
    {
        internal static Exception ParseError(XmlElement error)
        {
            // Both Code and Message children must be present; if either is missing,
            // SelectSingleNode returns null and reading InnerText throws NullReferenceException.
            var code = ((XmlElement) error.SelectSingleNode("Code")).InnerText;
            var message = ((XmlElement) error.SelectSingleNode("Message")).InnerText;

            if (code == "MissingDataError") {
                var missingParameters = new List<CHParameters>();

                var details = (XmlElement)error.SelectSingleNode("Details");
                // Each CHParameters child under Details becomes one entry pairing its parsed
                // Strategy and VehicleSpec; with no such children the list stays empty.
                foreach (XmlElement element in details.SelectNodes("CHParameters")) {
                    missingParameters.Add(new CHParameters
                        {
                            Strategy = RoutingStrategy.FromXml(element.SelectSingleNode("Strategy")),
                            VehicleSpec = VehicleSpec.FromXml(element.SelectSingleNode("VehicleSpec")),
                        });
                }

                return new MissingChDataException(message) { AvailableCHs = missingParameters };
            }
            if (code == "EncodingError")
                return new SerializationException(message);

            if (code == "ServerError")
                return new ServerException(message, null,
                    string.Empty, string.Empty, string.Empty);
            
            // Unrecognized codes still produce a SerializationException, but it carries the code
            // rather than the server's message.
            return new SerializationException(string.Format("Error while decoding an error from the CH server. Don't know what an '{0}' error is.", code));
        }
    }
}
