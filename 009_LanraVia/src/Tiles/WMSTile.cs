// WebMapService Tile ...  URIFormat - WMS-Dienstes: http://localhost/arcgisMAP/service/Test1/MapServer/WMSServer?SERVICE=WMS&VERSION=1.1.1&REQUEST=GetMap&Layers=STU2005_ALL_BBOX&STYLES=&TRANSPARENT=FALSE&FORMAT=image/png&SRS=EPSG:31467&BBOX={0},{1},{2},{3}&WIDTH=512&HEIGHT=512
using System;
using System.Linq;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Tiles
{
    public class WMSTile
    {
        /// <summary>
        /// Set once from the template: true when it names EPSG:900913, matched case-insensitively,
        /// so the bounding box is written in meters rather than degrees.
        /// </summary>
        bool ismeter = false;
        string uriformat;

        public WMSTile(string _uriformat)
        {
            uriformat = _uriformat;
            ismeter = uriformat.ToUpper().Contains("EPSG:900913");
        }

        /// <summary>
        /// Fills {0} to {3} of the template with west, south, east and north of tile X/Y at zoom Z;
        /// WebTile takes zoom first. Meter values are rounded to whole numbers, and degree values
        /// go through Units.FormatDouble7US.
        /// </summary>
        public string GetUriString(int X, int Y, int Z)
        {
            var webtile = new WebTile(Z, X, Y);
            double north, south, east, west;
            string url;
            if (ismeter)
            {
                webtile.GeoCornersMeter(out north, out south, out west, out east);
                url = string.Format(uriformat, west.ToString("0"), south.ToString("0"), east.ToString("0"), north.ToString("0"));
            }
            else
            {
                webtile.GeoCornersDegree(out north, out south, out west, out east);
                url = string.Format(uriformat, Units.FormatDouble7US(west), Units.FormatDouble7US(south), Units.FormatDouble7US(east), Units.FormatDouble7US(north));
            }
            return url;
        }
    }
}
