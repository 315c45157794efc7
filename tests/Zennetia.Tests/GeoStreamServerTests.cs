using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Zennetia.Tests
{
    public class GeoStreamServerTests
    {
        /// <summary>A site folder as the README makes it: web.config and the library in bin/.</summary>
        private static string Repo()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "004_Zennetia"))) repo = Path.GetDirectoryName(repo);
            return repo;
        }

        private static string MakeSite()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string repo = Repo();
            string site = Path.Combine(Path.GetTempPath(), "geostream-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            File.Copy(Path.Combine(repo, "004_Zennetia/src/Zennetia/SyraLor/GeoStream/web.config"), Path.Combine(site, "web.config"));
            foreach (string file in Directory.GetFiles(dir))
            {
                if (file.EndsWith(".dll") || file.EndsWith(".so")) File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)));
            }
            return site;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void JsonRpcRequestIsAnsweredByTheHandlerBehindTheLicenceCheck()
        {
            string site = MakeSite();
            int port = FreePort();
            // The README's server: the xsp4 stand-in (stubs/xsp4) hosting the site under ASP.NET.
            string xsp4 = Path.Combine(Repo(), "stubs/xsp4/bin/Debug/net48/xsp4.exe");
            var xsp = Process.Start(new ProcessStartInfo("mono", string.Format("{0} --address 127.0.0.1 --port {1} --root {2} --nonstop", xsp4, port, site))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            try
            {
                string body = null;
                HttpStatusCode status = 0;
                for (int attempt = 0; attempt < 60 && body == null; attempt++)
                {
                    try
                    {
                        var request = (HttpWebRequest)WebRequest.Create(string.Format("http://127.0.0.1:{0}/JSON.json", port));
                        request.Method = "POST";
                        request.ContentType = "application/json";
                        byte[] json = Encoding.UTF8.GetBytes("{\"method\":\"Version\",\"params\":[],\"id\":1}");
                        using (Stream s = request.GetRequestStream()) s.Write(json, 0, json.Length);
                        using (var response = (HttpWebResponse)request.GetResponse())
                        {
                            status = response.StatusCode;
                            body = new StreamReader(response.GetResponseStream()).ReadToEnd();
                        }
                    }
                    catch (WebException ex) when (ex.Response != null)
                    {
                        status = ((HttpWebResponse)ex.Response).StatusCode;
                        body = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                    }
                    catch (WebException)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }

                // The handler runs and refuses: no GeoStream server licence can be had here.
                Assert.Equal(HttpStatusCode.InternalServerError, status);
                Assert.Equal("An internal error occurred in GeoStream: Failed to validate license", body);
            }
            finally
            {
                xsp.Kill();
                xsp.WaitForExit(5000);
                Directory.Delete(site, true);
            }
        }
    }
}
