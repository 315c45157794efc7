/*
 * Serves tile image bytes for one map, reading a SQLite tile cache first and falling back to a
 * download built from the map's URL template, then writing downloaded tiles back to the cache. The
 * constructor inspects the template once and fixes the behaviour. {3} turns on random server
 * letters from the map's Params, {4} marks a Bing quadkey template, and {5} is replaced by the UI
 * language. A service=wms query switches to WMSTile bounding boxes. GetTile follows these flags on
 * every call and reports failures through LastError and the optional progress callback. MergeCache
 * copies all tiles from one cache into another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using SQLite;

namespace LanraVia.Tiles
{
    public class WebTileManager : IDisposable, ITileLoader
    {
        private string _url;
        private bool _loadfromserver;
        private bool _readfromsql;
        private bool _writetosql;
        private bool _isBing;
        private bool _isOpenWeather;
        private bool _isMvt;
        private ViewModel _sqlitecache;
        private WMSTile _wms = null;
        private string _name;
        private List<string> _serverletters;
        private Random _rand;
        private MapItem _map;
        private bool _gzipDecompress;

        public MapItem MapInfo => _map;
        public string LastError { get; private set; }
        public string LastTileInfo { get; private set; }

        public ReportProgressDelegate ReportProgress => _reportProgress;

        private ReportProgressDelegate _reportProgress;

        /// <summary>
        /// Cache-only manager: it reads from the given connection, never downloads or writes, and
        /// has no URL template.
        /// </summary>
        public WebTileManager(SQLiteConnectionEx Connection)
        {
            _sqlitecache = new ViewModel(Connection);
            _readfromsql = true;
            _writetosql = false;
            _loadfromserver = false;
        }

        public WebTileManager(MapItem map, ViewModel sqlitecache, ReportProgressDelegate reportprogress, bool gzipdecompress = false)
        {
            _rand = null;
            _map = map;
            _url = map.Url;
            _name = map.Name;
            _reportProgress = reportprogress;
            _gzipDecompress = gzipdecompress;
            if (_url.Contains("{3}"))
            {
                _rand = new Random();
                try
                {
                    // Params is a comma list of server letters, and the first "512" entry is
                    // removed. If the split throws, for example on null Params, the single letter
                    // "a" is used.
                    _serverletters = _map.Params.Split(new char[] { ',' }).ToList();
                    _serverletters.Remove("512");
                }
                catch (Exception)
                {
                    _serverletters = new List<string>() { "a" };
                }
            }

            if (_url.Contains("{4}"))
            {
                _isBing = true;
            }

            // Substituted once here, so a later language change is not seen by this instance.
            if (_url.Contains("{5}"))
            {
                _url = _url.Replace("{5}", Localization.AppResources.ResourceLanguage);
            }

            // A specific subscription URL pattern is rewritten to a fixed public template with the
            // same {0}/{1}/{2} layout.
            if (_url.ContainsCaseInvariant("abo.wanderreitkarte.de/{0}/{1}/{2}.png/ticket/MY_TICKET_NO"))
            {
                _url = "https://www.wanderreitkarte.de/topo/{0}/{1}/{2}.png";
            }

            if (_url.ToLower().Contains("service=wms"))
            {
                _wms = new WMSTile(_url);
            }
            else
            {
                _wms = null;
            }

            if (_url.Contains("tile.openweathermap.org/map"))
            {
                _isOpenWeather = true;
                if (!_url.Contains("appid="))
                {
                    _url += "?appid=OPENWEATHERMAP_APPID_PLACEHOLDER";
                }
            }

            if (_url.ContainsCaseInvariant(".mvt?"))
            {
                _isMvt = true;
            }

            _sqlitecache = sqlitecache;
            // Without a cache, both cache flags are forced off whatever the map says; otherwise
            // the map's UseCache drives both reading and writing.
            if (_sqlitecache == null)
            {
                _readfromsql = false;
                _writetosql = false;
            }
            else
            {
                _readfromsql = map.UseCache;
                _writetosql = map.UseCache;
            }
            _loadfromserver = map.UseServer;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns the tile bytes, or null when cancelled, when nothing is cached and downloading
        /// is off, or on failure. Cancellation is checked only on entry. fillcachemode forces the
        /// cache lookup and the download whatever the map's flags are.
        /// </summary>
        public async Task<byte[]> GetTile(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
        {
            if (cancellationtoken.IsCancellationRequested) { return null; }
            LastTileInfo = $"x{x} y{y} z{zoom}";
            byte[] bmp = null;
            try
            {
                if (_readfromsql || fillcachemode)
                {
                    var _tile = _sqlitecache.GetMapTile(zoom, x, y);
                    if (_tile != null) { bmp = _tile.Tile; }
                }

                if (bmp == null && (_loadfromserver | fillcachemode))
                {
                    string _letter = _rand != null ? _serverletters[_rand.Next(_serverletters.Count)] : "";
                    string _url1;
                    // Template precedence: WMS first; then Bing, with the quadkey in {4}, the
                    // letter in {3} and {0} to {2} blank; then lettered templates with zoom, x, y
                    // in {0} to {2} and the letter in {3}; then plain zoom/x/y.
                    if (_wms != null) { _url1 = _wms.GetUriString(x, y, zoom); }
                    else if (_isBing)
                    {
                        string _quadkey = BingTiles.TileXYToQuadKey(x, y, zoom);
                        _url1 = string.Format(_url, "", "", "", _letter, _quadkey);
                    }
                    else if (_rand != null) { _url1 = string.Format(_url, zoom, x, y, _letter); }
                    else { _url1 = string.Format(_url, zoom, x, y); }

                    // Both connectivity checks run after the URL is built and before any request,
                    // so no request is sent when either fails.
                    if (PlatformDependant.Offline)
                    {
                        LastError = "OFFLINE";
                        _reportProgress?.Invoke(LastError, eReportStatus.Error);
                        return null;
                    }

                    if (!HelperWeb.HasNetwork)
                    {
                        LastError = Localization.AppResources.TextNoInternet;
                        _reportProgress?.Invoke(LastError, eReportStatus.Error);
                        return null;
                    }

                    var t0 = DateTime.Now;
                    bmp = await MyHttpClient.GetInstanceShortTimeout().GetByteArrayAsync(_url1);
                    var t1 = DateTime.Now;
                    var dt = (t1 - t0).TotalMilliseconds;

                    if (bmp == null)
                    {
                        LastError = "why bmp==null";
                        _reportProgress?.Invoke(LastError, eReportStatus.Error);
                        return null;
                    }

                    // Vector tiles are not images, so only non-MVT responses must pass the image
                    // check; a rejected response is not cached.
                    if (!_isMvt && !bmp.IsImage())
                    {
                        LastError = "error reading tile: " + bmp.ToStringByteArray(0);
                        _reportProgress?.Invoke(LastError, eReportStatus.Error);
                        return null;
                    }

                    if (_isOpenWeather)
                    {
                        await Task.Delay(100); // try to not overload the freemium server
                    }

                    // Started without awaiting, so GetTile returns before the write finishes and a
                    // failed save is not reported here.
                    if (_writetosql)
                    {
                        _= _sqlitecache.SaveMapTile(zoom, x, y, bmp);
                    }
                    // Cleared only after a successful download; a cache hit leaves the previous
                    // LastError in place.
                    LastError = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including from the HTTP call, is reported, and the method then
                // returns whatever bmp holds.
                MyHttpClient.WebException(ex);
                LastError = ex.Message;
                _reportProgress?.Invoke(LastError, eReportStatus.Error);
            }

            return bmp;
        }

        /// <summary>
        /// Loads every MapTile row of the source into memory. Inside one transaction on the
        /// destination, it saves each tile and counts it as updated when the destination already
        /// has that Z/X/Y, or as new otherwise. Any exception is reported with Error status instead
        /// of the Done summary.
        /// </summary>
        public static void MergeCache(ViewModel sourceviewmodel, ViewModel destviewmodel, ReportProgressDelegate reportprogress)
        {
            List<MapTile> newtiles;
            int cnew;
            int cupdate;
            try
            {
                reportprogress($"Merging cache {destviewmodel.Name}", eReportStatus.Busy);
                cnew = 0;
                cupdate = 0;
                var destConnection = destviewmodel.GetConenction();
                var sourceConnection = sourceviewmodel.GetConenction();
                newtiles = sourceConnection.QueryVec<MapTile>("SELECT  * FROM MapTile").ToList();
                reportprogress($"Merging cache {destviewmodel.Name} {newtiles.Count()} tiles", eReportStatus.Busy);
                destConnection.RunInTransaction(() =>
                {
                    foreach (var newtile in newtiles)
                    {
                        var oldtile = destviewmodel.GetMapTile(newtile.Z, newtile.X, newtile.Y);
                        if (oldtile != null)
                        {
                            cupdate++;
                            oldtile.Tile = newtile.Tile;
                        }
                        else
                        {
                            cnew++;
                        }
                        destviewmodel.SaveMapTile(newtile);
                    }
                }
                );
                reportprogress($"Merged. New tiles {cnew}, updated tiles {cupdate}", eReportStatus.Done);
            }
            catch (Exception ex)
            {
                reportprogress($"MergeCache {ex.Message}", eReportStatus.Error);
            }
        }
    }
}
