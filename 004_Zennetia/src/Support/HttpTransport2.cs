using System;
using System.IO;
using System.Net;

namespace Support
{
    /// <summary>
    /// Sends routing-server requests over HTTP: the request document is posted (or a GET is made)
    /// to the service path under the server URI, and the answer body is read back.
    /// </summary>
    internal class HttpTransport2 : IServiceClientHost
    {
        public Uri Uri { get; set; }

        public CalculationDispatcher Client { get; set; }

        public ResultReader CreateSession(TimeSpan timeout, ApiRequest request)
        {
            var builder = new UriBuilder(new Uri(Uri, Uri.AbsolutePath.TrimEnd('/') + request.RelativePath));
            if (!string.IsNullOrEmpty(request.QueryString))
            {
                builder.Query = request.QueryString;
            }
            var web = (HttpWebRequest)WebRequest.Create(builder.Uri);
            web.Method = request.HttpMethod;
            web.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            if (timeout.TotalMilliseconds > 0.0 && timeout != TimeSpan.MaxValue)
            {
                web.Timeout = (int)timeout.TotalMilliseconds;
            }
            if (web.Method == "POST")
            {
                web.ContentType = "text/xml";
                using (Stream body = web.GetRequestStream())
                {
                    request.Save(body);
                }
            }
            var response = (HttpWebResponse)web.GetResponse();
            Stream stream = response.GetResponseStream();
            Action closer = () => response.Close();
            return new ResultReader(stream, Client, request.Format, SwitchState.Off, new Action[] { closer });
        }
    }
}
