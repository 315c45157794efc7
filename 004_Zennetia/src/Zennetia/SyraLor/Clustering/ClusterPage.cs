/*
 * Serves HTTP requests against a cluster layer using the Begin/End asynchronous pattern. Every
 * entry point ends up in the request/response overload of BeginServeRequest, which reads the "r"
 * parameter and starts either a cluster or an image fetch on the layer. When the fetch completes,
 * the code does not write the response at once; it stores an Action in an AsyncResult<Action>, and
 * EndServeRequest later runs that action. WriteClusters sets the compression, cache and content
 * headers and serializes the clusters, either as a plain body or wrapped in a named callback call.
 * Transient layers are disposed when the operation completes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Web;
using System.Web.UI;
using Zennetia.SyraLor.Clustering;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.ImageUtils;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Clustering
{
    /// <summary>
    /// Provides a convenient helper page for working with clusters.
    /// </summary>
    public static class ClusterPage
    {
        /// <summary>
        /// Processes a request given a layer and a user object.
        /// </summary>
        public static void ServeRequest(IClusterLayer layer, JSONObject userObject, HttpContext context)
        {
            // Begin runs with no callback, and End is called right after it to fetch the stored
            // action and run it.
            EndServeRequest(BeginServeRequest(layer, userObject, context, null, null));
        }

        /// <summary>
        /// Processes a request given a layer and a user object.
        /// </summary>
        public static void ServeRequest(IClusterLayer layer, JSONObject userObject, Page page)
        {
            // Checked up front because the lambda below reads page.Request and page.Response only
            // later, when the page invokes it.
            if (page == null) throw new ArgumentNullException("page");

            // ASP.NET calls the begin handler with its own callback and state during the
            // pre-render-complete stage, then calls EndServeRequest, which writes the response.
            page.AddOnPreRenderCompleteAsync(
                (sender, e, cb, o) => BeginServeRequest(layer, userObject, page.Request, page.Response, cb, o),
                EndServeRequest);
        }

        /// <summary>
        /// Begins serving a cluster page request from the specified context.
        /// </summary>
        /// <param name="layer">The cluster layer to be served.</param>
        /// <param name="userObject">A user object to include in the response.</param>
        /// <param name="context">The HTTP context.</param>
        /// <param name="callback">A callback to be invoked on completion.  This callback may be run
        /// on any thread and it should avoid manipulating the HTTP response in ways that are incompatible
        /// with ASP.Net.  It may also be unset.</param>
        /// <param name="state">A custom object to include with the result.</param>
        /// <returns>An asynchronous result.</returns>
        public static IAsyncResult BeginServeRequest(IClusterLayer layer, JSONObject userObject,
                                                     HttpContext context,
                                                     AsyncCallback callback, object state)
        {
            if (context == null) throw new ArgumentNullException("context");

            return BeginServeRequest(layer, userObject, context.Request, context.Response, callback, state);
        }

        /// <summary>
        /// Begins serving a cluster page request from the specified request and response.
        /// </summary>
        /// <param name="layer">The cluster layer to be served.</param>
        /// <param name="userObject">A user object to include in the response.</param>
        /// <param name="request">The HTTP request.</param>
        /// <param name="response">The HTTP response.</param>
        /// <param name="callback">A callback to be invoked on completion.</param>
        /// <param name="state">A custom object to include with the result.</param>
        /// <returns>An asynchronous result.</returns>
        public static IAsyncResult BeginServeRequest(IClusterLayer layer, JSONObject userObject,
                                                     HttpRequest request, HttpResponse response,
                                                     AsyncCallback callback, object state)
        {
            // The license check runs before argument validation, so it is the first thing that can
            // throw.
            SyraLorLicense.CheckCanCluster();

            if (layer == null) throw new ArgumentNullException("layer");
            if (request == null) throw new ArgumentNullException("request");
            if (response == null) throw new ArgumentNullException("response");

            // callback2 is what AsyncResult invokes on completion; for ordinary layers it is just
            // the caller's callback.
            AsyncCallback callback2 = callback;
            // A transient layer is disposed as soon as the operation completes; the finally still
            // invokes the caller's callback if Dispose throws.
            if (layer is TransientClusterLayer)
            {
                callback2 = delegate(IAsyncResult result)
                                {
                                    try
                                    {
                                        layer.Dispose();
                                    }
                                    finally
                                    {
                                        // Guarded because the callback is optional.
                                        if (callback != null) callback(result);
                                    }
                                };
            }

            // Fallback response for any "r" value other than the two handled below, including a
            // missing one.
            Action WriteHomePage = delegate
                                  {
                                      response.StatusCode = 200;
                                      response.Write(
                                          "<html><head><title>SyraLor Clusters</title></head><body><h3>ClusterPage</h3><p>This page provides an RPC interface for SyraLor clustering.</p></body></html>");
                                  };

            // This callback is bundled into our result to be completed in the asynchronous callback.
            return AsyncResult<Action>.Begin(callback2, state, delegate(AsyncResult<Action> result)
                                                      {
                                                          // The == comparison is ordinal and case-sensitive,
                                                          // so "Clusters" falls through to the home page.
                                                          var requestType = GetRequestValue("r", request);

                                                          if (requestType == "clusters")
                                                          {
                                                              var bounds = new BoundingBox
                                                                               {
                                                                                   P1 = new LatLon(GetRequestValue("p1", request)),
                                                                                   P2 = new LatLon(GetRequestValue("p2", request))
                                                                               };
                                                              // worldpx is required, and int.Parse throws on a
                                                              // missing or non-numeric value; rid falls back to 0
                                                              // when absent.
                                                              var worldPx = int.Parse(GetRequestValue("worldpx", request));
                                                              var rid = int.Parse(GetRequestValue("rid", request) ?? "0");

                                                              // If EndGetClusters throws, the error is logged and
                                                              // an empty ClusterSet is used instead, so the client
                                                              // still gets a normal cluster response with no
                                                              // clusters rather than an error status.
                                                              layer.BeginGetClusters(worldPx, bounds, iResult =>
                                                                                                                      {
                                                                                                                          ClusterSet clusters;
                                                                                                                          try
                                                                                                                          {
                                                                                                                              clusters = layer.EndGetClusters(iResult);
                                                                                                                          }
                                                                                                                          catch (Exception ex)
                                                                                                                          {
                                                                                                                              clusters = new ClusterSet();
                                                                                                                              Log.LogException(ex, "Exception thrown when trying to generate clusters: ");
                                                                                                                          }

                                                                                                                          clusters.UserObject = userObject;
                                                                                                                          // The lambda captures the request, response,
                                                                                                                          // clusters and rid; nothing is written until
                                                                                                                          // EndServeRequest runs it.
                                                                                                                          result.SetResult(() => WriteClusters(request, response, clusters, rid));
                                                                                                                      }, null);
                                                          }
                                                          else if (requestType == "image")
                                                          {
                                                              var key = GetRequestValue("imageid", request);
                                                              layer.BeginGetImage(key, delegate(IAsyncResult iResult)
                                                                                                    {
                                                                                                        Action serve;
                                                                                                        // As in the cluster path, an exception from
                                                                                                        // EndGetImage is logged and answered with an error status.
                                                                                                        try
                                                                                                        {
                                                                                                        var image = layer.EndGetImage(iResult);

                                                                                                        // The fetched image is captured here and only
                                                                                                        // written out when the stored action runs.
                                                                                                        serve = delegate
                                                                                                                    {
                                                                                                                        response.StatusCode = 200;
                                                                                                                        ASPGraphicsUtils.RespondWithImage(request, response, image);
                                                                                                                    };
                                                                                                        }
                                                                                                        catch (Exception ex)
                                                                                                        {
                                                                                                            Log.LogException(ex, "Exception thrown when trying to generate image: ");
                                                                                                            // On failure only the 500 status is set and no body
                                                                                                            // is written.
                                                                                                            serve = delegate { response.StatusCode = 500; };
                                                                                                        }

                                                                                                        result.SetResult(serve);

                                                                                                    }, null);
                                                          }
                                                          else
                                                          {
                                                              // No layer call is made for this case.
                                                              result.SetResult(WriteHomePage);
                                                          }
                                                      });
        }

        /// <summary>
        /// Writes one cluster response. The optional "compressed", "rspformat" and "c" parameters
        /// control compression, the serialization format and callback wrapping.
        /// </summary>
        private static void WriteClusters(HttpRequest request, HttpResponse response, ClusterSet clusters, int renderId)
        {
            // When present, "compressed" must be a bool.Parse value such as "true" or "False"; any
            // other text throws FormatException, and absence means no compression.
            var compressed = request["compressed"] != null && bool.Parse(request["compressed"]);
            if (compressed)
            {
                // gzip wins when both encodings are accepted; if neither is accepted the body goes
                // out uncompressed even though compression was requested. The new stream wraps the
                // existing filter, so everything written afterwards passes through the compressor.
                if (SupportsCompression(request, "gzip"))
                {
                    response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
                    response.AppendHeader("Content-Encoding", "gzip");
                }
                else if (SupportsCompression(request, "deflate"))
                {
                    response.Filter = new DeflateStream(response.Filter, CompressionMode.Compress);
                    response.AppendHeader("Content-Encoding", "deflate");
                }
            }

            // Only the exact value "json" selects plain JSON; any other value, or none, selects
            // the Nii format.
            var format = request["rspformat"] == "json"
                             ? InternalJSONFormatter.JSONFormat.JSON
                             : InternalJSONFormatter.JSONFormat.Nii;

            // A past expiry time combined with private cache control keeps shared caches from
            // reusing the response.
            response.ExpiresAbsolute = new DateTime(1990, 1, 1);
            response.CacheControl = "private";
            response.StatusCode = 200;
            response.ContentType = "application/json";
            response.AppendHeader("X-Content-Type-Options", "nosniff");

            var jsonResponse = new JSONResponse(clusters, renderId);
            var formatter = new InternalJSONFormatter();

            // Without a callback name, the serialized response goes straight to the output stream.
            if (request["c"] == null)
            {
                formatter.Serialize(response.OutputStream, jsonResponse, format);
                return;
            }

            var callbackName = request["c"];
            // A rejected name yields status 400 and no body.
            if (!IsValidCallbackName(callbackName))
            {
                response.StatusCode = 400;
                return;
            }

            // With a callback, the serialized text is first buffered in memory so it can be
            // escaped before being wrapped.
            response.Write(callbackName);
            string text;
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, jsonResponse, format);
                // The stream is rewound after serializing; otherwise ReadToEnd would start at the
                // end and return an empty string.
                stream.Seek(0L, SeekOrigin.Begin);
                using (var reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
            }
            response.Write(string.Format("('{0}')", text.Replace("'", "\\u0027")));
        }

        /// <summary>
        /// Only letters, digits and the characters _ $ . [ ] are allowed; "app.handlers[0]" passes
        /// while "alert(1)" fails at '('. char.IsLetterOrDigit also accepts non-ASCII letters, and
        /// an empty name passes because the loop never runs.
        /// </summary>
        private static bool IsValidCallbackName(string name)
        {
            foreach (var ch in name)
            {
                if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '$' && ch != '.' && ch != '[' && ch != ']')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// This is a substring check, not a parse of quality values. For example, "gzip, deflate"
        /// accepts gzip, while "gzip;q=0, deflate" rejects gzip but accepts deflate.
        /// </summary>
        private static bool SupportsCompression(HttpRequest request, string compressionType)
        {
            var value = request.Headers["Accept-Encoding"];

            return !string.IsNullOrEmpty(value) &&
                value.Contains(compressionType) &&
                !value.Contains(compressionType + ";q=0");
        }

        /// <summary>
        /// Ends a cluster page request.
        /// </summary>
        /// <param name="result">The result.</param>
        public static void EndServeRequest(IAsyncResult result)
        {
            // The cast requires a result returned by BeginServeRequest. Running the action writes
            // the response on the thread that calls End, not on the layer's completion thread.
            var serve = ((AsyncResult<Action>)result).Result;
            serve();
        }

        private static string GetRequestValue(string key, HttpRequest request)
        {
            // The query string takes precedence over form fields; the result is null if the key is
            // in neither.
            return request.QueryString[key] ?? request.Form[key];
        }
    }
}
