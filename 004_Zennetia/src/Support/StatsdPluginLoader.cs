using System.Configuration;

using Zennetia.SyraLor.GeoStream.Server.Statsd;
using Zennetia.SyraLor.GeoStream;

namespace Support
{
    internal static class StatsdPluginLoader
    {
        /// <summary>
        /// Starts as a null client, so callers never see null even when no plugin is configured or
        /// loading fails.
        /// </summary>
        private static IStatsdClient m_client = new StatsdNullClient(); // start with a default NULL client.
        /// <summary>
        /// This provide an interface for new Statsd implementations to be dynamically loaded.
        /// </summary>
        static StatsdPluginLoader()
        {
            string statsDPluginName = ConfigurationManager.AppSettings["StatsdPlugin"];
            if (!string.IsNullOrEmpty(statsDPluginName))
            {
                // The plugin is loaded from the bin directory by name. For example, the name Foo
                // becomes <BinDirectory>/Foo.dll.
                string path = string.Format("{0}/{1}.dll", GeoStreamSettings.BinDirectory, statsDPluginName);
                GeoStreamSettings.TryLoadPlugin<IStatsdClient>(path, clientLoadCallback);
            }
        }

        private static void clientLoadCallback(IStatsdClient client)
        {
            // Replaces the null client only when the plugin loads and reports back.
            m_client = client;
        }

        /// <summary>
        /// The statsd client to use when sending metrics. This can be set with the StatsdPlugin application setting at load time,
        /// or manually.
        /// </summary>
        public static IStatsdClient StatsdClient
        {
            get { return m_client; }
            internal set { m_client = value; }
        }
    }
}
