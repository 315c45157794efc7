/*
 * Online search portal contract, plus the enums that configure searches: fields and databases to
 * search, sources on the map page, mode, region, backend, sort order, and two POI group lists.
 */
using LanraVia.Geo;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    public interface IOnlinePortal
    {
        Task<SearchResults> Search(SearchJob search);

        string Description { get; }

        List<Category> Categories { get; }
    }

    /// <summary>
    /// Field bits combine by OR, e.g. Name | Info = 3.
    /// </summary>
    [Flags]
    public enum eSearchDbFieldsFlags
    {
        Name = 0x0001,
        Info = 0x0002,
        SqlWhere = 0x0004,
        Style = 0x0008,
        Ways = 0x0010,
        NoOnlinemaps = 0x0020,
        /// <summary>
        /// None is 0, so HasFlag(None) is true for any value.
        /// </summary>
        None = 0,
    }

    [Flags]
    public enum eSearchInWhichDbs
    {
        Destinations = 0x0001,
        Favourites = 0x0002,
        Wps = 0x0004,
        Tracks = 0x0008,
        Routes = 0x0010,
        Maps = 0x0020,
        Qmvs = 0x0040,
        Categories = 0x0080,
        Projects = 0x0100,
        Dbs = 0x0200,
        Drawings = 0x0400,
        Photos = 0x0800,
        /// <summary>
        /// All is 4 + 8 + 16 + 32 + 64 = 124. It leaves out Destinations, Favourites, Categories,
        /// Projects, Dbs, Drawings, Photos and Tables.
        /// </summary>
        All = Wps | Tracks | Routes | Maps | Qmvs,
        Tables = 0x1000,
    }

    [Flags]
    public enum eSearchInWhichDbsMappage
    {
        CurrentMap = 1,
        LocalDbs = 2,
        OnlinePortal = 4,
        /// <summary>
        /// All equals 1 | 2 | 4 = 7.
        /// </summary>
        All = CurrentMap | LocalDbs | OnlinePortal
    }

    public enum eSearchMode
    {
        Address,
        Database,
        Map,
        Portal
    }

    public enum eSearchRegion
    {
        World,
        RadiusAroundMapCursor,
        RadiusAroundMyLocation,
        RadiusAroundMapCenter,
        CurrentMapDetail,
    }

    public enum eSearchWhere
    {
        /// <summary>
        /// Only the first member is set explicitly; the rest count up from it. So None is 14, and
        /// an unassigned value means the first member, not None.
        /// </summary>
        Nominatim = 0,
        NominatimReverse,
        OsmOverpass,
        Database,
        GPSies,
        easyROUTES,
        HERE,
        GeoNamesOrg,
        Cyterix,
        What3WordsForward,
        What3WordsReverse,
        GoogleGeocode,
        TourenfahrerDB,
        OpenWeatherMapOrg,
        None,
        GooglePlaces,
        Wikidata
    }

    /// <summary>
    /// None is 0, so it is the default when no sort is set.
    /// </summary>
    public enum eSortResult
    {
        None,
        Distance,
        LastUsed,
        Rating,
        Name,
        Source,
        Scale
    }

    /// <summary>
    /// PoiGroupFirst and PoiGroupSecond are separate types. Communication is 8 in the first and 2
    /// in the second, so the two cannot be cast into each other.
    /// </summary>
    public enum PoiGroupFirst
    {
        Gastronomy,
        CultureEntertainmentArts,
        Historical,
        LeisureRecreationSports,
        Outdoor,
        Tourism,
        Accommodation,
        Finance,
        Communication,
        MiscellaneousPublicServices,
        Transportation,
        Nature,
        GovernmentalInstitutions,
        ReligiousPlace,
        ShopsServices,
    }

    public enum PoiGroupSecond
    {
        Wastemanagement,
        Electricity,
        Communication,
        RoadFeatures,
        MiscellaneousHumanArtifacts,
        Places,
    }
}
