using System;
using System.IO;
using System.Net;
using System.Text;
using Zennetia.SyraLor.Authentication;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.GeoStream
{
    /// <summary>
    /// The connection of a GeoStream client to its servers: it signs in (the login handshake of
    /// Authenticator), then sends JSON-RPC requests to the servers in turn, moving to the next
    /// server when one cannot be reached. The authentication token travels as the auth_geostream
    /// cookie or, in Url mode, in the request.
    /// </summary>
    internal class IWebDownloader
    {
        private readonly GeoStreamRepository repository;
        private readonly string[] servers;
        private readonly string username;
        private readonly string password;
        private readonly int duration;
        private readonly GeoStreamRepository.AuthenticationMode authMode;
        private readonly bool retryOnOtherServers;
        private int currentServer;

        public readonly object SyncRoot = new object();

        internal IWebDownloader(GeoStreamRepository repository, string[] servers, string username, string password, int duration,
            GeoStreamRepository.AuthenticationMode authMode, bool retryOnOtherServers)
        {
            if (servers == null || servers.Length == 0)
            {
                throw new ArgumentException("At least one GeoStream server is needed", "servers");
            }
            this.repository = repository;
            this.servers = Array.ConvertAll(servers, s => s.EndsWith("/") ? s : s + "/");
            this.username = username;
            this.password = password;
            this.duration = duration;
            this.authMode = authMode;
            this.retryOnOtherServers = retryOnOtherServers;
            RequestTimeoutMs = 100000;
            UseKeepAlive = true;
        }

        public WebProxy Proxy { get; set; }
        public string AuthToken { get; private set; }
        public bool UseKeepAlive { get; set; }
        public bool Expect100Continue { get; set; }
        public int RequestTimeoutMs { get; set; }
        public string[] ServerUrls { get { return (string[])servers.Clone(); } }

        /// <summary>Starts with the first server.</summary>
        public void Initialize()
        {
            currentServer = 0;
            AuthToken = null;
        }

        /// <summary>Signs in when a user name is given; anonymous connections carry no token.</summary>
        public void Authenticate()
        {
            if (string.IsNullOrEmpty(username))
            {
                return;
            }
            TimeSpan expiry = duration > 0 ? TimeSpan.FromMinutes(duration) : TimeSpan.FromHours(1);
            AuthToken = Authenticator.GetAuthToken(servers[currentServer], username, password, IPAddress.Any, 0, expiry).ToString();
        }

        private HttpWebRequest CreateRequest(Uri url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = RequestTimeoutMs;
            request.KeepAlive = UseKeepAlive;
            request.ServicePoint.Expect100Continue = Expect100Continue;
            if (Proxy != null) request.Proxy = Proxy;
            if (AuthToken != null && authMode == GeoStreamRepository.AuthenticationMode.Cookie)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Cookie("auth_geostream", AuthToken, "/", url.Host));
            }
            return request;
        }

        /// <summary>Fetches a URL through the connection's settings and credentials.</summary>
        public WebResponse GetWebResponse(string url)
        {
            return CreateRequest(new Uri(url)).GetResponse();
        }

        /// <summary>
        /// Sends the request to the handler at the relative uri of the current server and gives
        /// the result. When a server cannot be reached the next is tried. The request in flight is
        /// kept in pendingRequest so that another thread can abort it (setting abort).
        /// </summary>
        public object AttemptRequestWithLock(string uri, JSONRequest request, GeoStreamMode gsMode, ref HttpWebRequest pendingRequest, ref bool abort)
        {
            if (authMode == GeoStreamRepository.AuthenticationMode.Url)
            {
                request.authToken = AuthToken;
            }
            var formatter = new InternalJSONFormatter { GeoStreamMode = gsMode };
            byte[] body = Encoding.UTF8.GetBytes(formatter.Serialize(request, InternalJSONFormatter.JSONFormat.Full));
            WebException lastError = null;
            for (int attempt = 0; attempt < (retryOnOtherServers ? servers.Length : 1); attempt++)
            {
                HttpWebRequest web;
                lock (SyncRoot)
                {
                    if (abort)
                    {
                        throw new OperationCanceledException("The GeoStream request was aborted");
                    }
                    web = CreateRequest(new Uri(new Uri(servers[currentServer]), uri));
                    web.Method = "POST";
                    web.ContentType = "application/json";
                    pendingRequest = web;
                }
                try
                {
                    return PostJSONRequest(web, body, formatter);
                }
                catch (WebException ex) when (ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.NameResolutionFailure || ex.Status == WebExceptionStatus.Timeout)
                {
                    lastError = ex;
                    lock (SyncRoot)
                    {
                        currentServer = (currentServer + 1) % servers.Length;
                    }
                }
                finally
                {
                    lock (SyncRoot)
                    {
                        pendingRequest = null;
                    }
                }
            }
            throw new GeoStreamRPCException("No GeoStream server could be reached", lastError);
        }

        /// <summary>
        /// Sends the serialized JSON-RPC request with the prepared web request and gives the
        /// result of the reply; a reply that carries an error throws it.
        /// </summary>
        internal static object PostJSONRequest(HttpWebRequest web, byte[] body, InternalJSONFormatter formatter)
        {
            using (Stream stream = web.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (WebResponse response = web.GetResponse())
            {
                var reply = (JSONResponse)formatter.Deserialize(response.GetResponseStream());
                if (reply.errorInfo != null)
                {
                    throw reply.errorInfo.GetRPCException();
                }
                return reply.result;
            }
        }
    }
}
