/*
 * Serves map tile images out of a zip archive opened from a stream or a file path. Constructors
 * that take no MapItem read the map description from the archive's webtileinfo.xml entry. Those
 * given a MapItem instead scan the entries for a tile image and build a path template. GetTile
 * fills that template with zoom, x and y, then extracts the matching entry into a byte array under
 * a lock. Dispose closes the archive and the stream.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Ionic.Zip;
using LanraVia.Db;

namespace LanraVia.Tiles
{
    public class QmzManager : IDisposable
    {
        ZipFile zip;
        Stream qmzstream;
        /// <summary>
        /// Set from whether ZipFile.Read returned an archive, and cleared by Dispose, so GetTile
        /// returns null after disposal.
        /// </summary>
        bool IsOpen;
        MapItem mapinfo;
        /// <summary>
        /// Placeholders are zoom, x, y in that order: "maps/{0}/{1}/{2}.png" with zoom 12, x 2048,
        /// y 1361 gives "maps/12/2048/1361.png".
        /// </summary>
        string tilepath;
        bool crypted;
        string pw;

        /// <summary>
        /// Static, so extraction is serialized across every instance, not just within one archive.
        /// </summary>
        static object locker = new object();

        public QmzManager(Stream _qmzstream)
        {
            this.qmzstream = _qmzstream;
            zip = ZipFile.Read(qmzstream);
            IsOpen = zip != null;
            GetWebtileInfos();
        }
        public QmzManager(Stream _qmzstream, MapItem map)
        {
            this.qmzstream = _qmzstream;
            zip = ZipFile.Read(qmzstream);
            IsOpen = zip != null;
            mapinfo = map;
            BuildTilePath();
        }
        public QmzManager(Stream _qmzstream, MapItem map, ViewModel sqlitecache, ReportProgressDelegate reportprogress) : this(_qmzstream, map)
        {
            // A null tilepath here means the chained constructor found no .png or .jpg entry;
            // sqlitecache is not used.
            if (tilepath == null)
                reportprogress?.Invoke("no tiles found in " + map.Url, eReportStatus.Error);
        }
        public QmzManager(string qmzfile)
        {
            zip = ZipFile.Read(qmzfile);
            IsOpen = zip != null;
            GetWebtileInfos();
        }

        public QmzManager(MapItem map)
        {
            mapinfo = map;
            zip = ZipFile.Read(map.Url);
            IsOpen = zip != null;
            BuildTilePath();
        }

        public MapItem MapInfo
        {
            get { return mapinfo; }
        }

        /// <summary>
        /// The first image entry decides the root folder, suffix and encryption for every tile,
        /// e.g. "maps/5/10/12.png" yields "maps/{0}/{1}/{2}.png".
        /// </summary>
        void BuildTilePath()
        {
            if (IsOpen)
            {
                foreach (ZipEntry entry in zip)
                {
                    string n = entry.FileName.ToLower();
                    string suffix = null;
                    if (n.EndsWith(".png"))
                    {
                        suffix = ".png";
                    }
                    else if (n.EndsWith(".jpg"))
                    {
                        suffix = ".jpg";
                    }
                    if (suffix != null)
                    {
                        var pos = entry.FileName.IndexOf("/");
                        var rootpath = entry.FileName.Substring(0, pos);
                        tilepath = rootpath + "/{0}/{1}/{2}" + suffix;
                        crypted = entry.UsesEncryption;
                        if (crypted)
                        {
                            pw = "qmz";
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first entry ending in webtileinfo.xml is read; nonzero area bounds are rounded
        /// to five decimals.
        /// </summary>
        void GetWebtileInfos()
        {
            
            if (IsOpen)
            {
            
                foreach (ZipEntry entry in zip)
                {
                    
                    string n = entry.FileName.ToLower();
                    if (n.EndsWith("webtileinfo.xml"))
                    {
                        MemoryStream memoryStream = new MemoryStream();
                        entry.Extract(memoryStream);
                        // Extract leaves the position at the end, so without rewinding the
                        // serializer would read nothing.
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        XmlSerializer serializer = new XmlSerializer(typeof(MapItem));
                        mapinfo = (MapItem)serializer.Deserialize(memoryStream);

                        if (mapinfo.AreaEast != 0)
                            mapinfo.AreaEast = Math.Round(mapinfo.AreaEast, 5);
                        if (mapinfo.AreaWest != 0)
                            mapinfo.AreaWest = Math.Round(mapinfo.AreaWest, 5);
                        if (mapinfo.AreaNorth != 0)
                            mapinfo.AreaNorth = Math.Round(mapinfo.AreaNorth, 5);
                        if (mapinfo.AreaSouth != 0)
                            mapinfo.AreaSouth = Math.Round(mapinfo.AreaSouth, 5);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Returns null when the archive is closed, the zoom is out of range, or no entry matches
        /// the path.
        /// </summary>
        public byte[] GetTile(int x, int y, int zoom)
        {
            if (!IsOpen || !IsInside(x, y, zoom))
            {
                return null;
            }
            byte[] buffer = null;
            lock (locker)
            {
                string pathName = string.Format(tilepath, zoom, x, y);
                ZipEntry png = zip[pathName];
                if (png != null)
                {
                    // Sized to the entry's uncompressed length, so the fixed-size MemoryStream
                    // receives exactly the tile's bytes.
                    buffer = new byte[png.UncompressedSize];
                    MemoryStream memStream = new MemoryStream(buffer);
                    if (crypted)
                    {
                        png.ExtractWithPassword(memStream, pw);
                    }
                    else
                    {
                        png.Extract(memStream);
                    }
                }
            }
            
            return buffer;
        }

        /// <summary>
        /// Only zoom is checked; x and y are ignored. With min 5 and max 15, zoom 16 is rejected,
        /// while min and max both 0 accept any zoom.
        /// </summary>
        bool IsInside(int x, int y, int zoom)
        {
            if (mapinfo.MaxZoomLevel == 0 && mapinfo.MinZoomLevel == 0)
                return true;//this is the case for grid controls
            if (zoom < mapinfo.MinZoomLevel || zoom > mapinfo.MaxZoomLevel)
                return false;
            return true;
        }

        /// <summary>
        /// Also disposes the stream passed to the constructor, so the caller must not keep using
        /// it.
        /// </summary>
        public void Dispose()
        {
            zip?.Dispose();
            qmzstream?.Dispose();
            IsOpen = false;
        }
    }
}
