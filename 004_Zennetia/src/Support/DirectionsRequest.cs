using System;
using System.IO;

namespace Support
{
    /// <summary>
    /// Asks a remote route service for directions: the request is written to the service over
    /// HTTP and reads the answer back itself (see TruckRouteRequest).
    /// </summary>
    internal class DirectionsRequest
    {
        private readonly RemoteTransport transport;

        internal DirectionsRequest(Uri uri)
        {
            transport = new HttpTransport { AxiomUri = uri, Client = this };
        }

        internal void Request(IStreamSerializer serializer)
        {
            using (Stream answer = transport.Send(TimeSpan.MaxValue, serializer))
            {
                serializer.Load(answer);
            }
        }
    }
}
