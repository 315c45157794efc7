using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Zennetia.SyraLor.Internal.Routing.ContractionHierarchy;

namespace Zennetia.SyraLor.Exceptions
{
    /// <summary>The routing server reported an error.</summary>
    [Serializable]
    public class ServerException : Exception
    {
        internal ServerException(string message) : base(message) { }

        internal ServerException(string message, Exception inner, string server, string request, string response)
            : base(message, inner)
        {
            Server = server;
            Request = request;
            Response = response;
        }

        protected ServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public string Server { get; private set; }

        public string Request { get; private set; }

        public string Response { get; private set; }
    }

    /// <summary>The routing server has no contraction hierarchy for the parameters asked.</summary>
    [Serializable]
    public class MissingChDataException : Exception
    {
        internal MissingChDataException(string message) : base(message) { }

        protected MissingChDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>The parameter sets the server has data for.</summary>
        internal List<CHParameters> AvailableCHs { get; set; }
    }

    /// <summary>The journal file was written for other map data.</summary>
    [Serializable]
    public class JournalDataSetHashNotEqual : Exception
    {
        internal JournalDataSetHashNotEqual(string message) : base(message) { }

        protected JournalDataSetHashNotEqual(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The journal file was written by another version.</summary>
    [Serializable]
    public class JournalVersionUnsupported : Exception
    {
        internal JournalVersionUnsupported(string message) : base(message) { }

        protected JournalVersionUnsupported(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
