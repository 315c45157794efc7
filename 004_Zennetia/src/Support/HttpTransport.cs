/*
 * Sends a serialized request to AxiomUri as an HTTP POST and hands back the raw response body. The
 * serializer writes straight into the request stream, and the request is only sent once that
 * stream is closed and GetResponse is called.
 */
#region

using System;
using System.IO;
using System.Net;

#endregion

namespace Support
{
    internal class HttpTransport : RemoteTransport
    {
        public override Stream Send(TimeSpan timeout, IStreamSerializer serializer)
        {
            WebRequest request = CreateWebRequest(timeout);
            // Write
            using (Stream requestStream = request.GetRequestStream())
            {
                serializer.Save(requestStream);
            }

            // GetResponse throws a WebException for error status codes. The response object is not
            // disposed here, so the caller owns the returned stream and must close it.
            var webResponse = (HttpWebResponse)request.GetResponse();

            // Read
            return webResponse.GetResponseStream();
        }

        private HttpWebRequest CreateWebRequest(TimeSpan timeout)
        {
            WebRequest request = WebRequest.Create(AxiomUri);
            HttpWebRequest httpRequest = (HttpWebRequest)request;
            httpRequest.Method = "POST";
            httpRequest.AllowAutoRedirect = true;
            httpRequest.ContentType = "application/x-www-form-urlencoded";
            httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // A zero, negative or TimeSpan.MaxValue timeout leaves the HttpWebRequest default in
            // place. Otherwise it is truncated to whole milliseconds, so 2.5 seconds becomes 2500.
            if (timeout.TotalMilliseconds > 0.0 && timeout != TimeSpan.MaxValue)
                httpRequest.Timeout = (int) timeout.TotalMilliseconds;
            return httpRequest;
        }
    }
}
