using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
    /// <summary>JSON text names a type that is not a registered IJSONSerializable.</summary>
    [Serializable]
    public class UnknownJSONTypeException : Exception
    {
        internal UnknownJSONTypeException(string message) : base(message) { }

        protected UnknownJSONTypeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>A JSON member name uses the reserved "__" prefix.</summary>
    [Serializable]
    public class InvalidJSONNameException : Exception
    {
        internal InvalidJSONNameException(string message) : base(message) { }

        protected InvalidJSONNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>An object graph to serialize holds itself.</summary>
    [Serializable]
    public class CircularReferenceException : Exception
    {
        internal CircularReferenceException(string message) : base(message) { }

        protected CircularReferenceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
