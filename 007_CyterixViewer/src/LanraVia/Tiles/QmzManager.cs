using System;
using System.IO;
using Ionic.Zip;
using LanraVia.Db;

namespace LanraVia.Tiles
{
    /// <summary>
    /// Tiles of a .qmz archive: a zip holding root/zoom/x/y.png (or .jpg) images. Taken over from
    /// 008's TorneLio.Tiles.QmzManager with the members the viewer calls.
    /// </summary>
    public class QmzManager : IDisposable
    {
        ZipFile zip;
        Stream qmzstream;
        bool IsOpen;
        MapItem mapinfo;
        string tilepath;
        bool crypted;
        string pw;

        static object locker = new object();

        /// <summary>
        /// Takes the given map description and works out the tile path from the first image entry.
        /// </summary>
        public QmzManager(Stream _qmzstream, MapItem map, ViewModel sqlitecache, ReportProgressDelegate reportprogress)
        {
            this.qmzstream = _qmzstream;
            zip = ZipFile.Read(qmzstream);
            IsOpen = zip != null;
            mapinfo = map;
            BuildTilePath();
            if (tilepath == null)
                reportprogress?.Invoke("no tiles found in " + map.Url, eReportStatus.Error);
        }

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
                        // The tile path is the first image entry's top folder plus zoom, x and y,
                        // e.g. "root/12/2200/1343.png".
                        tilepath = rootpath + "/{0}/{1}/{2}" + suffix;
                        // The first image's encryption setting is used for every tile.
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

        public byte[] GetTile(int x, int y, int zoom)
        {
            if (!IsOpen || tilepath == null || !IsInside(x, y, zoom))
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

        bool IsInside(int x, int y, int zoom)
        {
            // Only zoom is checked, never x or y.
            if (mapinfo.MaxZoomLevel == 0 && mapinfo.MinZoomLevel == 0)
                return true;
            if (zoom < mapinfo.MinZoomLevel || zoom > mapinfo.MaxZoomLevel)
                return false;
            return true;
        }

        public void Dispose()
        {
            // Disposing also closes the stream that was passed in.
            zip?.Dispose();
            qmzstream?.Dispose();
            IsOpen = false;
        }
    }
}
