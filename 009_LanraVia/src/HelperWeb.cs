/*
 * Wraps the shared HttpClient from MyHttpClient.GetInstance for GET and POST downloads. Results
 * come back as text, bytes or parsed XML in a DownloadResult, or a file is streamed with progress
 * reports. Several methods consult the network delegate stored by InitNetStuff and the
 * PlatformDependant.Offline flag before sending. Failures mostly become an ErrorMessage or a false
 * or null return, but the streaming DownloadFile and DownloadFileSize let exceptions through.
 * DownloadResult.IsOk then decides whether a result can be used.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using LanraVia.Localization;

namespace LanraVia
{
    public class HelperWeb
    {
        public delegate bool NetworkOk();
        public delegate bool ReportProgress(string mess);
        /// <summary>
        /// Selects how DownloadAsyncResult reads the body and what IsOk checks. The POST methods
        /// create json results.
        /// </summary>
        public enum eWhat { text, xml, image, json };

        static NetworkOk _networkOk = null;
        public static void InitNetStuff(NetworkOk networkOk)
        {
            _networkOk = networkOk;
        }
        /// <summary>
        /// HasNetwork calls the stored delegate without a null check, so InitNetStuff must run
        /// first. The methods that test _networkOk skip the test while it is null.
        /// </summary>
        public static bool HasNetwork => _networkOk();


        /// <summary>
        /// The byte-array DownloadFile clears this at its start. On failure it holds the
        /// no-internet text, the status name, or the URL with the exception message. A cancellation
        /// leaves it empty.
        /// </summary>
        public static string DownloadFileError { get; private set; }
        /// <summary>
        /// Streams url into destfilestream, reading only the headers first so the body is not
        /// buffered. Returns false when offline, on a non-OK status, when the response has no
        /// Content-Length, or when the callback cancels. Without a callback the body is copied
        /// whole and its length is not compared.
        /// </summary>
        public static async Task<bool> DownloadFile(string url, Stream destfilestream, ReportProgressDelegate reportprogress = null, bool showremainingtime = true)
        {
            try
            {
                if (PlatformDependant.Offline) {
                    return false;
                }

                bool result = true;
                var response = await MyHttpClient.GetInstance().GetAsync(url, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    reportprogress?.Invoke($"HttpResponse.StatusCode not ok: {response.StatusCode.ToString()}\n{url}", eReportStatus.Error, 0);
                    return false;
                }

                var content_length = response.Content.Headers.ContentLength;
                if (!content_length.HasValue)
                {
                    return false;
                }

                long total = content_length.Value;
                using (Stream responseStream = await response.Content.ReadAsStreamAsync())
                {
                    if (reportprogress == null)
                    {
                        await responseStream.CopyToAsync(destfilestream);
                    }
                    else
                    {
                        LanraVia.Helper.MeasureElapsedTime t0 = new Helper.MeasureElapsedTime();

                        long bytesread = 0;
                        var filename = Path.GetFileName(url);
                        byte[] buffer = new byte[32768];
                        int read;
                        while ((read = await responseStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await destfilestream.WriteAsync(buffer, 0, read);
                            bytesread += read;
                            // Percent is offset by one: 32,768 of 131,072 bytes gives 25 + 1 = 26.
                            // A report is sent only when ReportProgressHelper.NewProgress returns
                            // true for that value.
                            var percent = (float)(100 * bytesread) / total + 1;
                            if (ReportProgressHelper.NewProgress((int)percent, 1))
                            {
                                var timeremaining = showremainingtime ? ReportProgressHelper.TimeRemaining(bytesread, total) : "";
                                // The callback returning false stops the copy. The byte count then
                                // falls short, so an error report follows before the final Cancel
                                // report.
                                if (!reportprogress($"Downloading {filename}{timeremaining}", eReportStatus.Busy, (int)percent))
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }

                        // Every byte announced in Content-Length must arrive. A complete
                        // 2,000,000-byte download in 500 ms then prints 4,000,000 bytes/sec.
                        if (bytesread != total)
                        {
                            reportprogress($"Error reading {bytesread} / {total}", eReportStatus.Error, 0);
                            result = false;
                        }
                        else
                        {
                            // Divides by elapsed milliseconds, counted as at least one for very fast
                            // downloads.
                            t0.PrintElapsed($"Download time {(bytesread * 1000 / Math.Max(1L, t0.ElapsedMilliseconds)).ToString()} bytes/sec");
                        }
                    }
                }

                if (reportprogress != null)
                {
                    reportprogress(result ? "Done" : "Cancel", eReportStatus.Done, 0);
                }

                return result;
            }
            catch (Exception)
            {
                // Exceptions from the request or the streams reach the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Runs DownloadAsyncResult and hands the result to resultAction. The return value is true
        /// when ErrorMessage is empty after resultAction has run.
        /// </summary>
        public static async Task<bool> DownloadAsync(string url, eWhat what, Action<DownloadResult> resultAction)
        {
            if (resultAction == null) {
                return false;
	        }

            var result3 = await DownloadAsyncResult(url, what);
            resultAction(result3);
            return string.IsNullOrEmpty(result3.ErrorMessage);
        }


        public static async Task<DownloadResult> DownloadAsyncResult(string url, eWhat what)
        {
            return await DownloadAsyncResult(url, what, string.Empty);
        }

        /// <summary>
        /// Checks the network delegate, then the offline flag, then sends the GET. When userpass is
        /// given, it is UTF-8 encoded and Base64'd into a Basic authorization header. A failing
        /// status such as 404 gives "404 Not Found", with the body kept in ResultAsString.
        /// Exceptions, including malformed XML, become ErrorMessage through
        /// HelperX.CreateExeptionMessage.
        /// </summary>
        public static async Task<DownloadResult> DownloadAsyncResult(string url, eWhat what, string userpass)
        {
            DownloadResult result = new DownloadResult(what);
            try
            {
                if (_networkOk != null && !_networkOk())
                {
                    result.ErrorMessage = AppResources.TextNoInternet;
                    return result;
                }

                if (PlatformDependant.Offline) {
                    result.ErrorMessage = "OFFLINE";
                    return result;
                }

                AuthenticationHeaderValue header = null;
                if (!string.IsNullOrEmpty(userpass))
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(userpass);
                    header = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                }

                var response = await MyHttpClient.GetInstance(header).GetAsync(url);
                if (!response.IsSuccessStatusCode)
                {
                    result.ErrorMessage = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                    result.ResultAsString = await response.Content.ReadAsStringAsync();
                    return result;
                }

                // Only text, image and xml read the body here, so a json request comes back
                // without content.
                if (what == eWhat.text)
                {
                    result.ResultAsString = await response.Content.ReadAsStringAsync();
                }
                else if (what == eWhat.image)
                {
                    result.ResultAsBytes = await response.Content.ReadAsByteArrayAsync();
                }
                else if (what == eWhat.xml)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    // An empty body leaves ResultAsXml null instead of being parsed.
                    if (!string.IsNullOrEmpty(s))
                    {
                        result.ResultAsXml = XElement.Parse(s);
                    }
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
            }

            return result;
        }


        /// <summary>
        /// Posts post_content and hands the body to resultAction on success. resultAction is called
        /// only on success, on missing network or on an exception. A null resultAction or the
        /// offline flag return false at once, and a failing status returns false without calling
        /// it.
        /// </summary>
        public static async Task<bool> DownloadAsyncJsonPost(string url, Action<DownloadResult> resultAction, string post_content, string post_mediatype = "text/json")
        {
            if (resultAction == null){
	            return false;
	        }

	        if (PlatformDependant.Offline) {
	            return false;
	        }

	        DownloadResult result = new DownloadResult(eWhat.json);
            if (_networkOk != null && !_networkOk())
            {
                result.ErrorMessage = AppResources.TextNoInternet;
                resultAction(result);
                return false;
            }

            try
            {
                HttpClient httpClient = MyHttpClient.GetInstance();
                HttpContent postContent = new StringContent(post_content, Encoding.UTF8, post_mediatype);
                var response = await httpClient.PostAsync(url, postContent);

                if (response != null && response.IsSuccessStatusCode)
                {
                    result.ResultAsString = await response.Content.ReadAsStringAsync();
                    resultAction?.Invoke(result);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
                resultAction(result);
                return false;
            }
        }



        /// <summary>
        /// Unlike DownloadAsyncJsonPost, this returns its result. A failing status is raised as an
        /// exception holding the status name and body, and the catch turns that into ErrorMessage.
        /// </summary>
        public static async Task<DownloadResult> DownloadAsyncPost(string url, string post_content, string post_mediatype)
        {
            DownloadResult result = new DownloadResult(eWhat.json);
            if (_networkOk != null && !_networkOk())
            {
                result.ErrorMessage = AppResources.TextNoInternet;
                return result;
            }

            if (PlatformDependant.Offline) {
                result.ErrorMessage = "OFFLINE";
                return result;
            }

            try
            {
                HttpClient httpClient = MyHttpClient.GetInstance();
                HttpContent postContent = new StringContent(post_content, Encoding.UTF8, post_mediatype);
                HttpResponseMessage response = await httpClient.PostAsync(url, postContent);
                if (response.IsSuccessStatusCode)
                {
                    result.ResultAsString = await response.Content.ReadAsStringAsync();
                    return result;
                }
                var content = await response.Content.ReadAsStringAsync();
                throw new Exception(response.StatusCode.ToString() + content);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
                return result;
            }
        }


        /// <summary>
        /// Does the same GET as DownloadAsyncResult but without the network and offline checks,
        /// through the client's Get*Async helpers. Those helpers throw on a failing status, and the
        /// catch turns that into ErrorMessage, so the body of an error response is not kept.
        /// </summary>
        public static async Task<DownloadResult> DownloadAsyncResultSimple(string url, eWhat what, string userpass)
        {
            DownloadResult result = new DownloadResult(what);
            try
            {
                AuthenticationHeaderValue header = null;
                if (!string.IsNullOrEmpty(userpass))
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(userpass);
                    header = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                }

                var client = MyHttpClient.GetInstance(header);
                if (what == eWhat.text)
                {
                    result.ResultAsString = await client.GetStringAsync(url);
                }
                else if (what == eWhat.image)
                {
                    result.ResultAsBytes = await client.GetByteArrayAsync(url);
                }
                else if (what == eWhat.xml)
                {
                    string s = await client.GetStringAsync(url);
                    if (!string.IsNullOrEmpty(s))
                    {
                        result.ResultAsXml = XElement.Parse(s);
                    }
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
            }

            return result;
        }

        /// <summary>
        /// Holds one download's outcome. The expected kind given to the constructor decides what
        /// IsOk examines.
        /// </summary>
        public class DownloadResult
        {
            eWhat expected;

            public string ErrorMessage { get; set; }
            public string ResultAsString { get; set; }
            public byte[] ResultAsBytes { get; set; }
            public XElement ResultAsXml { get; set; }

            public DownloadResult(eWhat expected)
            {
                this.expected = expected;
            }

            /// <summary>
            /// With an ErrorMessage the result is never ok. Without one it is ok whatever the
            /// content, even an empty string, except for image bytes that HelperX.IsImage rejects.
            /// Those bytes are decoded as UTF-8 into ErrorMessage, so this getter changes the
            /// object and later reads return false at once.
            /// </summary>
            public bool IsOk
            {
                get
                {
                    if (string.IsNullOrEmpty(ErrorMessage))
                    {
                        if (expected == eWhat.text || expected == eWhat.json)
                        {
                            if (!string.IsNullOrEmpty(ResultAsString))
                                return true;
                        }
                        if (expected == eWhat.xml && ResultAsXml != null)
                        {
                            return true;
                        }
                        if (expected == eWhat.image && ResultAsBytes != null)
                        {
                            if (HelperX.IsImage(ResultAsBytes))
                            {
                                return true;
                            }

                            ErrorMessage = Encoding.UTF8.GetString(ResultAsBytes, 0, ResultAsBytes.Length);
                            return false;
                        }
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Buffers the whole response in memory and returns its bytes, or null on any failure, with
        /// DownloadFileError saying why. The token is checked only once the response has arrived
        /// and is not passed to the request.
        /// </summary>
        public static async Task<byte[]> DownloadFile(string url, CancellationToken cancellationtoken, bool gzipdecompress = false)
        {
            try
            {
                DownloadFileError = string.Empty;
                if (_networkOk != null && !_networkOk())
                {
                    DownloadFileError = AppResources.TextNoInternet;
                    return null;
                }

                using (HttpResponseMessage response = await MyHttpClient.GetInstance().GetAsync(url))
                {
                    if (cancellationtoken.IsCancellationRequested)
                    {
                        return null;
                    }

                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        DownloadFileError = response.StatusCode.ToString();
                        return null;
                    }

                    using (MemoryStream memstream = new MemoryStream())
                    {
                        await response.Content.CopyToAsync(memstream);
                        return memstream.ToArray();
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // A cancelled or timed-out request returns null and leaves DownloadFileError
                // empty.
                return null;
            }
            catch (Exception ex)
            {
                DownloadFileError = url + " " + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Uses the Content-Length header of a successful response, reading the body when the
        /// header is missing.
        /// </summary>
        public static async Task<long> DownloadFileSize(string url)
        {
            try
            {
                using (var response = await MyHttpClient.GetInstance().GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    // EnsureSuccessStatusCode throws on a failing status and the catch rethrows,
                    // so errors reach the caller.
                    return response.Content.Headers.ContentLength ?? (await response.Content.ReadAsByteArrayAsync()).LongLength;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Starts five downloads on one new client before awaiting any, so they run at the same
        /// time. Only the first three byte counts are summed. A response over the 1,000,000-byte
        /// buffer limit makes its task fail, and that failure is thrown when the task is awaited.
        /// </summary>
        public static async Task CreateMultipleTasksAsync() {
            HttpClient client = new HttpClient();
            client.MaxResponseContentBufferSize = 1000000;

            var t1 = ProcessURLAsync(client, "https://msdn.microsoft.com");
            var t2 = ProcessURLAsync(client, "https://msdn.microsoft.com/library/hh156528(VS.110).aspx");
            var t3 = ProcessURLAsync(client, "https://msdn.microsoft.com/library/67w7t67f.aspx");
            var t4 = ProcessURLAsync(client, "https://lz4.overpass-api.de/api/interpreter?data=(way[amenity=fuel](49.00000,8.00000,50.00000,10.00000);node[amenity=fuel](49.00000,8.00000,50.00000,10.00000);relation[amenity=fuel](49.00000,8.00000,50.00000,10.00000););out%20center;");
            var t5 = ProcessURLAsync(client, "https://lz4.overpass-api.de/api/interpreter?data=(way[amenity=fuel](49.00000,9.00000,50.00000,10.00000);node[amenity=fuel](49.00000,9.00000,50.00000,10.00000);relation[amenity=fuel](49.00000,9.00000,50.00000,10.00000););out%20center;");

            int length1 = await t1;
            int length2 = await t2;
            int length3 = await t3;
            await t4;
            await t5;
            int sum = length1 + length2 + length3;

            string t = $"\r\n\r\nTotal bytes returned:  {sum}\r\n";
        }

        /// <summary>
        /// Returns the length in bytes of the body read by GetByteArrayAsync.
        /// </summary>
        private static async Task<int> ProcessURLAsync(HttpClient client, String uri)
        {
            var responseBody = await client.GetByteArrayAsync(uri);
            return responseBody.Length;
        }

    }
}
