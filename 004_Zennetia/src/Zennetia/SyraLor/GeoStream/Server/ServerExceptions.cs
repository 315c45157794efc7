using System;
using System.Runtime.Serialization;

// Exceptions the library throws and catches; each constructor is one its callers use.
namespace Zennetia.SyraLor.GeoStream.Server
{
    [Serializable]
    public class GeoStreamServerBusyException : Exception
    {
        internal GeoStreamServerBusyException() { }

        /// <summary>
        /// The protected serialization constructors on these exceptions let runtime serialization
        /// rebuild them from SerializationInfo.
        /// </summary>
        protected GeoStreamServerBusyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class JSONFormatException : Exception
    {
        protected JSONFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PermissionException : UnauthorizedAccessException
    {
        /// <summary>
        /// operation is appended as given, e.g. "delete" gives "The user is not permitted to
        /// delete".
        /// </summary>
        internal PermissionException(string operation) : base("The user is not permitted to " + operation) { }

        protected PermissionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
