using System;
using System.Runtime.Serialization;

// Exceptions the library throws and catches; each constructor is one its callers use.
namespace Support
{
    [Serializable]
    public class InternalRoutingException : Exception
    {
        internal InternalRoutingException(string message) : base(message) { }

        protected InternalRoutingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
