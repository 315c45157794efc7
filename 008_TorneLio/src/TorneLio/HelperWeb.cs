/*
 * Holds two process-wide network callbacks and a container for download results. InitNetStuff
 * stores a network-availability check and an HttpWebRequest factory in static fields, so it has to
 * run before any code reads them. DownloadResult carries an error message and one payload slot per
 * expected kind, and IsOk judges success against the kind given to its constructor.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace TorneLio
{
    // Web-related functionality
    public class HelperWeb
    {
        public delegate bool NetworkOk();
        public delegate HttpWebRequest CreateWebRequest(String url);

        private static NetworkOk _networkOk;
        private static CreateWebRequest _reqCreator;

        public static void InitNetStuff(NetworkOk networkOk, CreateWebRequest reqCreator)
        {
            _networkOk = networkOk;
            _reqCreator = reqCreator;
        }

        public delegate bool ReportProgress(string mess);

        public enum eWhat { text, xml, image };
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
            /// True only when there is no error message and the payload slot for the expected kind
            /// is filled. For text, an empty string counts as missing, so a blank body is not ok.
            /// </summary>
            public bool IsOk
            {
                get
                {
                    if (String.IsNullOrEmpty(ErrorMessage))
                    {
                        if (expected == eWhat.text && !String.IsNullOrEmpty(ResultAsString)) return true;
                        if (expected == eWhat.xml && ResultAsXml != null) return true;
                        if (expected == eWhat.image && ResultAsBytes != null) return true;
                    }
                    return false;
                }
            }
        }
    }
}
