using System;
using System.Runtime.Serialization;

// Exceptions the library throws and catches; each constructor is one its callers use.
namespace Zennetia.SyraLor.Routing
{
    [Serializable]
    public class RouteCanceledException : OperationCanceledException
    {
        internal RouteCanceledException() { }

        protected RouteCanceledException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
