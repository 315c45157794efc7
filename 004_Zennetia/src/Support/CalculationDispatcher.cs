using System;


using Zennetia.SyraLor.Exceptions;


namespace Support
{
    /// <summary>
    ///     Hierarchy contraction client that connects to a running server or host
    ///     inside process.
    /// </summary>
    internal class CalculationDispatcher
    {
        private readonly IServiceClientHost transport;

        /// <summary>
        ///     Initializes a new instance of the client that
        ///     connects to a CH routing server.
        /// </summary>
        /// <param name="host">The CH routing server.</param>
        /// <param name="port">The CH routing port.</param>
        public CalculationDispatcher(string host, int port)
        {
            // The prefix is 8 characters long, so "::mock::data/x" gives the relative path
            // "data/x".
            if (host.StartsWith("::mock::"))
            {
                transport = new MockServiceClient
                    {
                        RelativePath = host.Substring(8), Client = this,
                    };
            }
            else if(host.ToLower().StartsWith("http:") || host.ToLower().StartsWith("https:"))
            {
                try {
                    transport = new HttpTransport2
                    {
                        Uri = new Uri(host),
                        Client = this
                    };
                } catch(UriFormatException e) {
                    // A malformed URI is rethrown as a routing exception carrying the parser's
                    // message.
                    throw new InternalRoutingException(String.Format("Error in contraction hierarchies URI format: {0}", e.Message));
                }
            }
            else
            {
                // Any other host string is treated as a TCP host name and is used with port.
                transport = new TcpTransport
                    {
                        Host = host, Port = port, Client = this,
                    };
            }
        }

        /// <summary>
        ///     Initializes a new instance of the client that
        ///     connects to a CH routing server.
        /// </summary>
        /// <param name="uri">The base CH routing server URI.</param>
        public CalculationDispatcher(System.Uri uri)
        {
            // Any scheme starting with "http" passes, so https is accepted too.
            if (!uri.Scheme.ToLower().StartsWith("http"))
            {
                throw new InternalRoutingException(
                    "Only http URIs are supported for contraction hierarchies clients");
            }

            transport = new HttpTransport2 {Uri = uri, Client = this,};
        }
   
        /// <summary>
        ///     The connection type.
        /// </summary>
        protected enum ConnectionMode
        {
            Local,

            Remote,
        }

        /// <summary>
        ///     Initializes a new instance of the client with an
        ///     inside-process CH router.
        /// </summary>
        /// <param name="router">The CH router to use.</param>
        public CalculationDispatcher(IServiceClientHost router)
        {
            transport = router;
        }
    
        /// <summary>
        ///     Gets the CH router for this routing client.
        /// </summary>
        public IServiceClientHost Transport
        {
            get { return transport; }
        }
      
        /// <summary>
        ///     Sends the request to the CH router and lets the request read
        ///     the returned result.
        /// </summary>
        /// <param name="request">The request to send.</param>
        public virtual void Execute(ApiRequest request)
        {
            TimeSpan timeout;
            // A negative timeout means no limit; zero gives a zero timeout. For example, 2500
            // becomes 2.5 seconds.
            if (request.TimeoutMilliseconds >= 0)
            {
                timeout = TimeSpan.FromMilliseconds(request.TimeoutMilliseconds);
            }
            else
            {
                timeout = TimeSpan.MaxValue;
            }

            // The session is disposed once ReadResponse returns, so the response must be fully
            // read inside that call.
            using (var resultReader = transport.CreateSession(timeout, request))
            {
                request.ReadResponse(resultReader);
            }
        }
    }
}
