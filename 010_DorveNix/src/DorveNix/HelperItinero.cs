/*
 * Creates routing navigators backed by an Itinero router database file. One overload finds the
 * file through RouterDbFactory from a route's profile or a default file, and falls back to
 * NaviNone when the file does not exist. The other checks the file's leading version byte against
 * ITINERO_ROUTERDB_VERSION and throws a localised hint when the two differ.
 */
using Itinero;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Navi;
using System;
using System.Collections.Generic;
using System.IO;

namespace DorveNix
{
    public static class HelperItinero
    {
        /// <summary>
        /// Compared with the first byte of the file; both lower and higher values are rejected.
        /// </summary>
        public const int ITINERO_ROUTERDB_VERSION = 9;

        /// <summary>
        /// With supplied routedb file, and routing info
        /// </summary>
        /// <param name="route"></param>
        /// <param name="rwps"></param>
        /// <param name="defaultqmrfile"></param>
        /// <returns></returns>
        public static INavi CreateItineroNavi(Route route, List<RouteWaypoint> rwps, string defaultqmrfile)
        {
            // route and Profile may be null, and the null-conditional chain then passes null to
            // FindFile along with the default file.
            string qmr = RouterDbFactory.FindFile(route?.Profile?.RouterDb, LanraVia.Navi.Profiles.OptionFlags.IS_ELE, defaultqmrfile);
            if (File.Exists(qmr) == false)
                return new NaviNone();
            // The route-aware constructor is used only when both the route and the waypoints are
            // given; otherwise a plain navigator is built.
            if (route != null && rwps != null)
                return new NaviItinero(qmr, route, rwps);
            else
                return new NaviItinero(qmr);
        }

        /// <summary>
        /// The first byte is taken as the version: -1 for an empty file and 0 when the file can't
        /// be opened, and both count as too old.
        /// </summary>
        private static int GetVersion(string qmrfile)
        {
            try
            {
                using (FileStream fsStream = File.OpenRead(qmrfile))
                {
                    return fsStream.ReadByte();
                }
            }
            catch(Exception ex)
            {

            }
            return 0;
        }

/// <summary>
/// Without route info.
/// </summary>
/// <param name="qmrfile"></param>
/// <returns></returns>
public static INavi CreateItineroNavi(string qmrfile)
        {
            try
            {
                if (File.Exists(qmrfile) == false)
                    throw new FileNotFoundException(AppResources.TextNotFound + "\n" + qmrfile);
                int version = GetVersion(qmrfile);
                // Example: a first byte of 8 asks for a newer package, 10 asks for a newer app,
                // and only 9 reaches the constructor.
                if (version < ITINERO_ROUTERDB_VERSION)
                    throw new Exception(string.Format(AppResources.ItineroHintUpdatePackage, Path.GetFileName(qmrfile), version.ToString()));
                else if (version > ITINERO_ROUTERDB_VERSION)
                    throw new Exception(string.Format(AppResources.ItineroHintUpdateApp, Path.GetFileName(qmrfile), version.ToString(), ITINERO_ROUTERDB_VERSION.ToString()));
                return new NaviItinero(qmrfile);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
