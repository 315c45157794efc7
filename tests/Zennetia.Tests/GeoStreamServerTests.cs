using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Xunit;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Internal;

namespace Zennetia.Tests
{
    public class GeoStreamServerTests
    {
        private const string Refusal = "An internal error occurred in GeoStream: Failed to validate license";

        private static string Repo()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "004_Zennetia"))) repo = Path.GetDirectoryName(repo);
            return repo;
        }

        /// <summary>
        /// Starts the README's server (the xsp4 stand-in hosting the site under ASP.NET) on a site folder made as the
        /// README makes it: the site files beside web.config, the library in bin/; then runs the requests.
        /// </summary>
        private static void Serve(bool withRepositoryConfig, Action<int> requests, string layersConfig = null)
        {
            string site = Path.Combine(Path.GetTempPath(), "geostream-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            foreach (string file in Directory.GetFiles(Path.Combine(Repo(), "004_Zennetia/src/Zennetia/SyraLor/GeoStream")))
            {
                if (file.EndsWith(".aspx") || file.EndsWith("web.config") || (withRepositoryConfig && file.EndsWith("repository.config")))
                    File.Copy(file, Path.Combine(site, Path.GetFileName(file)));
            }
            if (layersConfig != null) File.WriteAllText(Path.Combine(site, "layers.config"), layersConfig);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                if (file.EndsWith(".dll") || file.EndsWith(".so")) File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)));
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string xsp4 = Path.Combine(Repo(), "stubs/xsp4/bin/Debug/net48/xsp4.exe");
            var start = new ProcessStartInfo("mono", string.Format("{0} --address 127.0.0.1 --port {1} --root {2} --nonstop", xsp4, port, site))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.EnvironmentVariables["NUMBER_OF_PROCESSORS"] = Environment.ProcessorCount.ToString();
            var xsp = Process.Start(start);
            try
            {
                requests(port);
            }
            finally
            {
                xsp.Kill();
                xsp.WaitForExit(5000);
                Directory.Delete(site, true);
            }
        }

        /// <summary>The status and body of the answer, trying again while the server is still starting.</summary>
        private static Tuple<HttpStatusCode, string> Send(int port, string path, string json, bool followRedirects = true)
        {
            for (int attempt = 0; ; attempt++)
            {
                var request = (HttpWebRequest)WebRequest.Create(string.Format("http://127.0.0.1:{0}/{1}", port, path));
                request.Timeout = 120000;
                request.AllowAutoRedirect = followRedirects;
                try
                {
                    if (json != null)
                    {
                        request.Method = "POST";
                        byte[] bytes = Encoding.UTF8.GetBytes(json);
                        using (Stream s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
                    }
                    using (var response = (HttpWebResponse)request.GetResponse())
                        return Tuple.Create(response.StatusCode, new StreamReader(response.GetResponseStream()).ReadToEnd());
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    return Tuple.Create(((HttpWebResponse)ex.Response).StatusCode, new StreamReader(ex.Response.GetResponseStream()).ReadToEnd());
                }
                catch (WebException) when (attempt < 60)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        private const string Version = "{\"_class\":\"JSONRequest\",\"method\":\"Version\",\"params\":[],\"id\":1}";

        [Fact]
        public void JsonRpcRequestIsRefusedByItsLicenceCheckAndTheStatsPageShowsTheServersStatistics()
        {
            Serve(true, port =>
            {
                // The handler runs and refuses: no GeoStream server licence can be had here.
                Assert.Equal(Tuple.Create(HttpStatusCode.InternalServerError, Refusal), Send(port, "JSON.json", Version));
                var stats = Send(port, "Stats.aspx", null);
                Assert.Equal(HttpStatusCode.OK, stats.Item1);
                Assert.Contains("<title>GeoStream Server Statistics</title>", stats.Item2);
                Assert.Contains("<label for=\"checkbox2\">Data Served</label>", stats.Item2);
            });
        }

        [Fact]
        public void RequestsAreAnsweredAfterTheApplicationUnloadsItsDomain()
        {
            // Without repository.config the repository registry unloads the application's domain.
            Serve(false, port =>
            {
                Send(port, "RepositoryList.aspx", null);
                System.Threading.Thread.Sleep(2000);
                Assert.Equal(Tuple.Create(HttpStatusCode.InternalServerError, Refusal), Send(port, "JSON.json", Version));
            });
        }

        [Fact]
        public void TheTilePageAnswersWhenAWmsLayerOfTheLayersConfigHasNoUrl()
        {
            const string layers = "<Layers><WMSLayer Name=\"weather\" /><WMSLayer Name=\"radar\" Url=\"http://127.0.0.1/wms\" /></Layers>";
            Serve(true, port =>
            {
                // The tile page asks an unsigned-in client to sign in.
                Assert.Equal(HttpStatusCode.Found, Send(port, "Tile.aspx?t=0,0,256,2,1", null, false).Item1);
            }, layers);
        }

        [Fact]
        public void AddressFormatterHandlerFormatsTheAddressOfARequestBehindTheLicenceCheck()
        {
            // Behind BeginProcessRequest's licence check: the request read by the GeoStream formatter and invoked on the handler.
            Environment.SetEnvironmentVariable("NUMBER_OF_PROCESSORS", Environment.ProcessorCount.ToString());
            const string body = "{\"_class\":\"JSONRequest\",\"method\":\"GetLongLineForm\",\"params\":[{\"_class\":\"StructuredAddressData\"," +
                                "\"StreetNumber\":\"12\",\"StreetNames\":[\"Main St\"],\"City\":\"Springfield\",\"State\":\"IL\",\"PostCode\":\"62701\",\"Country\":\"USA\"},\"en-US\"],\"id\":7}";
            var formatter = new InternalJSONFormatter();
            var request = (JSONRequest)formatter.Deserialize(formatter.Tokenize(body), JSONDeserializeStage.Full);
            var handler = new JSONAddressFormatter();
            typeof(JSONHandler).GetField("Logger", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(handler, GeoStreamSettings.RequestLogger);
            var response = typeof(JSONHandler).GetMethod("Invoke", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { request });
            Assert.Equal("{\"result\":\"12 Main St, Springfield, IL 62701\",\"id\":7}", formatter.Serialize(response, InternalJSONFormatter.JSONFormat.Normal));
        }

        [Fact]
        public void AnAppSettingWrittenUnderItsSectionReadsBack()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            var store = new Support.XmlAppSettingsStore("GeoStream") { UseAppSettings = true, ConfigFilePath = file };
            store.SetValue("Port", "8090");
            Assert.Equal("8090", store.GetValue("Port"));
            File.Delete(file);
        }
    }
}
