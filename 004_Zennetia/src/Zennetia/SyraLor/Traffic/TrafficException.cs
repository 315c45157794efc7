using System;
using System.Runtime.Serialization;

// Exceptions the library throws and catches; each constructor is one its callers use.
namespace Zennetia.SyraLor.Traffic
{
    [Serializable]
    public class TrafficException : Exception
    {
        internal TrafficException(string message) : base(message) { }

        internal TrafficException(string message, Exception inner) : base(message, inner) { }

        protected TrafficException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
