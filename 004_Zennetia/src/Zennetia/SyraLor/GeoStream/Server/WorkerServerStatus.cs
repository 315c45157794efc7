/*
 * An ASP.NET page that shows the unhealthiness score of each registered worker server. GetMeta
 * supplies a meta tag that makes the browser reload the page every second. GetContent reads the
 * current mapping from JSONRedirects.GetNetworkUnhealthiness on each request and renders it as
 * HTML paragraphs.
 */
namespace Zennetia.SyraLor.GeoStream.Server {
    using System;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    
    /// <summary>
    /// User interface code for a page.
    /// </summary>
    public class WorkerServerStatus : System.Web.UI.Page {
        
        public WorkerServerStatus() {
        }
        
        /// <summary>
        /// Generate a header that refreshes every second.
        /// </summary>
        public string GetMeta() {
            // content="1" sets the reload delay to one second.
            return "<meta http-equiv=\"refresh\" content=\"1\" >";
        }
        
        public string GetContent() {
            // Get worker server statuses.
            var mapping = Zennetia.SyraLor.GeoStream.Server.JSONRedirects.GetNetworkUnhealthiness();
            var status = new System.Text.StringBuilder();
            status.Append("<p>The status of the worker servers, to which requests can be redirected to.</p><p>");
            // An empty mapping shows a placeholder line instead of an empty list.
            if (mapping.Count == 0) {
                status.Append("<br> No worker servers registered.</br>");
            }
            else {
                // Display worker server statuses.
                foreach (var chunk in mapping) {
                    // Writes one line per server, in the mapping's enumeration order, with its key
                    // and unhealthiness value.
                    status.Append(string.Format("<br>Server: {0} --- Unhealthiness: {1}</br>", chunk.Key, chunk.Value));
                }
            }
            status.Append("</p>");
            return status.ToString();
        }
        
        protected void Page_Load(object sender, System.EventArgs e) {
        }
    }
}
