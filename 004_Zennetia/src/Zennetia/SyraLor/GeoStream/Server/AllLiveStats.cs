using System;
using System.Collections.Generic;
using System.Text;

namespace Zennetia.SyraLor.GeoStream.Server
{

    /// <summary>
    /// Shows the live stats for all servers running in this region. 
    /// </summary>
    public class AllLiveStats : System.Web.UI.Page
    {
        /// <summary>
        /// Constructs an AllLiveStats
        /// </summary> 
        public AllLiveStats()
        {
        }

        /// <summary>
        /// Get the content of the page. 
        /// </summary>
        public string GetContent()
        {
            StringBuilder result = new StringBuilder("<pre>");
            // If this list is empty, the page shows the message about no servers or a disk data
            // source instead of links.
            List<string> servers = Stats.Statistics.GetLocationsOfLocalHosts();

            if (servers.Count > 0)
            {
                result.AppendLine("Live stats are available on the following servers running in this region:");
                result.AppendLine();
                foreach (string server in servers)
                {
                    // just in case the hosts are specified with the trailing '/'.
                    string serverBaseUrl = server;
                    // Only one trailing slash is removed, so "a/" becomes "a" but "a//" becomes
                    // "a/".
                    if (server.EndsWith("/"))
                    {
                        serverBaseUrl = server.Substring(0, server.Length - 1);
                    }

                    string location = string.Format("{0}/stats-live.aspx", serverBaseUrl); 

                    // The server string goes into the href and the text without escaping.
                    result.AppendFormat("<a href='{0}'>{0}</a>\n", location);
                }
            }
            else
            {
                result.AppendLine("No servers currently running in this region, or you are using a disk data source.");
            }
            result.AppendLine("</pre>");

            return result.ToString(); 
        }
    }
}
