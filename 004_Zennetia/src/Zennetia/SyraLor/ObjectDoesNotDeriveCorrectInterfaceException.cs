using System;
using System.Runtime.Serialization;

// Exceptions the library throws and catches; each constructor is one its callers use.
namespace Zennetia.SyraLor
{
    [Serializable]
    public class ObjectDoesNotDeriveCorrectInterfaceException : Exception
    {
        internal ObjectDoesNotDeriveCorrectInterfaceException(string message) : base(message) { }

        protected ObjectDoesNotDeriveCorrectInterfaceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
