using System;
using System.Web;

using Zennetia.SyraLor.GeoStream.Server;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// IHttpHandlerRequested to check the health of the server.
    /// Returns 200 if every metric was less than or equal to the specified value.
    /// If any of the values provided are larger than the specified value, return 500.
    /// If not value is provided, return 200.
    /// </summary>
    public class HealthCheck : IHttpHandler
    {
        private const string PERIOD_PARAM = "period";
        /// <summary>
        /// Construct a new health check
        /// </summary> 
        public HealthCheck()
        {
        }

        /// <summary>
        /// Can the instance of the handler be reused, always false as we need to get the current status of the server.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Processes the context request to see if the status of the server fits the HealthStatus it should return.
        /// </summary> 
        public void ProcessRequest(HttpContext context)
        {            
            int period;
            TimeSpan? periodTimeSpan = null;
            // If period is missing or not an integer, periodTimeSpan stays null and is passed to
            // Reading as null.
            if (int.TryParse(context.Request.QueryString[PERIOD_PARAM], out period))
            {
                periodTimeSpan = TimeSpan.FromSeconds(period);
            }

            foreach (string key in context.Request.QueryString.Keys)
            {
                // Metric names are lowercased before lookup, so the query keys are
                // case-insensitive, and "period" is skipped in any case.
                string statsMet = key.ToLower();
                if (statsMet == PERIOD_PARAM)
                    continue;

                // Any other key must have a numeric value, and its name must exist in
                // MetricsByName, or the lookup throws.
                double val = double.Parse(context.Request.QueryString[key]); 

                if (Stats.MetricsByName[statsMet].GetAverage(periodTimeSpan) > val)
                {
                    context.Response.StatusCode = 500;
                    // Response.End stops the request at the first metric over its threshold, so
                    // later metrics are not checked.
                    context.Response.End();
                }
            } 

            // Reached only when every metric given is at or below its value, including when no
            // metrics are given at all.
            context.Response.StatusCode = 200;
            context.Response.End();
        }
    }
}
