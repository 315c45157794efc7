/*
 * Defines the wire shapes of a JSON call: JSONRequest carries the method name, parameters, id, an
 * optional auth token, data set names and client version, and JSONResponse carries either a result
 * or error details along with the id. Attributes set the serialized names, such as params for
 * parameters and a for the auth token. ServerObjectExpiredException is an exception with a fixed
 * message.
 */
using System;
using System.Runtime.Serialization;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream
{
    [Unobfuscated, JSONSerializable(DeserializeStage = JSONDeserializeStage.Quick)]
    public class JSONRequest
    {
        [Serialize]
        public readonly string method;
        [OptionalMember, Serialize(SerializeAs = "a")]
        internal string authToken;
        [Serialize(SerializeAs = "params")]
        public readonly object[] parameters;
        [Serialize, OptionalMember]
        public string[] datasets;
        [Serialize]
        public readonly int id;
        [OptionalMember, Serialize(SerializeAs = "requestUncompressedJson")]
        internal bool m_requestUncompressedJson;
        [OptionalMember, Serialize(SerializeAs = "clientVersion")]
        internal string m_ClientVersion;

        /// <summary>
        /// RequestString carries no Serialize attribute, unlike the fields above, and starts empty
        /// rather than null.
        /// </summary>
        internal string RequestString = string.Empty;


        public JSONRequest(string method, string authToken, object[] parameters, int id)
        {
            this.method = method;
            this.authToken = authToken;
            this.parameters = parameters;
            this.id = id;
            m_ClientVersion = getClientVersion();
        }

        public JSONRequest(string method, object[] parameters, int id)
        {
            this.method = method;
            this.parameters = parameters;
            this.id = id;
            m_ClientVersion = getClientVersion();
        }

        /// <summary>
        /// Leaves every field at its default, including a null client version.
        /// </summary>
        JSONRequest()
        {
        }

        string getClientVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }

    [Unobfuscated, JSONSerializable]
    public class JSONResponse
    {
        [Serialize]
        public readonly object result;
        /// <summary>
        /// errorInfo is optional and stays null for responses built with the result constructor.
        /// </summary>
        [Serialize("error"), OptionalMember]
        public readonly ServerExceptionInfo errorInfo;
        [Serialize]
        public readonly int id;

        public JSONResponse(object result, int id)
        {
            this.result = result;
            this.id = id;
        }

        JSONResponse()
        {
        }

        public JSONResponse(Exception error, int id)
        {
            // Copies the exception's message, source, stack trace, short type name and inner
            // exception, and keeps the exception itself; result stays null. An ArgumentException
            // is recorded as ArgumentException, without its namespace.
            errorInfo = new ServerExceptionInfo();
            errorInfo.Message = error.Message;
            errorInfo.Source = error.Source;
            errorInfo.RemoteStackTrace = error.StackTrace;
            errorInfo.OriginalExceptionType = error.GetType().Name;
            errorInfo.InnerException = error.InnerException;
            errorInfo.m_OriginalException = error;
            this.id = id;
        }
    }

    [Serializable]
    public class ServerObjectExpiredException : Exception
    {
        public ServerObjectExpiredException()
            : base("The server object has expired")
        {
        }

        /// <summary>
        /// The serialization constructor restores the exception from SerializationInfo, matching
        /// the Serializable attribute.
        /// </summary>
        public ServerObjectExpiredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
