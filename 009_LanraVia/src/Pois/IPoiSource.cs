/*
 * A point of interest record, and a source that maps POI groups to keys, lists categories,
 * converts a POI mark to a waypoint, and builds SQL query parts.
 */
using System.Collections.Generic;
using LanraVia.Db;
using LanraVia.Portal;
using System;
using LanraVia.Cyterix;

namespace LanraVia.Pois
{
    public interface IPoi
    {
        long Id { get; set; }

        string Label { get; set; }

        string Info { get; set; }

        /// <summary>
        /// A list of pairs, unlike a dictionary, can hold the same key more than once.
        /// </summary>
        List<Tuple<string, string>> Tags { get; set; }

        /// <summary>
        /// Coordinates are float, which keeps about seven significant digits.
        /// </summary>
        float Lat { get; set; }

        float Lon { get; set; }

        int StyleId { get; set; }

        int CategoryId { get; set; }
    }

    public interface IPoiSource
    {
        Dictionary<PoiGroup, string> PoiGroupKeys { get; }

        List<Category> PoiCategories { get; }

        IMark ToWp(IMark poimark);

        ViewModel Viewmodel { get; }

        object GetListIcon(string iconname);

        RenderThemeEx RenderthemeEx { get; set; }
        /// <summary>
        /// Returns the table name, where clause and full SQL through out parameters.
        /// </summary>
        void GetQueryParams(string filter, out string tablename, out string where, out string sql);
        string GetMapQuery(string categorielistcomma, object[] args);
    }
}
