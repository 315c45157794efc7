// Stand-in for the online services LanraVia calls (Google, Graphhopper, OSRM, Bing, Nominatim,
// Overpass, Wikidata, GeoNames, TOURENFAHRER POIs, GPSies, tourenfahrer easyROUTES, OpenWeatherMap, Garmin inReach MapShare,
// web tile servers). One small HTTP server on 127.0.0.1 that routes by path (never by host) and
// computes every answer from the request and the places, tracks and devices of its data file.
// Run: mono OnlineServices.exe --port N [--data file]; or OnlineServer.Start(port, file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OnlineServices
{
    public sealed class OnlineServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Data _data;
        readonly Thread _thread;

        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}";

        OnlineServer(int port, Data data)
        {
            Port = port;
            _data = data;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "OnlineServices" };
            _thread.Start();
        }

        /// <summary>Starts the server on 127.0.0.1:port (0 picks a free port) with the given data
        /// file (null: data.json beside this assembly).</summary>
        public static OnlineServer Start(int port, string dataFile)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            dataFile = dataFile ?? Path.Combine(Path.GetDirectoryName(typeof(OnlineServer).Assembly.Location), "data.json");
            return new OnlineServer(port, Data.Load(dataFile));
        }

        public static int Main(string[] args)
        {
            int port = 8080;
            string file = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") file = args[i + 1];
                else { Console.Error.WriteLine("usage: OnlineServices.exe --port N [--data file]"); return 2; }
            }
            using (var server = Start(port, file))
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine($"OnlineServices listening on {server.BaseUrl}/ ({server._data.Places.Count} places, {server._data.Tracks.Count} tracks, {server._data.Devices.Count} devices)");
                stop.WaitOne();
            }
            return 0;
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (Exception) { }
        }

        void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                var req = new Req(ctx.Request);
                reply = Route(req) ?? Reply.Text(404, "no such endpoint: " + req.Path);
            }
            catch (Exception ex)
            {
                reply = Reply.Text(500, ex.ToString());
            }
            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                ctx.Response.ContentLength64 = reply.Body.Length;
                ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>Routing by path; where two services share a path the query tells them apart.</summary>
        Reply Route(Req r)
        {
            string p = r.Path.TrimEnd('/');
            switch (p)
            {
                case "/maps/api/geocode/json": return Search.GoogleGeocode(r, _data);
                case "/maps/api/place/nearbysearch/json": return Search.GooglePlaces(r, _data);
                case "/maps/api/directions/xml": return Routing.GoogleDirections(r, _data);
                case "/api/1/route": return Routing.Graphhopper(r, _data);
                case "/search": return Search.NominatimSearch(r, _data);
                case "/reverse": return Search.NominatimReverse(r, _data);
                case "/interpreter": case "/api/interpreter": case "/cgi/interpreter": return Search.Overpass(r, _data);
                case "/sparql": return Search.Wikidata(r, _data);
                case "/api.do": return Tracks.GpsiesSearch(r, _data);
                case "/motorrad-reisen/tour-datenbank/api": return Tracks.EasyRoutesSearch(r, _data);
                case "/data/2.5/forecast/daily": return Weather.Forecast(r, _data, true);
                case "/data/2.5/forecast": return Weather.Forecast(r, _data, false);
                case "/REST/v1/Elevation/List": return Terrain.BingElevation(r, _data);
                case "/searchJSON": return Search.GeoNamesSearch(r, _data);
                case "/api/pois": return Search.TourenfahrerPois(r, _data);
            }
            if (p.StartsWith("/route/v1/")) return Routing.Osrm(r, _data, p.Substring("/route/v1/".Length));
            if (p.StartsWith("/REST/v1/Routes/")) return Routing.BingRoutes(r, _data, p.Substring("/REST/v1/Routes/".Length));
            if (p.StartsWith("/feed/Share/")) return Tracks.InReachFeed(r, _data, p.Substring("/feed/Share/".Length));
            if (p.StartsWith("/gpsies.com/download/")) return Tracks.GpsiesDownload(r, _data, p.Substring("/gpsies.com/download/".Length));
            if (p.StartsWith("/tourenfahrer.de/tour/")) return Tracks.EasyRoutesInfo(r, _data, p.Substring("/tourenfahrer.de/tour/".Length));
            if (p.StartsWith("/tourenfahrer.de/download/")) return Tracks.EasyRoutesDownload(r, _data, p.Substring("/tourenfahrer.de/download/".Length));
            if (p.StartsWith("/img/w/") || p.StartsWith("/icons/")) return Terrain.Icon(r, Path.GetFileNameWithoutExtension(p));
            return Terrain.Tile(r);
        }
    }

    /// <summary>One request: path, decoded query (repeated keys kept), body, basic-auth pair and
    /// the base URL the client used, for links back to this server.</summary>
    public class Req
    {
        public string Method, Path, Body, BaseUrl, User, Password;
        public List<KeyValuePair<string, string>> Query = new List<KeyValuePair<string, string>>();

        public Req(HttpListenerRequest request)
        {
            Method = request.HttpMethod;
            string raw = request.RawUrl;
            int q = raw.IndexOf('?');
            Path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
            if (q >= 0) AddForm(raw.Substring(q + 1));
            BaseUrl = "http://" + (request.Headers["Host"] ?? request.Url.Authority);
            if (request.HasEntityBody)
            {
                using (var sr = new StreamReader(request.InputStream, Encoding.UTF8)) Body = sr.ReadToEnd();
                if (Body.Contains("=")) AddForm(Body);
            }
            string auth = request.Headers["Authorization"];
            if (auth != null && auth.StartsWith("Basic "))
            {
                string pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6)));
                int c = pair.IndexOf(':');
                User = c < 0 ? pair : pair.Substring(0, c);
                Password = c < 0 ? "" : pair.Substring(c + 1);
            }
        }

        void AddForm(string s)
        {
            foreach (var part in s.Split('&'))
            {
                if (part.Length == 0) continue;
                int e = part.IndexOf('=');
                string k = e < 0 ? part : part.Substring(0, e), v = e < 0 ? "" : part.Substring(e + 1);
                Query.Add(new KeyValuePair<string, string>(Decode(k), Decode(v)));
            }
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        public string this[string key] => Query.Where(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)).Select(kv => kv.Value).FirstOrDefault();
        public IEnumerable<string> All(string key) => Query.Where(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)).Select(kv => kv.Value);
        public double Num(string key, double dflt) => Geo.TryNum(this[key], out double d) ? d : dflt;
    }

    public class Reply
    {
        public int Status = 200;
        public string ContentType;
        public byte[] Body;

        public static Reply Text(int status, string text, string type = "text/plain; charset=utf-8") =>
            new Reply { Status = status, ContentType = type, Body = Encoding.UTF8.GetBytes(text) };
        public static Reply Json(object token, int status = 200) =>
            Text(status, Newtonsoft.Json.JsonConvert.SerializeObject(token), "application/json; charset=utf-8");
        public static Reply Xml(System.Xml.Linq.XElement root, int status = 200) =>
            Text(status, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + root.ToString(), "application/xml; charset=utf-8");
    }
}
