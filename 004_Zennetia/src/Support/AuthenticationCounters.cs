/*
 * Records authentication outcomes as statsd counters: each public Record method passes its own
 * fixed stat path to IncreaseCounter, which increments that counter on the client held by
 * StatsdPluginLoader and then sends.
 */
namespace Support
{
    using System.Security.Principal;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.GeoStream.Server.Statsd;

    internal class AuthenticationCounters
    {
        #region Counter increases

        public static void RecordSingleServerAuthentication()
        {
            IncreaseCounter("Authentication.AuthenticatedWithSingleServer");
        }

        public static void RecordMultipleServersAuthentication()
        {
            IncreaseCounter("Authentication.AuthenticatedWithMultipleServers");
        }

        public static void RecordDelayedMultipleServersAuthentication()
        {
            IncreaseCounter("Authentication.AuthenticatedWithMultipleServersAfterDelay");
        }

        public static void RecordFailedAuthentication()
        {
            IncreaseCounter("Authentication.FailedToAuthenticate");
        }

        private static void IncreaseCounter(string statPath)
        {
            IStatsdClient statsClient = StatsdPluginLoader.StatsdClient;
            statsClient.IncreaseCounter(statPath);
            // Send follows every increment, so each Record call triggers its own send.
            statsClient.Send();
        }

        #endregion
    }
}
