/*
 * Hands out HttpClient instances that share the process's request settings. Two lazily created
 * static clients serve requests without credentials, one with default timeouts and one with a
 * 20-second timeout. A client with an authorization header is built anew on each call. Every
 * client comes from a replaceable factory, gets TLS 1.2 set process-wide, and has its default
 * headers reset to a single User-Agent chosen from PlatformDependant.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace LanraVia
{
    public  class MyHttpClient
    {
        private static HttpClient _client;
        private static HttpClient _clientShort;

        /// <summary>
        /// Factory that a host platform can supply through InitNative; CreateClient always passes
        /// false as its argument.
        /// </summary>
        public delegate HttpClient CreateHttpClientDelegate(bool autodecompress);
        private static CreateHttpClientDelegate _clientCreateFunc =DefaultCreateHttpClientFunc;

        /// <summary>
        /// Clients that GetInstance or GetInstanceShortTimeout have already cached are kept, so the
        /// new factory only reaches the shared clients if this runs before their first use.
        /// </summary>
        public static void InitNative(CreateHttpClientDelegate nativecreateclientfunc)
        {
            _clientCreateFunc=nativecreateclientfunc;
        }
        public static void WebException(System.Exception ex)
        {
            
        }
        /// <summary>
        /// Callers without authorization share one client, whose headers are set when it is
        /// created. A caller with authorization gets a client of its own, so its credentials go
        /// only with its requests.
        /// </summary>
        static public HttpClient GetInstance(AuthenticationHeaderValue authorisation= null)
        {
            if (authorisation != null)
            {
                // The client is not cached, so every authorized call builds a new one and the
                // shared _client never carries credentials.
                HttpClient client = CreateClient();
                SetHeaders(client);
                client.DefaultRequestHeaders.Authorization = authorisation;
                return client;
            }
            if (_client == null)
            {
               _client= CreateClient();
               SetHeaders(_client);
            }
            return _client;          
        }
        static public HttpClient GetInstanceShortTimeout()
        {
            if (_clientShort == null)
            {
                _clientShort = CreateClient();
                SetHeaders(_clientShort);
                // The timeout is set only when the client is created; later calls return the same
                // instance.
                _clientShort.Timeout = System.TimeSpan.FromSeconds(20);
            }
            return _clientShort;
        }

        private static void SetHeaders(HttpClient client)
        {
            // Clearing first drops any default headers the factory added. The User-Agent is fixed
            // from PlatformDependant at creation, so later changes to Host or OS_Platform don't
            // reach a client already cached. IsLanraVia is checked before IsQv7.
            client.DefaultRequestHeaders.Clear();
            if (PlatformDependant.IsLanraVia)
            {
                client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("LANRAVIA", "1.0.8"));
            }
            else if (PlatformDependant.IsQv7)
            {
                client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("QV", "7.4.0"));
            }
            else
            {
                client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("QVM", "3.3.1"));
            }

        }

        private static HttpClient CreateClient()
        {
            // This is a process-wide setting and is reassigned on every client creation.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpClient client = _clientCreateFunc.Invoke(false);
            client.DefaultRequestHeaders.UserAgent.Clear();
            return client;


        }

        private static HttpClient DefaultCreateHttpClientFunc(bool autodecompress)
        {
            // The autodecompress argument is not used; GZip and Deflate decompression are always
            // enabled.
            return new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });
        }

      
    }
}
