/*
 * Routes named methods to groups of worker servers read from an XML file named by the
 * RedirectConfig app setting, and forwards a request to one server of the chosen group. The static
 * constructor loads the file, TryGetRedirect picks a server for a method, and Redirect then
 * rebuilds the request URL, re-issues the auth token and proxies the call asynchronously. The
 * three maps are built during loading and read under redirectsSyncobj.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using System.Configuration;
using System.Web;
using Zennetia.SyraLor.Diagnostics;
using Support;
using System.Net;


namespace Zennetia.SyraLor.GeoStream.Server
{
    public static class JSONRedirects
    {
        const string RedirectConfigKey = "RedirectConfig";
        static string RedirectConfigFile;
        /// <summary>
        /// Keyed by url; each distinct url maps to one WorkerServer shared by every group that
        /// lists it.
        /// </summary>
        static Dictionary<string, WorkerServer> servers;
        static Dictionary<string, List<WorkerServer>> serverGroups;
        /// <summary>
        /// Maps a method name to the group list itself, not a copy, so methods naming the same
        /// group share one list; stays null when no config was loaded.
        /// </summary>
        static Dictionary<string, List<WorkerServer>> redirects;
        static object redirectsSyncobj = new object();

        static JSONRedirects()
        {
            if (ConfigurationManager.AppSettings[RedirectConfigKey] != null)
            {
                // The setting is a path relative to the application root; Path.Combine returns it
                // unchanged if it is already rooted.
                RedirectConfigFile = Path.Combine(
                    HttpRuntime.AppDomainAppPath,
                    ConfigurationManager.AppSettings[RedirectConfigKey]
                );

                LoadConfig();
            }
            else
            {
                // Without the setting all maps stay null, so TryGetRedirect returns false for
                // every method and GetNetworkUnhealthiness returns an empty map.
                GeoStreamSettings.GeoStreamLog.Info(
                    "No {0} key found in web.config",
                    RedirectConfigKey
                );
            }
        }

        private static void LoadConfig()
        {
            lock (redirectsSyncobj)
            {
                if (File.Exists(RedirectConfigFile))
                {
                    var doc = new XmlDocument();
                    doc.Load(RedirectConfigFile);
                    // LoadServers must run first, because LoadMethods resolves each serverGroupId
                    // against the groups it builds.
                    LoadServers(doc);
                    LoadMethods(doc);
                }
                else
                {
                    // A missing file is only logged, and the maps stay null as if no setting
                    // existed.
                    GeoStreamSettings.GeoStreamLog.Error(
                        "Could not find {0}, {1}",
                        RedirectConfigKey,
                        RedirectConfigFile
                    );
                }
            }
        }

        private static void LoadServers(XmlDocument document)
        {
            servers = new Dictionary<string, WorkerServer>();
            serverGroups = new Dictionary<string, List<WorkerServer>>();

            foreach (XmlElement serverElement in document.SelectNodes("Redirect/Servers/Server"))
            {
                string serverUrl = serverElement.GetAttribute("url");
                WorkerServer server;
                // A url listed in several Server elements reuses the first instance, so its
                // memberships accumulate on one object.
                if (!servers.TryGetValue(serverUrl, out server))
                {
                    server = new WorkerServer(serverUrl);
                    servers.Add(serverUrl, server);
                }
                LoadServerGroupMemberships(server, serverElement.SelectNodes("MemberOf"));
            }
        }

        private static void LoadServerGroupMemberships(WorkerServer server, XmlNodeList memberships)
        {
            foreach (XmlElement serverGroupMembershipElement in memberships)
            {
                string serverGroupId = serverGroupMembershipElement.GetAttribute("groupId");
                List<WorkerServer> serverGroup;
                // Groups are created on first mention; a server listed twice for one group appears
                // twice in its list.
                if (!serverGroups.TryGetValue(serverGroupId, out serverGroup))
                {
                    serverGroup = new List<WorkerServer>();
                    serverGroups.Add(serverGroupId, serverGroup);
                }
                serverGroup.Add(server);
            }
        }

        private static void LoadMethods(XmlDocument document)
        {
            redirects = new Dictionary<string, List<WorkerServer>>();

            foreach (XmlElement methodElement in document.SelectNodes("Redirect/Method"))
            {
                string methodName = methodElement.GetAttribute("name");
                string serverGroupId = methodElement.GetAttribute("serverGroupId");
                List<WorkerServer> serverGroup;
                if (serverGroups.TryGetValue(serverGroupId, out serverGroup))
                {
                    // Dictionary.Add throws ArgumentException if two Method elements share a name,
                    // and that exception leaves the static constructor.
                    redirects.Add(methodName, serverGroup);
                }
                else
                {
                    // A method naming an unknown group is skipped, so TryGetRedirect reports no
                    // redirect for it.
                    GeoStreamSettings.GeoStreamLog.Error(
                        "serverGroupId {0} referenced by method {1} does not exist",
                        serverGroupId,
                        methodName
                    );
                }
            }
        }


        public static bool TryGetRedirect(string methodName, out WorkerServer server)
        {
            List<WorkerServer> serversGroup;
            lock (redirectsSyncobj)
            {
                // Returns false both when the config never loaded and when the method has no
                // mapping.
                if (redirects == null || !redirects.TryGetValue(methodName, out serversGroup))
                {
                    server = null;
                    return false;
                }
                // The choice among the group's servers is left to
                // WorkerServer.GetHealthiestServer.
                server = WorkerServer.GetHealthiestServer(serversGroup);
                return true;
            }
        }


        public static void Redirect(
            ThreadResult result,
            WorkerServer server,
            string methodName,
            Stream requestStream,
            HttpRequest request,
            HttpResponse response,
            ILogger logger)
        {
            // Built outside the try, so a malformed token (new Guid throws FormatException)
            // reaches the caller without the 500 response or result.Done.
            string requestUrl = GetRequestUrl(server, methodName, request);
            var proxy = new HttpRequestProxy();

            try
            {
                // The request is counted against the server before sending, and
                // OnSuccessfulResponse runs only in the callback after EndRedirect returns. If
                // EndRedirect throws, the success count never follows.
                server.OnRequestSent();
                proxy.BeginRedirect(
                    requestUrl,
                    requestStream,
                    request,
                    response,
                    logger,
                    delegate(IAsyncResult asyncResult)
                    {
                        try
                        {
                            proxy.EndRedirect(asyncResult);
                            server.OnSuccessfulResponse();
                        }
                        catch (Exception callbackEx)
                        {
                            logger.LogException(callbackEx);
                        }
                        // Runs whether EndRedirect succeeded or threw, so the caller's result is
                        // completed in both cases.
                        result.Done();
                    }
                );
            }
            catch (Exception ex)
            {
                // Reached when starting the request fails synchronously; the client gets a 500
                // with a plain message and result is still completed.
                logger.LogException(ex);
                response.StatusCode = 500;
                // Disposing the writer also closes response.OutputStream.
                using (var writer = new StreamWriter(response.OutputStream))
                {
                    writer.Write("The server failed to process the request. Please try again.");
                    writer.Flush();
                }
                result.Done();
            }
        }


        private static string GetRequestUrl(
            WorkerServer server,
            string methodName,
            HttpRequest request)
        {
            string redirectUrl = server.Url;
            // A url starting with / is taken as relative to the incoming request's host, and a
            // trailing slash is removed before the format below adds its own.
            if (redirectUrl.StartsWith("/"))
            {
                redirectUrl = "http://" + request.Url.Host + redirectUrl;
            }
            if (redirectUrl.EndsWith("/"))
            {
                redirectUrl = redirectUrl.Substring(0, redirectUrl.Length - 1);
            }

            string path = request.RawUrl;
            if (path.StartsWith(request.ApplicationPath))
            {
                path = path.Substring(request.ApplicationPath.Length);
            }
            int queryStringIndex = path.IndexOf('?');
            path = queryStringIndex == -1 ? path : path.Substring(0, queryStringIndex);

            var parameters = new List<string>();
            foreach (string key in request.QueryString)
            {
                // The caller's "a" parameter is dropped and replaced by a re-issued token below.
                // Keys and values are URL-encoded again before being passed on.
                if (key != "a")
                {
                    parameters.Add(string.Format("{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(request.QueryString[key])));
                }
            }
            var authenticationToken = GenerateAuthenticationToken(request);
            // When the request carries no token, no a parameter is sent at all.
            if (!string.IsNullOrEmpty(authenticationToken))
            {
                parameters.Add(string.Format("a={0}", GenerateAuthenticationToken(request)));
            }

            return string.Format("{0}/{1}?{2}", redirectUrl, path, string.Join("&", parameters.ToArray()));
        }


        private static string GenerateAuthenticationToken(HttpRequest request)
        {
            var serverKey = ConfigurationManager.AppSettings["ServerKey"];
            var authCryptography = new TokenCodec(serverKey);

            // HttpRequest's indexer searches query string, form, cookies and server variables; a
            // is preferred over auth_geostream.
            var authToken = request["a"] ??
                            request["auth_geostream"];
            if (string.IsNullOrEmpty(authToken))
            {
                return string.Empty;
            }
            // The incoming token must be a Guid string; it is decoded with the ServerKey codec and
            // re-encoded with the same id and timestamp but an IpRange built from IPAddress.None
            // and 0.
            var nonce = authCryptography.Decode(new Guid(authToken));
            var authNonce = new StampedItem(nonce.Id, new IpRange(IPAddress.None, 0u), nonce.Timestamp);
            return authCryptography.Encode(authNonce).ToString();
        }

        public static Dictionary<string, int> GetNetworkUnhealthiness()
        {
            // A copy keyed by url, which cannot collide because servers is itself keyed by url;
            // empty when no config was loaded.
            var returnData = new Dictionary<string, int>();
            if (servers != null)
            {
                lock (redirectsSyncobj)
                {
                    foreach (var server in servers.Values)
                    {
                        returnData.Add(server.Url, server.Unhealthiness);
                    }
                }
            }
            return returnData;
        }
    }
}
