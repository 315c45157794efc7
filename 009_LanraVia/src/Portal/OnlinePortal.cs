/*
 * Creates the portal object for a chosen server and drives the later download of full geometry for
 * marks a portal only listed. CreateInstance maps each eServer value to a portal class and to the
 * matching eSearchWhere value. DownloadFullData reuses a stored mark with the same name and type
 * when one exists. Otherwise it downloads the mark's Source and hands the text to the
 * FullDataDownloaded overload, which picks a parser by the host found in that URL.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using LanraVia.Localization;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Cyterix;
using LanraVia.Portal;

namespace LanraVia.Portal
{
    public class OnlinePortal
    {
        public enum eServer { easyROUTES, OSM_Pois, GPSies, GeoNamesOrg, Google, GooglePois, Wikidata };
        /// <summary>
        /// Each read returns a new array of the enum names in declaration order, such as
        /// "OSM_Pois".
        /// </summary>
        public static string[] Servers { get => Enum.GetNames(typeof(eServer)); }

        public static IOnlinePortal CreateInstance(eServer server, out eSearchWhere searchwhere)
        {
            IOnlinePortal portal = null;
            // Every eServer member has a case below, so only a value outside the enum leaves
            // portal null and searchwhere at Nominatim.
            searchwhere = eSearchWhere.Nominatim;

            switch (server)
            {
                case eServer.OSM_Pois:
                    portal = new OsmPoisOverpass();
                    searchwhere = eSearchWhere.OsmOverpass;
                    break;
                case eServer.GPSies:
                    portal = new GPSies();
                    searchwhere = eSearchWhere.GPSies;
                    break;
                case eServer.easyROUTES:
                    portal = new EasyRoutes();
                    searchwhere = eSearchWhere.easyROUTES;
                    break;
                case eServer.GeoNamesOrg:
                    portal = new GeoNamesOrg();
                    searchwhere = eSearchWhere.GeoNamesOrg;
                    break;
                case eServer.Google:
                    portal = new GoogleGeocode();
                    searchwhere = eSearchWhere.GoogleGeocode;
                    break;
                case eServer.GooglePois:
                    portal = new GooglePlaces();
                    searchwhere = eSearchWhere.GooglePlaces;
                    break;
                case eServer.Wikidata:
                    portal = new Wikidata();
                    searchwhere = eSearchWhere.Wikidata;
                    break;
            }

            return portal;
        }


        /// <returns>okay</returns>
        public static async Task<bool> DownloadFullData(IMarkEx markex, ViewModel viewmodel, ReportProgressDelegate reportaction)
        {
            // Starts as true, so a mark that needs no download returns true without doing
            // anything. That covers a flag not exactly equal to NeedsFullDataDownloaded or an
            // empty Source.
            var ok = true;

            try
            {
                if (markex.Mark.Flags == (int)Mark.eFlagTypes.NeedsFullDataDownloaded && !string.IsNullOrEmpty(markex.Mark.Source))
                {
                    //can already exist?
                    var findthis = viewmodel.FindFirstMark(markex.Mark.Name, markex.Datatype);
                    if (findthis != null)
                    {
                        // The stored mark replaces the listed one, and no download takes place.
                        markex.Mark = findthis;
                        markex.Viewmodel = viewmodel;
                        return true;
                    }

                    // reportaction is called with no null check, so callers must always pass a
                    // delegate.
                    reportaction(AppResources.MessageDownloadFull + "\n" + markex.Mark.Name, eReportStatus.Busy);

                    var result = await HelperWeb.DownloadAsyncResult(markex.Mark.Source, HelperWeb.eWhat.text);
                    if (result.IsOk)
                    {
                        markex.Viewmodel = viewmodel;
                        // The Viewmodel is attached and a default category set before parsing, so
                        // the parser fills a mark already tied to this database.
                        markex.Viewmodel.SetDefaultCategorieIfNull(markex.Mark);

                        ok = FullDataDownloaded(markex, result.ResultAsString, reportaction);

                    }
                    else
                    {
                        reportaction(result.ErrorMessage, eReportStatus.Error);
                        ok = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported through the delegate and also make the result false.
                reportaction("DownloadFullData: " + ex.Message, eReportStatus.Error);
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// A silent variant: it ignores the parsers' error strings and reports nothing. For GPSies
        /// it clears Source and Flags again after the parser has run.
        /// </summary>
        public static void FullDataDownloaded(IMarkEx markex, string data)
        {
            if (markex.Mark.Source.ToLower().Contains("gpsies.com"))
            {
                GPSies.FullDataDownloaded(markex, data);
                markex.Mark.Source = null;           // all geometrie data is in db
                markex.Mark.Flags = 0;
            }
            else if (markex.Mark.Source.ToLower().Contains("tourenfahrer.de"))
            {
                // markex as RouteEx yields null for any mark that is not a RouteEx.
                EasyRoutes.FullDataDownloaded(markex as RouteEx, data);
            }
        }

        public static bool FullDataDownloaded(IMarkEx markex, string data, ReportProgressDelegate reportaction)
        {
            string error = null;

            // The host is found by a case-insensitive substring test on Source, which must not be
            // null here.
            if (markex.Mark.Source.ToLower().Contains("gpsies.com"))
            {
                error = GPSies.FullDataDownloaded(markex, data);
            }
            else if (markex.Mark.Source.ToLower().Contains("tourenfahrer.de"))
            {
                error = EasyRoutes.FullDataDownloaded(markex as RouteEx, data);
            }

            // A Source matching neither host leaves error null, so it is reported as Done and
            // returns true.
            if (String.IsNullOrEmpty(error))
            {
                reportaction("", eReportStatus.Done);
                return true;
            }

            reportaction(error, eReportStatus.Error);
            return false;
        }
    }

}
