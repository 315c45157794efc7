/*
 * Forwards an incoming ASP.NET request to another server and streams that server's reply back to
 * the client asynchronously. BeginRedirect copies selected headers and any request body onto a new
 * HttpWebRequest, starts the upstream call and hands the caller a wait handle from a Deferred.
 * OnServerResponse runs when the upstream call completes, copies headers, body and status into the
 * client response, records any failure and then releases the Deferred. EndRedirect waits for that
 * release and rethrows a recorded failure. Since every call stores its state in instance fields
 * and both directions share one buffer, an instance handles one redirect at a time, and
 * EndRedirect must follow BeginRedirect.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Diagnostics;

namespace Zennetia.SyraLor.GeoStream.Server
{
    public class HttpRequestProxy
    {
        /// <summary>
        /// One 1000-byte buffer is shared by the upload copy in CopyPostData and the download copy
        /// in CopyBodyToClientResponse.
        /// </summary>
        const int BUFFER_SIZE = 1000;
        byte[] buffer = new byte[BUFFER_SIZE];
        const String REDIRECTION_HEADER = "GeoStream-Redirection";
        Deferred deferred;
        HttpResponse clientResponse;
        HttpWebRequest httpWebRequest;
        ILogger logger;
        Exception failure;

        public HttpRequestProxy() {}

        public IAsyncResult BeginRedirect(String url, Stream requestStream, HttpRequest request, HttpResponse response, ILogger logger, AsyncCallback callback)
        {
            deferred = new Deferred();
            clientResponse = response;
            this.logger = logger;

            httpWebRequest = ConfigureRequest(url, requestStream, request);
            // No async state is passed because the callback reads the request, response and logger
            // from fields set above.
            httpWebRequest.BeginGetResponse(OnServerResponse, null);

            // The client response is handed over as the async state of the wait result.
            return deferred.BeginWait(callback, response);
        }

        public void EndRedirect(IAsyncResult result)
        {
            deferred.EndWait(result);
            // An upstream failure is raised here, so the caller does not count it as a success.
            if (failure != null)
                throw failure;
        }

        void OnServerResponse(IAsyncResult result)
        {
            try
            {
                // HttpWebRequest raises a WebException for error statuses, so only successful
                // replies reach the copy steps here.
                using (HttpWebResponse serverResponse = (HttpWebResponse) httpWebRequest.EndGetResponse(result))
                {
                    CopyHeadersToClientResponse(clientResponse, serverResponse);
                    CopyBodyToClientResponse(serverResponse, clientResponse.OutputStream);
                    clientResponse.StatusCode = Convert.ToInt32(serverResponse.StatusCode);
                }
            }
            catch (WebException ex)
            {
                // Only a WebException that carries an HTTP response is handled by name here, and
                // the error status is passed on to the client after logging.
                failure = ex;
                // The Response is null when no HTTP reply arrived at all, such as on a connection
                // failure, and the client then gets 502 Bad Gateway.
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    logger.Error("Request to the upstream server failed: {0}", ex.Message);
                    clientResponse.StatusCode = (int) HttpStatusCode.BadGateway;
                    return;
                }
                String host = response.ResponseUri.Host;

                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        logger.Error("{0} could not authorize the request. Ensure that the AuthFile and ServerKey match on both servers.", host);
                        break;
                    case HttpStatusCode.NotFound:
                        logger.Error("{0} could not be found. Ensure the RedirectConfig file is configured correctly", host);
                        break;
                    case HttpStatusCode.RequestTimeout:
                        logger.Error("Request to server {0} was timed out", host);
                        break;
                    default:
                        break;
                }

                // Pass the upstream status on to the client
                clientResponse.StatusCode = Convert.ToInt32(response.StatusCode);
                // Only the status is passed on; the error reply's body is not copied, and closing
                // the response frees its connection.
                response.Close();
            }
            catch (Exception ex)
            {
                // Other exceptions are only recorded for EndRedirect to rethrow; the client status
                // code is left as it was.
                failure = ex;
            }
            finally
            {
                // Runs on every path, so a caller waiting in EndRedirect is always released, even
                // after a failure.
                deferred.Set();
            }
        }

        HttpWebRequest ConfigureRequest(String url, Stream postStream, HttpRequest request)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            CopyHeaders(request, webRequest);

            CopyPostData(webRequest, postStream);

            return webRequest;
        }

        void CopyHeaders(HttpRequest clientRequest, HttpWebRequest serverRequest)
        {
            // Check that this request hasn't already been redirected once. (Request looping which shouldn't happen)
            if (clientRequest.Headers[REDIRECTION_HEADER] != null)
            {
                // A request that has already been forwarded is only logged; it is still forwarded
                // again with the header set.
                logger.Error("The HttpRequest header {0} indicated that this request has already been redirected.", REDIRECTION_HEADER);
            }

            // Copy headers. Do by hand to avoid potential conflicts with read-only headers (Content-Length etc)
            serverRequest.Method = clientRequest.HttpMethod;
            serverRequest.ContentType = clientRequest.ContentType; 
            // The forwarded Content-Length is taken from the client request, so CopyPostData must
            // write exactly the body the client sent.
            serverRequest.ContentLength = clientRequest.ContentLength;
            serverRequest.UserAgent = clientRequest.UserAgent;
            serverRequest.Accept = clientRequest.Headers["Accept"];

            serverRequest.Headers["Accept-Charset"] = clientRequest.Headers["Accept-Charset"];
            serverRequest.Headers["Accept-Encoding"] = clientRequest.Headers["Accept-Encoding"];
            serverRequest.Headers["Accept-Language"] = clientRequest.Headers["Accept-Language"];

            // Add header flagging redirection
            serverRequest.Headers[REDIRECTION_HEADER] = "true";
        }

        void CopyPostData(HttpWebRequest serverRequest, Stream writeStream)
        {
            // GET and HEAD requests carry no body, and asking HttpWebRequest for a request stream
            // for those methods throws.
            if (String.Equals(serverRequest.Method, "GET", StringComparison.OrdinalIgnoreCase) ||
                String.Equals(serverRequest.Method, "HEAD", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            Stream readStream = serverRequest.GetRequestStream();
            int read;

            // The source stream is rewound so the whole body is sent even if it was read before;
            // this needs a seekable stream.
            writeStream.Position = 0;

            // Copies in buffer-sized pieces: a 2500-byte body is sent as reads of 1000, 1000 and
            // 500 bytes.
            while (writeStream.Position < writeStream.Length)
            {
                read = writeStream.Read(buffer, 0, buffer.Length);
                readStream.Write(buffer, 0, read);
            }
        }

        void CopyHeadersToClientResponse(HttpResponse clientResponse, HttpWebResponse serverResponse)
        {
            clientResponse.ContentType = serverResponse.ContentType;
            // ContentLength is -1 when the upstream server sends no length, and then no length is
            // copied.
            if (serverResponse.ContentLength >= 0)
            {
                // A 5120-byte upstream body is passed on as the header value "5120".
                SafeAddHeader(clientResponse, "Content-Length", serverResponse.ContentLength.ToString());
            }
            SafeAddHeader(clientResponse, "Content-Encoding", serverResponse.Headers["Content-Encoding"]);
            SafeAddHeader(clientResponse, "Vary", serverResponse.Headers["Vary"]);
        }

        void SafeAddHeader(HttpResponse clientResponse, String name, String value)
        {
            // Headers that the upstream reply lacks come through as null and are skipped rather
            // than added empty.
            if (value != null)
            {
                // For some reason, if we fail to set some headers, then Response.End() borks inexplicably. Thanks MSFT!.
                clientResponse.AddHeader(name, value);
            }
        }

        void CopyBodyToClientResponse(HttpWebResponse serverReponse, Stream clientResponseStream)
        {
            Stream readStream = serverReponse.GetResponseStream();
            int read;

            // Loops until the upstream response stream ends, so it does not rely on the upstream
            // response giving a length.
            while ((read = readStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                clientResponseStream.Write(buffer, 0, read);
            }

            // Closing the client output stream ends the body sent to the client once the upstream
            // body has been copied.
            clientResponseStream.Close();
        }
    }
}
