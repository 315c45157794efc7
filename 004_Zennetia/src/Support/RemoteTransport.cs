/*
 * Abstract base for transports that send a serialized request and return a reply stream;
 * HttpTransport reads AxiomUri.
 */
#region

using System;
using System.IO;

#endregion

namespace Support
{
    internal abstract class RemoteTransport
    {
        public abstract Stream Send(TimeSpan timeout, IStreamSerializer serializer);

        protected RemoteTransport()
        {
        }

        public Uri AxiomUri { get; set; }

        public DirectionsRequest Client { get; set; }
    }
}
