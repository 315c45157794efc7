using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream
{
    /// <summary>
    /// The error part of a JSON-RPC response: what the server-side exception said, where it came
    /// from and its type. The exception itself stays on the server.
    /// </summary>
    [Unobfuscated, JSONSerializable]
    public class ServerExceptionInfo
    {
        [Serialize]
        public string Message;
        [Serialize, OptionalMember]
        public string Source;
        [Serialize, OptionalMember]
        public string RemoteStackTrace;
        [Serialize]
        public string OriginalExceptionType;
        [Serialize, OptionalMember]
        public Exception InnerException;

        internal Exception m_OriginalException;

        /// <summary>The error as an exception on the calling side, keeping the server's message.</summary>
        internal GeoStreamRPCException GetRPCException()
        {
            return new GeoStreamRPCException(string.Format("{0}: {1}", OriginalExceptionType, Message), m_OriginalException);
        }
    }
}
