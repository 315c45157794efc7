using System;
using System.Runtime.Serialization;

// Exceptions the library throws and catches; each constructor is one its callers use.
namespace Zennetia.SyraLor.GeoStream
{
    [Serializable]
    public class GeoStreamRPCException : Exception
    {
        internal GeoStreamRPCException(string message) : base(message) { }

        internal GeoStreamRPCException(string message, Exception inner) : base(message, inner) { }

        protected GeoStreamRPCException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
