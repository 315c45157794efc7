/*
 * Declares a point-of-interest group type whose two constructors take one group string, or name,
 * description and kv strings.
 */
using LanraVia.Geo;
using LanraVia.Localization;
using System.IO.Compression;

namespace LanraVia.Portal.OSM
{
    public class poigroup
    {
        public poigroup(string group)
        {
        }

        public poigroup(string name, string description, string kv)
        {
        }
    }
}
