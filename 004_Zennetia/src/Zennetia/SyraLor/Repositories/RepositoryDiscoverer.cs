/*
 * Finds a repository server on the network, then asks it over HTTP which repositories exist. Each
 * constructor calls DiscoverServer, which sends a JSON discovery request over UDP to a multicast
 * endpoint. The first reply gives the server's HTTP address and port. The List and Find methods
 * then send GET requests to paths under /data/ and parse the JSON replies. Each file entry becomes
 * a SimpleRepository through CreateRepository, which applies the optional PathRewriter and any
 * failover directories.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;

using System.Collections.Generic;

using Zennetia.SyraLor.Repositories;
using static Zennetia.SyraLor.Internal.InternalJSONFormatter;
using Zennetia.SyraLor.Serialization;
using System.Runtime;

namespace Zennetia.SyraLor.Repositories
{
    public class RepositoryDiscoverer
    {
        /// <summary>
        /// Maps a file name from the server to a local path. A null return keeps the name as the
        /// server sent it.
        /// </summary>
        public delegate string PathRewriter(string path);
        IPEndPoint serverEndPoint=null;
        PathRewriter pathRewriter=null;

        /// <summary>
        /// Default discovery target. The IPAddress and port constructors replace both values before
        /// discovery runs.
        /// </summary>
        IPAddress ipAddress=IPAddress.Parse("224.1.0.1");
        int port=7891;

        /// <summary>
        /// Throws ApplicationException if no server answers, so a finished constructor always has a
        /// server endpoint.
        /// </summary>
        public RepositoryDiscoverer()
        {
            DiscoverServer();
        }
        /// <summary>
        /// Discovery runs in the chained constructor before the rewriter is stored. This works
        /// because the rewriter is only read later, in CreateRepository.
        /// </summary>
        public RepositoryDiscoverer(PathRewriter pathRewriter)
            : this()
        {
            this.pathRewriter = pathRewriter;
        }
        public RepositoryDiscoverer(IPAddress ipAddress, int udpPort) 
        {
            this.ipAddress = ipAddress;
            this.port = udpPort;
            DiscoverServer();
        }
        public RepositoryDiscoverer(IPAddress ipAddress, int udpPort, PathRewriter pathRewriter)
            : this(ipAddress, udpPort)
        {
            this.pathRewriter = pathRewriter;
        }
        /// <summary>
        /// Also false while a later DiscoverServer call is running, and after such a call throws,
        /// because DiscoverServer clears the endpoint first.
        /// </summary>
        public bool ServerFound { get { return serverEndPoint != null; } }

        #region Http Commands
        public Country[] ListCountries() 
        {
            // Each HTTP method returns null rather than an empty array when there is no known
            // server.
            if (!ServerFound) { return null; }
            string request = String.Format("http://{0}:{1}/data/country/", serverEndPoint.Address, serverEndPoint.Port);

            List<Country> countries = new List<Country>();
            ProcessHttpResonse(GetJSONResponse(request),
            (cmd) =>
            {
                // Matches the name case-insensitively, so "germany" and "GERMANY" both parse. A
                // name that is not a Country member makes Enum.Parse throw.
                countries.Add((Country)Enum.Parse(typeof(Country), cmd, true));
            });

            return countries.ToArray();
        }
        public string[] ListVendors() 
        {
            if (!ServerFound) { return null; }
            string request = String.Format("http://{0}:{1}/data/vendor/", serverEndPoint.Address, serverEndPoint.Port);

            List<string> vendors = new List<string>();
            ProcessHttpResonse(GetJSONResponse(request),
            (cmd) =>
            {
                vendors.Add(cmd);
            });

            return vendors.ToArray();
        }
        public LocalRepository[] FindGlobal(string vendor)
        {
            if (!ServerFound) { return null; }
            string request = String.Format("http://{0}:{1}/data/global/", serverEndPoint.Address, serverEndPoint.Port);

            List<LocalRepository> repositories = new List<LocalRepository>();
            ProcessFindResonse(GetJSONResponse(request),
            (file) =>
            {
                // With a null vendor every file is kept. Otherwise the vendor field must match
                // when both sides are lowercased.
                if (vendor == null || file["vendor"].ToString().ToLower()==vendor.ToLower() )
                {
                    repositories.Add(CreateRepository(file));
                }
            });
            return repositories.ToArray();
        }
        public LocalRepository[] FindGlobal()
        {
            if (!ServerFound) { return null; }
            string request = String.Format("http://{0}:{1}/data/global/", serverEndPoint.Address, serverEndPoint.Port);

            List<LocalRepository> repositories = new List<LocalRepository>();
            ProcessFindResonse(GetJSONResponse(request),
            (file) =>
            {
                repositories.Add(CreateRepository(file));
            });
            return repositories.ToArray();
        }
        public LocalRepository[] FindData(Country country, string vendor)
        {
            if (!ServerFound) { return null; }
            string request = String.Format("http://{0}:{1}/data/country/{2}/", serverEndPoint.Address, serverEndPoint.Port,country);


            List<LocalRepository> repositories = new List<LocalRepository>();
            ProcessFindResonse(GetJSONResponse(request),
            (file) =>
            {
                if (vendor == null || file["vendor"].ToString().ToLower() == vendor.ToLower())
                {
                    repositories.Add(CreateRepository(file));
                }
            });
            return repositories.ToArray();
        }
        public LocalRepository[] FindData(Country country)
        {
            if (!ServerFound) { return null; }
            string request = String.Format("http://{0}:{1}/data/country/{2}/", serverEndPoint.Address, serverEndPoint.Port, country);


            List<LocalRepository> repositories = new List<LocalRepository>();
            ProcessFindResonse(GetJSONResponse(request),
            (file) =>
            {
                repositories.Add(CreateRepository(file));
            });
            return repositories.ToArray();
        }
        public LocalRepository[] FindData(string vendor)
        {
            if (!ServerFound) { return null; }
            // The vendor is put into the URL path as given, with no escaping.
            string request = String.Format("http://{0}:{1}/data/vendor/{2}/", serverEndPoint.Address, serverEndPoint.Port, vendor);

            List<LocalRepository> repositories = new List<LocalRepository>();
            ProcessFindResonse(GetJSONResponse(request),
            (file) =>
            {
                repositories.Add(CreateRepository(file));
            });
            return repositories.ToArray();
        }

        #endregion
        #region Server Discovery Commands
        public void DiscoverServer() 
        {
            // Cleared first, so a failed discovery leaves ServerFound false.
            serverEndPoint = null;

            bool foundServer = false;

            MemoryStream message = null;


            // The unbound client is tried first, then one client bound to each IPv4 address of
            // this host.
            List<UdpClient> clients = CreateUDPClients();

            foreach (UdpClient udpClient in clients)
            {
                // Each Receive gives up after one second. The timeout raises SocketException,
                // which the retry loop swallows. With two IPv4 addresses there are three clients,
                // so a search with no answer can take about 30 seconds.
                udpClient.Client.ReceiveTimeout = 1000;
                udpClient.Client.EnableBroadcast = true;

                message = new MemoryStream();
                StreamWriter sw = new StreamWriter(message);
                sw.Write("{'request' : 'discover_server'}");
                sw.Flush();

                // Up to ten send-and-receive attempts per client. The first datagram received ends
                // the search, and message then holds the reply instead of the request.
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        udpClient.Send(message.ToArray(), (int)message.Length, new IPEndPoint(ipAddress, port));
                        IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);
                        byte[] result = udpClient.Receive(ref ep);
                        message = new MemoryStream(result);
                        foundServer = true;
                        break;
                    }
                    catch (SocketException) { }
                }
                if (foundServer) { break; }
            }
            if (!foundServer) { throw new ApplicationException("Could not find server hosting discovery service"); }

            // The reply must be a JSON object with "ip" and "port" fields. These become the HTTP
            // endpoint used by every later request.
            JSONObject response = (JSONObject)JSONTokenizer.Tokenize(message);
            serverEndPoint = new IPEndPoint(IPAddress.Parse(response["ip"].ToString()), int.Parse(response["port"].ToString()));
        }
        private static List<UdpClient> CreateUDPClients()
        {
            List<UdpClient> clients = new List<UdpClient>();
            clients.Add(new UdpClient());

            // Add a UPD client bounded to each of the IP's
            string strHostName = System.Net.Dns.GetHostName();

            IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(strHostName);

            foreach (IPAddress ip in ipEntry.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    clients.Add(new UdpClient(new IPEndPoint(ip, 0)));
                }
            }
            return clients;
        }
        #endregion

        #region Utility Functions
        delegate void ProcessJSONCommand(string cmd);
        /// <summary>
        /// Calls the method once for each string in the "cmds" array. A missing key or a value that
        /// is not an array does nothing, and an element that is not a string throws
        /// InvalidCastException in the foreach.
        /// </summary>
        private static void ProcessHttpResonse(JSONObject response, ProcessJSONCommand method)
        {
            if (response.ContainsKey("cmds"))
            {
                JSONArray array = response["cmds"] as JSONArray;
                if (array == null) { return; }

                foreach (string str in array)
                {
                    method(str);
                }
            }
        }

        delegate void CreateRepositoryMethod(JSONObject file);
        private static void ProcessFindResonse(JSONObject response, CreateRepositoryMethod method)
        {
            if (response.ContainsKey("files"))
            {
                JSONArray array = response["files"] as JSONArray;
                if (array == null) { return; }

                foreach (JSONObject file in array)
                {
                    method(file);
                }
            }
        }

        /// <summary>
        /// The response and its stream are disposed before returning. A reply whose top level is
        /// not a JSON object fails the cast.
        /// </summary>
        private static JSONObject GetJSONResponse(string request)
        {
            System.Net.WebRequest rq = System.Net.WebRequest.Create(request);
            using (WebResponse rp = rq.GetResponse())
            using (Stream rs = rp.GetResponseStream())
            {
                object e = JSONTokenizer.Tokenize(rs);
                return (JSONObject)e;
            }
        }
        /// <summary>
        /// The returned SimpleRepository is added to LocalRepository lists by the Find methods,
        /// which is possible because SimpleRepository derives from LocalRepository.
        /// </summary>
        private SimpleRepository CreateRepository(JSONObject o)
        {
            string repositoryPath = o["filename"].ToString();
            if (pathRewriter != null)
            {
                string transPath = pathRewriter(repositoryPath);
                if (transPath != null)
                {
                    repositoryPath = transPath;
                }
            }

            SimpleRepository repo;
            if (o.ContainsKey("failOverDirectories"))
            {
                JSONArray directories=(JSONArray)o["failOverDirectories"];

                FileInfo repoPath =new FileInfo(repositoryPath);
                List<string> transPaths = new List<string>();
                // The repository file's own directory is always the first failover path. Listed
                // directories follow only if they exist on this machine.
                transPaths.Add(repoPath.Directory.FullName);

                foreach (string str in directories)
                {
                    if (Directory.Exists(str))
                    {
                        transPaths.Add(str);
                    }
                }
                // The second argument is three times the path count. For example, two existing
                // listed directories give three paths and a value of 9; 300 is passed unchanged.
                repo = SimpleRepository.CreateFailoverRepository(repoPath.Name,
                    Convert.ToUInt32(transPaths.Count) * 3,300,transPaths.ToArray());
            }
            else
            {
                repo = new SimpleRepository(repositoryPath);
            }
            return repo;
        }

        #endregion
    }
}
