namespace Zennetia.SyraLor.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using Support;
    using Zennetia.SyraLor.GeoStream;
    using Zennetia.SyraLor.GeoStream.Authentication;
    using Zennetia.SyraLor.GeoStream.Server;
    using Zennetia.SyraLor.Internal;
    using DataSet = Zennetia.SyraLor.GeoStream.Server.DataSet;

    /// <summary>
    /// Repository from a GeoStream server.
    /// </summary>
    public class GeoStreamRepository : Repository, IDisposable
    {
        /// <summary>
        /// Repository from a GeoStream server.
        /// </summary>
        /// <param name="servers">The base url of the GeoStream server to use.</param>
        /// <example>new GeoStreamRepository("http://locationserver:8080/geostream/")</example>
        public GeoStreamRepository(params string[] servers) : this(string.Empty, string.Empty, servers)
        {
        }

        /// <summary>
        /// Repository from a GeoStream server.
        /// </summary>
        /// <param name="username">The username to authenticate against the server with.</param>
        /// <param name="password">The password to authenticate against the server with.</param>
        /// <param name="servers">The base url of the GeoStream server to use.</param>
        /// <example>new GeoStreamRepository("username", "password", "http://locationserver:8080/geostream/")</example>
        public GeoStreamRepository(string username, string password, params string[] servers)
            : this(username, password, 0, servers)
        {
        }

        public GeoStreamRepository(string username, string password, AuthenticationMode authMode, params string[] servers)
            : this(username, password, 0, null, authMode, servers)
        {
        }

        public enum AuthenticationMode
        {
            Cookie,
            Url
        }

        /// <summary>
        /// Repository from a GeoStream server.
        /// </summary>
        /// <param name="username">The username to authenticate against the server with.</param>
        /// <param name="password">The password to authenticate against the server with.</param>
        /// <param name="duration">List dataset duration.</param>
        /// <param name="servers">The base url of the GeoStream server to use.</param>
        public GeoStreamRepository(string username, string password, int duration, params string[] servers)
            : this(username, password, duration, null, servers)
        {
        }

        /// <summary>
        /// Repository from a GeoStream server.
        /// </summary>
        /// <param name="proxy">A webproxy to use for every WebRequest made.</param>
        /// <param name="servers">The base url of the GeoStream server to use.</param>
        public GeoStreamRepository(WebProxy proxy, params string[] servers) : this(string.Empty, string.Empty, 0, proxy, servers)
        {
        }

        /// <summary>
        /// Repository from a GeoStream server.
        /// </summary>
        /// <param name="username">The username to authenticate against the server with.</param>
        /// <param name="password">The password to authenticate against the server with.</param>
        /// <param name="duration">List dataset duration.</param>
        /// <param name="proxy">A webproxy to use for every WebRequest made.</param>
        /// <param name="servers">The base url of the GeoStream server to use.</param>
        public GeoStreamRepository(string username, string password, int duration, WebProxy proxy, params string[] servers)
            : this(username, password, duration, proxy, AuthenticationMode.Cookie, servers)
        {
        }

        /// <summary>
        /// Repository from a GeoStream server.
        /// </summary>
        /// <param name="username">The username to authenticate against the server with.</param>
        /// <param name="password">The password to authenticate against the server with.</param>
        /// <param name="duration">List dataset duration.</param>
        /// <param name="proxy">A webproxy to use for every WebRequest made.</param>
        /// <param name="authMode">The way authentication will be handled</param>
        /// <param name="servers">The base url of the GeoStream server to use.</param>
        public GeoStreamRepository(string username, string password, int duration, WebProxy proxy, AuthenticationMode authMode, params string[] servers)
        {
            // The licence check runs before any connection object exists, so an unlicensed caller
            // fails without any network traffic.
            SyraLorLicense.CheckCanUseGeoStreamClient();

            this.connection = new IWebDownloader(this, servers, username, password, duration, authMode, true);
            // The proxy is set before AssignPrivateVariables, so the sign-in and version requests
            // already go through it.
            this.connection.Proxy = proxy;

            AssignPrivateVariables();
        }

        public string AuthToken { get { return this.Connection.AuthToken; } }

        public bool UseKeepAlive
        {
            get { return this.connection.UseKeepAlive; }
            set { this.connection.UseKeepAlive = value; }
        }

        public bool Expect100Continue
        {
            get { return this.connection.Expect100Continue; }
            set { this.connection.Expect100Continue = value; }
        }

        public bool CompressJsonResponses
        {
            get { return compressJsonResponses; }
            set { compressJsonResponses = value; }
        }

        private bool compressJsonResponses = true;

        private void AssignPrivateVariables()
        {
            this.connection.Initialize();
            this.connection.Authenticate();

            GetServerVersion();

            var configVersion = new System.Version(ServerVersion);

            // This reads the configuration file of this library's assembly, which is not
            // necessarily the host application's file.
            var appSetting = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location).AppSettings.Settings["MinimumGeoStreamVersion"];
            if (appSetting != null && appSetting.Value != null && appSetting.Value.Length > 0)
            {
                var minConfigVersion = new System.Version(appSetting.Value);
                if (configVersion < minConfigVersion)
                {
                    throw new GeostreamVersionTooOldException(configVersion, minConfigVersion);
                }
            }
            else if (configVersion < MinimumServerVersion)
            {
                throw new GeostreamVersionTooOldException(configVersion, MinimumServerVersion);
            }
        }

        readonly private static System.Version MinimumServerVersion = new System.Version("3.0.1.0");

        /// <summary>
        /// Gets the geostream server's (weak) hashcode of the full dataset.
        /// </summary>
        public override int DatasetHashCode
        {
            get
            {
                // The value is fetched once and then cached. UseDataSets resets it to null, so the
                // next read asks the server again.
                if (!this.datasetHashCode.HasValue)
                {
                    try
                    {
                        // The server replies with a hex string, so "1A" gives 26.
                        this.datasetHashCode = System.Int32.Parse((string)Invoke("geocoder.ashx", "getDatasetHashCode"), System.Globalization.NumberStyles.HexNumber);
                    }
                    catch (GeoStreamRPCException)
                    {
                        // An RPC failure caches 0, so the call is not retried until UseDataSets
                        // clears the cache.
                        this.datasetHashCode = 0;
                    }
                }

                return this.datasetHashCode.Value;
            }
        }

        private int? datasetHashCode = null;

        /// <summary>
        /// Returns true if the GeoStream server has the specified country
        /// </summary>
        /// <param name="country">The country to check</param>
        /// <returns>True if the server has the country.</returns>
        public override bool HasCountry(Country country)
        {
            return (bool)Invoke("settings.ashx", "HaveCountry", new object[] { country });
        }

        /// <summary>
        /// Available only when the server version is 3.1 or later.
        /// </summary>
        public DataSet[] AvailableDataSets
        {
            get
            {
                // For servers older than 3.1 this returns null without contacting the server, and
                // DefaultDataSet does the same.
                if (this.serverVersionNumber >= new System.Version(3, 1))
                {
                    object[] result = (object[])Invoke("settings.ashx", "GetAvailableData");

                    var data = new DataSet[result.Length];
                    // Array.Copy casts each element to DataSet and throws InvalidCastException if
                    // any element is of another type.
                    Array.Copy(result, data, result.Length);

                    return data;
                }
                return null;
            }
        }

        /// <summary>
        /// The names of the currently used datasets.
        /// </summary>
        public string[] CurrentDataSetNames
        {
            get { return currentDataSetNames; }
        }

        /// <summary>
        /// The server's default dataset.
        /// </summary>
        public DataSet DefaultDataSet
        {
            get
            {
                if (this.serverVersionNumber >= new System.Version(3, 1))
                {
                    return (DataSet)Invoke("settings.ashx", "GetDefaultDataSet");
                }
                return null;
            }
        }

        /// <summary>
        /// Specify the datasets to use on the server
        /// </summary>
        public void UseDataSets(params DataSet[] datasets)
        {
            // Every element must be non-null, because each Name is read.
            string[] datasetNames = new string[datasets.Length];

            for (int i = 0; i < datasets.Length; ++i)
            {
                datasetNames[i] = datasets[i].Name;
            }

            UseDataSets(datasetNames);
        }

        /// <summary>
        /// Specify the datasets to use on the server
        /// </summary>
        public void UseDataSets(params string[] datasets)
        {
            // The caller's array is stored as given, not copied.
            currentDataSetNames = datasets;

            // Both cached values are cleared so that they are fetched again for the new dataset
            // selection.
            datasetHashCode = null;
            copyrightString = null; // clear the copyright string cache.
        }

        public override bool HasGlobalData
        {
            get { throw new NotImplementedException("This action is not supported in GeoStream mode"); }
        }

        public override Country[] Countries
        {
            get
            {
                var resultEnum = (object[])Invoke("settings.ashx", "Countries");
                var result = new Country[resultEnum.Length];
                var i = 0;
                foreach (var j in resultEnum)
                {
                    // Country names are matched without regard to case. A name with no matching
                    // Country member makes Enum.Parse throw.
                    result[i] = (Country)Enum.Parse(typeof(Country), j.ToString(), true);
                    i++;
                }
                return result;
            }
        }

        public override string CopyrightString
        {
            get
            {
                if (copyrightString == null)
                {
                    copyrightString = (string)Invoke("settings.ashx", "GetCopyrightString");
                }

                return copyrightString;
            }
        }

        public override string[] Regions
        {
            get
            {
                throw new NotSupportedException("Cannot retrieve regions from a GeoStreamRepository object");
            }
        }

        internal override void InvokeWith(Action<Repository> action)
        {
            action(this);
        }

        internal TileDownloader Downloader
        {
            get
            {
                if (this.downloader == null)
                {
                    // The downloader is created on first use. It receives the tile cache that
                    // exists at that moment, and tiles are cached in 8 by 20 mile blocks.
                    this.downloader = new TileDownloader(this, this.TileCacheStore, ToCacheTileWidthMiles, ToCacheTileHeightMiles);
                }

                return this.downloader;
            }
        }

        private const int ToCacheTileWidthMiles = 8;

        private const int ToCacheTileHeightMiles = 20;

        private int memoryTileCacheSize = 100;

        internal CacheLayer TileCacheStore
        {
            get
            {
                if (this.tileCache == null)
                {
                    // By default a 100-entry memory cache is backed by a disk cache of 50 * 1024 *
                    // 1024 = 52,428,800 bytes.
                    var cache = new BoundedImageCache(memoryTileCacheSize);

                    cache.Next = new DiskImageCache(MaxDiskTileCacheSize);

                    if (tileCache != null)
                    {
                        tileCache.Dispose();
                    }

                    this.tileCache = cache;
                }

                return this.tileCache;
            }
        }

        private const long MaxDiskTileCacheSize = 50 * 1024 * 1024;

        public bool UseDiskTileCache
        {
            // Reading this builds the default cache if none exists yet, so the first read reports
            // true.
            get { return TileCacheStore.Next != null; }
            set
            {
                // Setting the current value does nothing. Any change builds a fresh memory cache
                // and disposes the old one, so every tile cached so far is dropped.
                if (value != UseDiskTileCache)
                {
                    var cache = new BoundedImageCache(this.memoryTileCacheSize);

                    if (value)
                    {
                        cache.Next = new DiskImageCache(MaxDiskTileCacheSize);
                    }

                    if (tileCache != null)
                    {
                        tileCache.Dispose();
                    }

                    this.tileCache = cache;

                    // The downloader keeps the cache it was made with; the next one gets the new cache.
                    if (this.downloader != null)
                    {
                        this.downloader.Dispose();
                        this.downloader = null;
                    }
                }
            }
        }

        /// <summary>The connection to the repository's servers, which calls are sent through.</summary>
        internal IWebDownloader Servers
        {
            get { return this.connection; }
        }

        public string[] ServerURLs
        {
            get { return this.connection.ServerUrls; }
        }

        internal IWebDownloader Connection
        {
            get { return this.connection; }
            set { this.connection = value; }
        }

        private void GetServerVersion()
        {
            serverVersion = (string)Invoke("Settings.ashx", "Version");
            if (string.IsNullOrEmpty(serverVersion))
            {
                serverVersion = MinimumServerVersion.ToString();
            }

            this.serverVersionNumber = new System.Version(serverVersion);
        }

        /// <summary>
        /// The default timeout of all WebRequests, in ms.
        /// </summary>
        public int RequestTimeoutMs
        {
            get { return this.connection.RequestTimeoutMs; }
            set { this.connection.RequestTimeoutMs = value; }
        }

        /// <summary>
        /// The server version this repository is connecting to.
        /// </summary>
        public string ServerVersion
        {
            get { return serverVersion; }
        }

        internal object InvokeMany(string target, string method, object[] args)
        {
            // Each argument becomes its own invocation carrying that single argument, and all of
            // them go to the server in one MultiCall.
            var invocations = new object[args.Length];
            for (var i = 0; i < args.Length; i++)
            {
                invocations[i] = JSONCall.CreateMethodInvocation(method, new[] { args[i] });
            }

            var call = new JSONCall(target);
            return call.MultiCall(this, GeoStreamMode.NotSpecified, invocations);
        }

        [Unobfuscated]
        internal object Invoke(string target, string method, params object[] args)
        {
            var jsonCall = new JSONCall(target);

            return Invoke(jsonCall, method, args);
        }

        [Unobfuscated]
        internal object Invoke(JSONCall call, string method, params object[] args)
        {
            return call.Invoke(this, method, GeoStreamMode.NotSpecified, args);
        }

        [Unobfuscated]
        internal object Invoke(string target, string method, GeoStreamMode geoStreamMode, params object[] args)
        {
            var jsonCall = new JSONCall(target);

            return jsonCall.Invoke(this, method, geoStreamMode, args);
        }

        private string[] currentDataSetNames;

        private string copyrightString;

        private TileDownloader downloader;

        private BoundedImageCache tileCache;

        private IWebDownloader connection;

        private string serverVersion;

        private System.Version serverVersionNumber;

        protected override void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls no-ops, so the caches and the base class are
            // disposed only once.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.downloader != null)
                {
                    this.downloader.Dispose();
                }

                if (tileCache != null)
                {
                    tileCache.Dispose();
                }
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        private bool disposed;
    }
}
