using System;
using System.Runtime.Serialization;

// Exceptions the library throws and catches; each constructor is one its callers use.
namespace Zennetia.SyraLor.Navigation
{
    [Serializable]
    public class DispatchRouteCalculatorException : Exception
    {
        protected DispatchRouteCalculatorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class GPSException : Exception
    {
        protected GPSException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
