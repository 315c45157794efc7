/*
 * Supplies point-of-interest grouping data for one map. PoiGroupKeys maps each PoiGroup to a
 * comma-separated list of search words or tag prefixes. PoiCategories asks the search server
 * picked by the map's Source for its categories. GetListIcon draws a list icon at size 16 from the
 * theme set in RenderthemeEx. Both lists are built on first read and then kept in fields for the
 * life of the object, so the map given to the constructor fixes the categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;
using LanraVia.Portal;
using LanraVia.Cyterix;

namespace LanraVia.Pois
{
    public class OnlinePoisPoiSource : IPoiSource
    {
        private MapItem _map;
        /// <summary>
        /// Caches for PoiGroupKeys and PoiCategories (this field and the next). Null means not
        /// built yet; once set, they are never rebuilt.
        /// </summary>
        private Dictionary<PoiGroup, string> _poiGroupKeys;
        private List<Category> _cats;

        public OnlinePoisPoiSource(MapItem map)
        {
            _map = map;
        }

        public RenderThemeEx RenderthemeEx { get; set; }
        public Dictionary<PoiGroup, string> PoiGroupKeys
        {
            get
            {
                // Built once, and the same dictionary is returned on every later read, so a caller
                // that changes it changes it for all later callers. Add throws on a repeated key,
                // so each PoiGroup may appear here only once.
                if (_poiGroupKeys == null)
                {
                    _poiGroupKeys = new Dictionary<PoiGroup, string>();
                    _poiGroupKeys.Add(PoiGroup.Petrol, "fuel,petrol,diesel,gas");
                    _poiGroupKeys.Add(PoiGroup.Camping, "camp,hut");
                    _poiGroupKeys.Add(PoiGroup.Accommodation, "hotel,hostel,motel,lodge,ressort,resort,guest,chalet,bed,breakfast");
                    _poiGroupKeys.Add(PoiGroup.Health, "hospital,pharma,emergency,rescue,doctor,medical,clinic,dentist");
                    _poiGroupKeys.Add(PoiGroup.Money, "bank,atm,bureau_de_change");
                    _poiGroupKeys.Add(PoiGroup.EatingDrinking, "restaurant,bistro,food,cafe,coffee,amenity=bar,drinking,biergarten,amenity=pub");
                    _poiGroupKeys.Add(PoiGroup.PublicTransport, "railway,aerodrome,airport,bus_stop,bus_station,tram_stop,light_rail,tram,subway,ferry_terminal");
                    _poiGroupKeys.Add(PoiGroup.Shopping, "shop,grocery,bakery,butchery");
                    _poiGroupKeys.Add(PoiGroup.Toilet, "ablutions,abattoir,wc,toilet");
                    _poiGroupKeys.Add(PoiGroup.Parking, "parking");
                    // The word emergency is also in the Health list, so it belongs to two groups.
                    _poiGroupKeys.Add(PoiGroup.Police, "police,control,emergency,customs,immigration,border,security,ranger");
                    _poiGroupKeys.Add(PoiGroup.E_Charging, "charging");

                    #region ---------- OSM-Carto
                    // These entries hold tag prefixes ending in '=', unlike the plain words above.
                    _poiGroupKeys.Add(PoiGroup.Natural, "natural=");
                    _poiGroupKeys.Add(PoiGroup.Amenity, "amenity=");
                    _poiGroupKeys.Add(PoiGroup.Leisure, "leisure=");
                    _poiGroupKeys.Add(PoiGroup.Tourism, "tourism=");
                    _poiGroupKeys.Add(PoiGroup.Historic, "historic=");
                    _poiGroupKeys.Add(PoiGroup.Religion, "religion=,place_of_worship,cemetery");
                    _poiGroupKeys.Add(PoiGroup.Military, "military=");

                    _poiGroupKeys.Add(PoiGroup.Places, "place=");

                    // Must run before All and None are added. It joins the twenty lists stored so
                    // far in the dictionary's enumeration order, so AllOthers starts
                    // "fuel,petrol,diesel,gas,camp,hut,...". Adding the null entries first would
                    // make String.Join insert empty items.
                    var keys = String.Join(",", _poiGroupKeys.Values);
                    _poiGroupKeys.Add(PoiGroup.AllOthers, keys);

                    // All and None carry no key list, so looking up either returns null.
                    _poiGroupKeys.Add(PoiGroup.All, null);
                    _poiGroupKeys.Add(PoiGroup.None, null);
                    #endregion
                }
                return _poiGroupKeys;
            }
        }

        public List<Category> PoiCategories
        {
            get
            {
            if (_cats == null)
            {
                eSearchWhere where;
                // Source must parse as an eSearchWhere member name or number. A null or unknown
                // Source gives an empty list, which is cached like a real one.
                if (Enum.TryParse(_map.Source, out where))
                {
                    var server = MultiSearch.CreateServer(new SearchJob(where));
                    // Categories without an icon are dropped, so this list can be shorter than the
                    // server's.
                    _cats = server.Categories.Where(c => !string.IsNullOrEmpty(c.Icon)).ToList();
                }    
                else
                {
                    _cats = new List<Category>();
                }
            }
            return _cats;
        }
        }

        public object GetListIcon(string iconname)
        {
            return PoiHelper.GetListIconAsByteArray(iconname, RenderthemeEx, 16);
        }

        public ViewModel Viewmodel { get; }

        public IMark ToWp(IMark poimark)
        {
            throw new NotImplementedException();
        }

        public void GetQueryParams(string filter, out string tablename, out string where, out string sql)
        {
            throw new NotImplementedException();
        }

        public string GetMapQuery(string categorielistcomma, object[] args)
        {
            throw new NotImplementedException();
        }
    }
}
