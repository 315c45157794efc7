/*
 * Reads routes from a binary layout. Each route is a run of 64-bit packed coordinates ended by a
 * zero value, then a 64-bit time in seconds and a 64-bit distance in meters. The XmlElement
 * overload base64-decodes the element's text into a read-only memory stream and hands it to the
 * stream overload, which collects one RoutePath per record.
 */
namespace Support {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.InternalAPI.Routing;
    internal static class RouteDataReader {
        internal static RoutePath[] ReadRoutes(XmlElement element) {
            byte[] buffer = Convert.FromBase64String(element.InnerText);
            using (MemoryStream stream = new MemoryStream(buffer, false)) {
                return ReadRoutes(stream);
            }
        }

        internal static RoutePath[] ReadRoutes(Stream input) {
            BinaryReader reader = new BinaryReader(input);
            List<RoutePath> list = new List<RoutePath>();
            // Reads Position and Length, so the stream must be seekable. A record cut off partway
            // makes ReadUInt64 throw EndOfStreamException.
            while (input.Position < input.Length) {
                List<LatLon> points = new List<LatLon>();
                while (true) {
                    ulong rawCoordinate = reader.ReadUInt64();
                    if (rawCoordinate == 0) {
                        break;
                    }
                    points.Add(new LatLon(rawCoordinate));
                }
                // These two values follow the zero terminator and become the route's only cost
                // figures.
                ulong timeSeconds = reader.ReadUInt64();
                ulong distanceMeters = reader.ReadUInt64();
                list.Add(new RoutePath {
                    Points = points.ToArray(),
                    Cost = new CostProfile(new CostType[0]) {
                        TimeSeconds = timeSeconds,
                        DistanceMeters = distanceMeters
                    }
                });
            }
            return list.ToArray();
        }
    }
}
