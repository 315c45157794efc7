using System;
using System.Runtime.Serialization;

// Exceptions the library throws and catches; each constructor is one its callers use.
namespace Zennetia.SyraLor.InternalAPI.Routing
{
    [Serializable]
    public class RouteMatrixOperationNotSupportedException : NotSupportedException
    {
        internal RouteMatrixOperationNotSupportedException(string message) : base(message) { }

        protected RouteMatrixOperationNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
