/*
 * Serves one map tile built from a basemap image with the user's custom-data layer tiles painted
 * over it. DoRequest requires an authenticated user and picks the requested layers that the user's
 * configuration holds and whose bounding region meets the tile. It then fetches the basemap from a
 * GeoStream server, or uses a fallback image when nobasemap is set, loads each layer tile and
 * draws them in request order. Layer repositories are cached in a static dictionary guarded by
 * LayerCache's lock, and that lock also serializes tile loading. A missing layer tile is rendered
 * from its supertile, and every tile of that supertile is written to disk so later requests read
 * files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.GeoStream.Authentication;
using Zennetia.SyraLor.GeoStream.CDOLT;
using Zennetia.SyraLor.Repositories;
using System.Drawing;
using Zennetia.SyraLor.ImageUtils;
using Support;

namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// This handler overwrites a couple of steps from TileBase.DoRequest to support custom themes.
	/// It also supports multiple themes at the same time.
	/// </summary>
	public class StackTile : TileBase
	{
		/// <summary>
		/// Runs once per AppDomain and reads HttpContext.Current, so first use must happen inside a
		/// request; a relative CustomDataFolder setting is placed under the application root, while
		/// an absolute one replaces it because Path.Combine keeps a rooted second argument.
		/// </summary>
		static StackTile()
		{
			string customDataDirectory = System.Configuration.ConfigurationManager.AppSettings["CustomDataFolder"];
			if (string.IsNullOrEmpty(customDataDirectory))
				customDataDirectory = Path.Combine(HttpContext.Current.Server.MapPath(""), "CustomData");
			else
				customDataDirectory = Path.Combine(HttpContext.Current.Server.MapPath(""), customDataDirectory);

			m_CustomDataDirectory = customDataDirectory;
		}

		/// <summary>
		/// Keyed by the username followed directly by the layer name, with no separator; each value
		/// pairs the layer's repository with its style path.
		/// </summary>
		internal static Dictionary<string, CachedLayer> LayerCache = new Dictionary<string, CachedLayer>();
		static string m_CustomDataDirectory;
		/// <summary>
		/// Guards LayerCache and is held for the whole layer-loading loop, so tile loads run one at
		/// a time across requests.
		/// </summary>
		internal static object LayerLock = new object();

		#region KillerRequests

		protected override void DoRequest(AuthenticatedUser user, TileParams tileParams, bool debug)
		{
			if (user == null)
			{
				throw new AuthenticationRequiredException();
			}

			Logger.Info("Started Serving StackTile Request");

			try
			{
				string remoteErrorMessage;
				List<string> allLayers = null;
				List<string> neededLayers = null;
				// A null configuration leaves both layer lists null, which the checks below treat
				// as having no layers.
				var configuration = CDOLT.CDOLT.GetUserConfig(user.UserId);

				if (configuration != null)
				{
					neededLayers = LoadLayers(out allLayers, user.Username, configuration, tileParams);
				}

				// Any non-empty nobasemap value counts as set.
				bool hideBaseMap = !string.IsNullOrEmpty(Request["nobasemap"]);
				if ((neededLayers == null || neededLayers.Count == 0) && hideBaseMap)
				{
					ASPGraphicsUtils.WriteToOutputAsPNG(FallbackImage(tileParams), Response);
					return;
				}

				// When nobasemap is set this returns the fallback image, so layers are then drawn
				// onto it instead of a remote basemap.
				Bitmap baseMapImage = FetchBasemap(tileParams, configuration, out remoteErrorMessage);
				// The remote server reports failures through an "Error" response header, which is
				// passed on as a 500.
				if (!string.IsNullOrEmpty(remoteErrorMessage))
				{
					RespondErrorMessage(remoteErrorMessage, HttpStatusCode.InternalServerError);
					return;
				}

				if ((neededLayers == null || neededLayers.Count == 0) && !hideBaseMap)
				{
					ASPGraphicsUtils.WriteToOutputAsPNG(baseMapImage, Response);
					return;
				}

				List<Image> images = new List<Image>();

				try
				{
					lock (LayerLock)
					{
						// Iterates the raw requested list so layers are stacked in request order;
						// neededLayers only filters it.
						foreach (string name in allLayers)
						{
							try
							{
								if (neededLayers.Contains(name))
								{
                                    images.Add(LoadTileImage(user, name, tileParams));
								}
							}
							catch (Exception e)
							{
								// Prefixes the layer name so the error text returned to the client
								// identifies which layer failed.
								throw new HttpException(string.Format("{0}: {1}", name, e.Message));
							}
						}
					}
				}
				catch (Exception e)
				{
					RespondErrorMessage(e.Message, HttpStatusCode.InternalServerError);
					return;
				}
				finally
				{
					// LoadTileImage sets the thread's repository; clearing it here keeps it from
					// staying on this thread after the request.
					Repository.CurrentThreadRepository = null;
				}

				// Each layer is drawn at the origin over the basemap, so later layers in the
				// request cover earlier ones.
				using (Graphics graphics = Graphics.FromImage(baseMapImage))
				{
					foreach (Image image in images)
					{
						graphics.DrawImage(image, 0, 0);
					}
				}

				ASPGraphicsUtils.WriteToOutputAsPNG(baseMapImage, Response);
				foreach (Image image in images)
				{
					image.Dispose();
				}
				baseMapImage.Dispose();
			}
			finally
			{
				Logger.Info("Finished Serving StackTile Request");
			}
		}

		#endregion

		#region Getting valid layers

		/// <summary>
		/// Returns the requested names that are configured and intersect the tile, in configuration
		/// order, and gives the raw comma-split request through requestedLayers. For example,
		/// layers=roads,parks with a configuration of parks and rivers yields requested [roads,
		/// parks] and valid [parks]. Names are compared exactly, without trimming.
		/// </summary>
		internal List<string> LoadLayers(out List<string> requestedLayers, string username, UserConfig configDetails, TileParams tileParams)
		{
			List<String> validLayers = null;

			if (this.Context != null && !string.IsNullOrEmpty(Request["layers"]))
			{
				requestedLayers = new List<string>(Request["layers"].Split(','));
				validLayers = new List<string>();

				if (configDetails == null)
				{
					return null;
				}

				lock (LayerLock)
				{
					foreach (var layer in configDetails.Layers)
					{
						string layerName = layer.LayerName;
						if (requestedLayers.Contains(layerName) && IsSuitableLayer(layer, tileParams))
						{
							validLayers.Add(layerName);

							// The first request for a user and layer builds its repository;
							// missing files are only logged, not rejected.
							if (!LayerCache.ContainsKey(username + layerName))
							{
								string customDataDirectory = Path.Combine(Server.MapPath(""), m_CustomDataDirectory);
								string fullFilename = Path.Combine(customDataDirectory, layer.FileName);
								string fullStyleFileName = Path.Combine(customDataDirectory, layer.StyleName);

								// Debugging poss file-not found errors on Mapserver
								if (!File.Exists(fullStyleFileName))
								{
									Log.Info("The cam file {0}, for layer {1} does not exist.", layer.StyleName, layerName);
								}
								if (!File.Exists(fullFilename))
								{
									Log.Info("The gbfs file {0}, for layer {1} does not exist.", layer.FileName, layerName);
								}

								// Only the file name without extension of this style path is used
								// later, as the style registry key.
								LayerCache.Add(username + layerName, new CachedLayer(new SimpleRepository(fullFilename), Path.Combine(m_CustomDataDirectory, layer.StyleName)));
							}
						}
					}
				}
			}
			else
			{
				requestedLayers = null;
			}

			return validLayers;
		}

		BoundingBox GetCurrentTileBoundingBox(TileParams tileParams)
		{
			// For TileSize 256, TilesPerSuperTile 4 and Zoom 2 this gives 2048, and tile X=1, Y=0
			// spans pixels 256 to 512 horizontally.
			int metresInTileIndexMap = tileParams.TilesPerSuperTile * tileParams.TileSize * tileParams.Zoom;
			// The top-left pixel of the tile is its north-west corner, so min receives the larger
			// latitude.
			LatLon min = Vector2MercatorToLatLong(new Point(tileParams.X * tileParams.TileSize, tileParams.Y * tileParams.TileSize), metresInTileIndexMap);
			LatLon max = Vector2MercatorToLatLong(new Point((tileParams.X + 1) * tileParams.TileSize, (tileParams.Y + 1) * tileParams.TileSize), metresInTileIndexMap);

			return new BoundingBox(min, max);
		}
		
		/// <summary>
		/// Inverse spherical Mercator: the origin moves to the centre with y flipped so north is
		/// positive, both axes are divided by the radius worldSize/(2π), x becomes longitude in
		/// degrees and latitude is atan(sinh(y)). A point at x=0 gives -π, which is -180°; the
		/// centre gives (0, 0).
		/// </summary>
		LatLon Vector2MercatorToLatLong(Point point, int worldSize)
		{
			double y = worldSize / 2.0 - point.Y;
			double x = point.X - worldSize / 2.0;
			double circumference = worldSize / (2.0 * Math.PI);

			x = x / circumference;
			x = x * 180 / Math.PI;

			y = y / circumference;
			y = Math.Atan((Math.Exp(y) - Math.Exp(-y)) / 2.0) * 180.0 / Math.PI;

			return new LatLon(y, x);
		}

		bool IsSuitableLayer(CDOLTLayer layerDetails, TileParams tileParams)
		{
			// A layer without a bounding region is shown on every tile.
			if (layerDetails.BoundingRegion == null)
			{
				return true;
			}
			else
			{
				BoundingBox boundingBox = GetCurrentTileBoundingBox(tileParams);
				return layerDetails.BoundingRegion.Intersects(boundingBox);
			}
		}

		#endregion

		#region Basemaps

		internal Bitmap FetchBasemap(TileParams tileParams, UserConfig configDetails, out string remoteErrorMessage)
		{
			Bitmap baseMapImage = null;
			if (string.IsNullOrEmpty(Request["nobasemap"]))
			{
				string geoStreamUrl = GetGeoStreamServer(configDetails);

				StringBuilder arguments = new StringBuilder();
				
				// Forwards every query key except layers and a, compared case-insensitively and
				// URL-encoded, so ?x=3&y=5&layers=roads becomes tile.aspx?x=3&y=5.
				foreach (string key in Request.QueryString)
				{
					if (string.Compare(key, "layers", true) != 0 && string.Compare(key, "a", true) != 0)
					{
						arguments.Append(HttpUtility.UrlEncode(key));
						arguments.Append("=");
						arguments.Append(HttpUtility.UrlEncode(Request.QueryString[key]));
						arguments.Append("&");
					}
				}

				// Drops the trailing '&' added after the last forwarded pair.
				arguments.Remove(arguments.Length - 1, 1);

				string httpRequest = string.Format("{0}/tile.aspx?{1}", geoStreamUrl, arguments.ToString());

				Logger.Info(httpRequest);

				baseMapImage = DownloadBitmap(httpRequest, out remoteErrorMessage);
			}
			else
			{
				// An empty string, not null, is the no-error signal that DoRequest tests for.
				remoteErrorMessage = string.Empty;
				baseMapImage = FallbackImage(tileParams);
			}
			return baseMapImage;
		}

		internal string GetGeoStreamServer(UserConfig config)
		{
			// A server set in the user's configuration overrides the application setting; with
			// neither present a ConfigurationException is thrown.
			if (config != null && !string.IsNullOrEmpty(config.GeoStreamServer))
				return config.GeoStreamServer;

			string url = System.Configuration.ConfigurationManager.AppSettings["GeoStreamServer"];
			if (string.IsNullOrEmpty(url))
			{
				throw new ConfigurationException("'GeoStreamServer' configuration setting is missing");
			}
			return url;
		}

		internal Bitmap DownloadBitmap(string rawUri, out string remoteErrorMessage)
		{
			var request = (HttpWebRequest)WebRequest.Create(rawUri);
			using (var response = (HttpWebResponse)request.GetResponse())
			{
				if (!string.IsNullOrEmpty(response.Headers["Error"]))
				{
					remoteErrorMessage = response.Headers["Error"];
				}
				else
				{
					remoteErrorMessage = string.Empty;
				}

				using (Stream stream = response.GetResponseStream())
				using (Image image = Image.FromStream(stream))
				{
					// Copying into a new Bitmap detaches the result from the response stream,
					// which GDI+ images otherwise need kept open and which is closed when this
					// block ends.
					return new Bitmap(image);
				}
			}
		}

		#endregion

		#region Loading Repository

		internal Image LoadTileImage(AuthenticatedUser user, string layerName, TileParams tileParams)
		{
			// Must be set before GetTileFileName, which reads the repository's DatasetHashCode to
			// build the path.
			Repository.CurrentThreadRepository = LayerCache[user.Username + layerName].TileRepository;

			string fileLocation = GetTileFileName(RepositoryRegistry.ApplicationRoot, tileParams, layerName, tileParams.X, tileParams.Y);
			if (!File.Exists(fileLocation))
			{
                CreateRemainingTiles(tileParams, Path.GetFileNameWithoutExtension(LayerCache[user.Username + layerName].StylePath), layerName);
            }

			return ASPGraphicsUtils.LoadImageFromFile(fileLocation);
        }

        /// <summary>
        /// For example, hash 1A2B, layer parks, TileSize 256, TilesPerSuperTile 4, Zoom 2, x=1 and
        /// y=0 give TileCacheFolder/1A2B/parks/256/4/2/1.0GBMap.png, with the hash in upper-case
        /// hex.
        /// </summary>
        string GetTileFileName(string baseDirectory, TileParams tileParams, string layerName, int x, int y)
        {
            var np = string.Format("{0}/{1:X}/{2}/{3}/{4}/{5}/{6}.{7}GBMap.png",
                                    RepositoryRegistry.TileCacheFolder,
                                    Repository.CurrentThreadRepository.DatasetHashCode,
                                    Path.GetFileNameWithoutExtension(layerName),
                                    tileParams.TileSize,
                                    tileParams.TilesPerSuperTile,
                                    tileParams.Zoom,
                                    x,
                                    y
                                    );
            return Path.Combine(baseDirectory, np);
        }
        #endregion

        #region cache key

        /// <summary>
        /// Combines the class name, the supertile key fragments, the zoom, the supertile width in
        /// pixels (TileSize times TilesPerSuperTile), the layer name and a constant "true".
        /// </summary>
        public string CacheKey(TileParams tileParams, string layerName)
        {
            SuperTileParams supertilpParams = new SuperTileParams(tileParams);
            return string.Format("{0}_{1}-{2}-{3}-{4}-{5}-{6}",
                this.GetType().Name, supertilpParams.InRepositoryKeyFragment, supertilpParams.DisplayKeyFragment,
                tileParams.Zoom, tileParams.TileSize * tileParams.TilesPerSuperTile,
                layerName, "true");
        }

        #endregion

        #region CreateRemainingTiles

        void CreateRemainingTiles(TileParams tileParams, string styleName, string layerName)
        {
            TileCacheSettings cacheSettings = new TileCacheSettings();

            cacheSettings.Key = CacheKey(tileParams, layerName);            

            SuperTile superTile = GenerateSuperTile(tileParams, MapStyleRegistry.GetStyle(styleName), null, TileRequestType.GBMap, string.Empty,
                                                    MapType.LocalMap, null, cacheSettings);

            lock (superTile)
            {
                string targetTileFileName = GetTileFileName(RepositoryRegistry.ApplicationRoot, tileParams, layerName, tileParams.X, tileParams.Y);
                if (File.Exists(targetTileFileName))
                {
                    // Another thread has recreated it.
                    return;
                }

                // Integer division rounds down to the supertile's first tile; with
                // TilesPerSuperTile 4, tile X=7 gives 4.
                int superTileX = tileParams.X / tileParams.TilesPerSuperTile * tileParams.TilesPerSuperTile;
                int superTileY = tileParams.Y / tileParams.TilesPerSuperTile * tileParams.TilesPerSuperTile;

                for (int x = 0; x < tileParams.TilesPerSuperTile; x++)
                {
                    for (int y = 0; y < tileParams.TilesPerSuperTile; y++)
                    {
                        bool isCached;
                        using (Image image = superTile.GetTile(x, y, out isCached))
                        {
                            // A null tile is skipped and no file is written for it.
                            if (image != null)
                            {
                                var fn = GetTileFileName(RepositoryRegistry.ApplicationRoot, tileParams, layerName, superTileX + x, superTileY + y);
                                // Creates the cache directories on the first write for a dataset,
                                // layer and zoom.
                                Directory.CreateDirectory(Path.GetDirectoryName(fn));
                                // FileMode.Create overwrites any tile file already there.
                                using (var fs = new FileStream(fn, FileMode.Create, FileAccess.Write, FileShare.None))
                                {
                                    image.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

    }
}

namespace Support
{
    /// <summary>
    /// A value type holding a repository reference, so copies read from LayerCache share the same
    /// repository.
    /// </summary>
    internal struct CachedLayer
    {
        public SimpleRepository TileRepository;
        public string StylePath;

        public CachedLayer(SimpleRepository tileRepository, string stylePath)
        {
            this.TileRepository = tileRepository;
            this.StylePath = stylePath;
        }
    }

    /// <summary>
    /// Pairs an IP range with a user; both are fixed at construction and exposed read-only.
    /// </summary>
    internal class TileSession
    {
        IpRange m_Context;
        AuthenticatedUser m_User;

        public TileSession(IpRange context, AuthenticatedUser user)
        {
            m_Context = context;
            m_User = user;
        }
        public IpRange Context { get { return m_Context; } }
        public AuthenticatedUser User { get { return m_User; } }
    }
}
