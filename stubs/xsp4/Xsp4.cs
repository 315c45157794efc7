// Stand-in for Mono's xsp4 web server (Debian's mono-xsp4), whose xsp4.exe cannot start on the
// Mono of this machine (it needs TLS classes that Mono.Security no longer holds). Like xsp4 it
// serves the ASP.NET application in --root at --address:--port: System.Web's own hosting runs
// the application (its web.config and bin/) in an application domain of its own, and each HTTP
// request taken by an HttpListener is handed to the ASP.NET runtime. When the application unloads its
// domain (HttpRuntime.UnloadAppDomain), the next request gets a new application host, as in xsp4.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Xsp4
{
    public static class Program
    {
        private static string root;
        private static Host host;

        public static int Main(string[] args)
        {
            string address = "0.0.0.0";
            root = Directory.GetCurrentDirectory();
            int port = 8080;
            bool nonstop = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--address": address = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--root": root = Path.GetFullPath(args[++i]); break;
                    case "--nonstop": nonstop = true; break;
                    // Only these four options are taken; any other xsp4 option, such as
                    // --applications or --verbose, prints the usage and ends with 1 here, where
                    // xsp4 would accept it.
                    default:
                        Console.Error.WriteLine("usage: xsp4 [--address ip] [--port n] [--root dir] [--nonstop]");
                        return 1;
                }
            }

            // The host class must be loadable in the application's domain, which probes bin/.
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            string self = typeof(Program).Assembly.Location;
            string copy = Path.Combine(bin, Path.GetFileName(self));
            if (!File.Exists(copy) || File.GetLastWriteTimeUtc(copy) < File.GetLastWriteTimeUtc(self)) File.Copy(self, copy, true);

            host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://{0}:{1}/", address == "0.0.0.0" ? "*" : address, port));
            listener.Start();
            Console.WriteLine("xsp4: listening on address: {0}, port: {1}, root: {2}", address, port, root);

            var worker = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true };
            worker.Start();

            if (nonstop)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            Console.WriteLine("Hit Return to stop the server.");
            Console.ReadLine();
            listener.Stop();
            return 0;
        }

        /// <summary>Runs the request in the application's domain, in a new one when that domain has been unloaded.</summary>
        private static Response Process(HttpListenerRequest request, string[][] headers, byte[] body)
        {
            Host current = host;
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return current.Process(request.HttpMethod, request.Url.AbsolutePath, request.Url.Query.TrimStart('?'), headers, body,
                        request.RemoteEndPoint.Address.ToString(), request.LocalEndPoint.Port);
                }
                catch (AppDomainUnloadedException) when (attempt == 0)
                {
                    lock (typeof(Program))
                    {
                        if (host == current) host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
                        current = host;
                    }
                }
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            try
            {
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                var headers = new string[context.Request.Headers.Count][];
                for (int i = 0; i < headers.Length; i++)
                {
                    headers[i] = new[] { context.Request.Headers.GetKey(i), context.Request.Headers.Get(i) };
                }
                Response response;
                try
                {
                    response = Process(context.Request, headers, body);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    response = new Response { Status = 500 };
                }
                context.Response.StatusCode = response.Status;
                foreach (string[] header in response.Headers)
                {
                    if (!string.Equals(header[0], "Content-Length", StringComparison.OrdinalIgnoreCase))
                        context.Response.AddHeader(header[0], header[1]);
                }
                context.Response.ContentLength64 = response.Body.Length;
                context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
            }
            catch (Exception ex)
            {
                // The answer could not be sent (the client has gone): the response is closed.
                Console.Error.WriteLine(ex);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    /// <summary>What the application domain gives back for one request.</summary>
    [Serializable]
    public class Response
    {
        public int Status = 200;
        public string[][] Headers = new string[0][];
        public byte[] Body = new byte[0];
    }

    /// <summary>Lives in the application's domain and runs requests through HttpRuntime.</summary>
    public class Host : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public Response Process(string verb, string path, string query, string[][] headers, byte[] body, string remoteAddress, int port)
        {
            var output = new MemoryStream();
            var request = new WorkerRequest(verb, path, query, headers, body, remoteAddress, port, output);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne();
            return new Response { Status = request.Status, Headers = request.ResponseHeaders.ToArray(), Body = output.ToArray() };
        }
    }

    /// <summary>One request as the ASP.NET runtime sees it.</summary>
    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string verb, path, query, remoteAddress;
        private readonly string[][] headers;
        private readonly byte[] body;
        private readonly int port;
        private readonly Stream output;
        internal readonly ManualResetEvent Done = new ManualResetEvent(false);
        internal int Status = 200;
        internal readonly System.Collections.Generic.List<string[]> ResponseHeaders = new System.Collections.Generic.List<string[]>();

        internal WorkerRequest(string verb, string path, string query, string[][] headers, byte[] body, string remoteAddress, int port, Stream output)
            : base(path.TrimStart('/'), query, new StreamWriter(output))
        {
            this.verb = verb; this.path = path; this.query = query; this.headers = headers;
            this.body = body; this.remoteAddress = remoteAddress; this.port = port; this.output = output;
        }

        public override string GetHttpVerbName() { return verb; }
        public override string GetUriPath() { return path; }
        public override string GetRawUrl() { return string.IsNullOrEmpty(query) ? path : path + "?" + query; }
        public override string GetRemoteAddress() { return remoteAddress; }
        public override int GetLocalPort() { return port; }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override string GetKnownRequestHeader(int index)
        {
            return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
        }

        public override string GetUnknownRequestHeader(string name)
        {
            foreach (string[] header in headers)
            {
                if (string.Equals(header[0], name, StringComparison.OrdinalIgnoreCase)) return header[1];
            }
            return null;
        }

        public override string[][] GetUnknownRequestHeaders() { return headers; }

        public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value) { ResponseHeaders.Add(new[] { GetKnownResponseHeaderName(index), value }); }
        public override void SendUnknownResponseHeader(string name, string value) { ResponseHeaders.Add(new[] { name, value }); }
        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }
        public override void FlushResponse(bool finalFlush) { output.Flush(); }
        public override void EndOfRequest() { Done.Set(); }
    }
}
