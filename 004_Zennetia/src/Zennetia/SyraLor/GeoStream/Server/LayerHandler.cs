using System;
using System.Drawing;
using System.Net;
using System.IO;
using System.Threading;
using System.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Reflection;

#if OFFLINE
using Zennetia.SyraLor;
#else
using ConfigurationManager= System.Configuration.ConfigurationManager;
using Zennetia.SyraLor.ImageUtils;
using System.Configuration;
using System.Web;
using System.Web.Hosting;
#endif

using Assembly = System.Reflection.Assembly;
using Path = System.IO.Path;
using Directory = System.IO.Directory;
using StrBld = System.Text.StringBuilder;
using Uri = System.Uri;
using Zennetia.SyraLor.Geometry;
using System.Runtime.Remoting.Messaging;
using Zennetia.SyraLor.Internal;
using Convert=System.Convert;
using System.Web.UI;
using System.Drawing.Text;
using Support;

#if WINDOWS_PHONE
using FileAccess = System.IO.IsolatedStorage.FileAccess;
using FileMode = System.IO.IsolatedStorage.FileMode;
using IsolatedStorageFileStream = System.IO.IsolatedStorage.IsolatedStorageFileStream;
using Zennetia.SyraLor.GeoStream.Server;
#endif
using System.IO.IsolatedStorage;

namespace Zennetia.SyraLor.GeoStream.Server
{
    [Unobfuscated]
    internal class LayerHandler : JSONHandler
    {
        public LayerHandler()
        {
        }

        internal static Image GetLegend(string layerName, string basePath)
        {
            Image leg = null;
            if (Tile.WmsLayers.ContainsKey(layerName))
            {
                var wmsLayer = Tile.WmsLayers[layerName];
                var legendPath = GetLayerLegendPath(wmsLayer.Name, basePath);
                if (!File.Exists(legendPath))
                    FetchWMSLegend(wmsLayer.Name, basePath);

                if (File.Exists(legendPath))
                    leg = ASPGraphicsUtils.LoadImageFromFile(legendPath);
            }

            return leg;
        }


        internal static void FetchWMSLegend(string layerName, string basePath)
        {
            if (Tile.WmsLayers.ContainsKey(layerName))
            {
                var wmsLayer = Tile.WmsLayers[layerName];
                if (!string.IsNullOrEmpty(wmsLayer.LegendUrlString))
                {

                    var layerPath = GetLayerLegendPath(wmsLayer.Name, basePath);

                    var legendRequest = WebRequest.Create(wmsLayer.LegendUrlString);

                    Image image = null;
                    HttpWebResponse resp = null;

                    try
                    {
                        legendRequest.Timeout = 10000;
                        resp = (HttpWebResponse)legendRequest.GetResponse();

                        if (!resp.ContentType.ToLower().Contains("image"))
                        {
                            var read = new StreamReader(resp.GetResponseStream());
                            throw new Exception(read.ReadToEnd()); 
                        }

                        image = Image.FromStream(resp.GetResponseStream());

                        //Concealing exception if there are any IO issues or anything likethat..
                        Directory.CreateDirectory(Path.GetDirectoryName(layerPath));
                        var fs = new FileStream(layerPath, FileMode.Create, FileAccess.Write, FileShare.None);
                        image.Save(fs, ImageFormat.Png);
                        fs.Close();
                        image.Dispose();

                        return;
                    }
                    catch (Exception e)
                    {
                        GeoStreamSettings.GeoStreamLog.LogException(e);
                    }
                    finally
                    {
                        if (resp != null) resp.Close();
                    }        
                }
            }
        }

        internal static string GetLayerLegendPath(string layerName, string basePath)
        {
            return Path.Combine(basePath, string.Format("{0}/{1}/{2}.png", RepositoryRegistry.TileCacheFolder, "WMSOverlay", layerName + "_leg"));
        }
    }
}
