/*
 * Supplies the POI layer of an offline Cyterix map in the same shape as the Bradevio source, but
 * here each group key is a comma-separated list of tag fragments rather than one name.
 * PoiGroupKeys and PoiCategories are built lazily on first read and kept for the life of the
 * instance. PoiManager.Create reads the categories' default-visible flags to seed a map that has
 * no stored selection. List icons go through PoiHelper's shared byte-array cache, so RenderthemeEx
 * has to be set before GetListIcon is called.
 */
using LanraVia.Db;
using LanraVia.Packages;
using LanraVia.Portal;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Pois
{
    /// <summary>
    /// POI source for Cyterix databases, whose groups are matched by substrings of OSM-style tags.
    /// </summary>
    public class CyterixPoiSource : IPoiSource
    {
        MapItem _map;
        /// <summary>
        /// The view model comes from PoiManager's per-path cache, shared with any source opened on
        /// the same path string.
        /// </summary>
        public CyterixPoiSource(MapItem map, string file)
        {
            Viewmodel = PoiManager.GetOrCreatePoiDb(file);
            _map = map;
        }
        public object GetListIcon(string iconname)
        {
            // Requests size 16. PoiHelper reads the theme's Name, so a null RenderthemeEx throws
            // here, and an icon name with no POI style yields null.
            return PoiHelper.GetListIconAsByteArray(iconname, RenderthemeEx,16);
        }
        public RenderThemeEx RenderthemeEx { get; set; }
        Dictionary<PoiGroup, string> _poiGroupKeys;
        /// <summary>
        /// Fragments are plain text and some appear under more than one group: emergency is in both
        /// Health and Police. Fragments ending in = such as natural= cover a whole tag key.
        /// </summary>
        public Dictionary<PoiGroup, string> PoiGroupKeys
        {
            get
            {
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
                    _poiGroupKeys.Add(PoiGroup.Police, "police,control,emergency,customs,immigration,border,security,ranger");
                    _poiGroupKeys.Add(PoiGroup.E_Charging, "charging");
                    _poiGroupKeys.Add(PoiGroup.Natural, "natural=");
                    _poiGroupKeys.Add(PoiGroup.Amenity, "amenity=");
                    _poiGroupKeys.Add(PoiGroup.Leisure, "leisure=");
                    _poiGroupKeys.Add(PoiGroup.Tourism, "tourism=");
                    _poiGroupKeys.Add(PoiGroup.Historic, "historic=");
                    _poiGroupKeys.Add(PoiGroup.Religion, "religion=,place_of_worship,cemetery");
                    _poiGroupKeys.Add(PoiGroup.Military, "military=");
                    _poiGroupKeys.Add(PoiGroup.Places, "place=");

                    // AllOthers receives the union of every fragment added above, so it has to be
                    // built after them. A group added below this line would be missing from it.
                    // For example, it contains fuel,petrol,diesel,gas and camp,hut among the rest.
                    var all = string.Join(",", _poiGroupKeys.Values);
                    _poiGroupKeys.Add(PoiGroup.AllOthers, all);
                    // All and None carry null instead of a fragment list, so any code that splits
                    // these values has to handle null for these two groups.
                    _poiGroupKeys.Add(PoiGroup.All, null);
                    _poiGroupKeys.Add(PoiGroup.None, null);
                }
                return _poiGroupKeys;
            }
        }
        List<Category> _cats;
        public List<Category> PoiCategories
        {
            get
            {
                if (_cats == null)
                {
                    _cats = new List<Category>();
                    // Only Places, Petrol, Accommodation and Shopping start visible; they are what
                    // PoiManager.Create picks for a map without stored choices. All, Amenity and
                    // AllOthers share the osm16_poi name.
                    _cats.Add(new Category(PoiGroup.All, "osm16_poi", false));
                    _cats.Add(new Category(PoiGroup.Places, "place=town", true));
                    _cats.Add(new Category(PoiGroup.Petrol, "amenity=fuel", true));
                    _cats.Add(new Category(PoiGroup.Accommodation, "tourism=hotel", true));
                    _cats.Add(new Category(PoiGroup.Camping, "tourism=camp_site", false));
                    _cats.Add(new Category(PoiGroup.EatingDrinking, "amenity=restaurant", false));
                    _cats.Add(new Category(PoiGroup.Money, "amenity=bank", false));
                    _cats.Add(new Category(PoiGroup.Health, "amenity=hospital", false));
                    _cats.Add(new Category(PoiGroup.Religion, "amenity=place_of_worship,religion=christian", false));
                    _cats.Add(new Category(PoiGroup.Shopping, "shop=supermarket", true));
                    _cats.Add(new Category(PoiGroup.E_Charging, "amenity=charging_station", false));
                    _cats.Add(new Category(PoiGroup.PublicTransport, "amenity=bus_station", false));
                    _cats.Add(new Category(PoiGroup.Toilet, "amenity=toilets", false));
                    _cats.Add(new Category(PoiGroup.Parking, "amenity=parking", false));
                    _cats.Add(new Category(PoiGroup.Police, "amenity=police", false));
                    _cats.Add(new Category(PoiGroup.Natural, "natural=peak", false));
                    _cats.Add(new Category(PoiGroup.Amenity, "osm16_poi", false));
                    _cats.Add(new Category(PoiGroup.Leisure, "leisure=playground", false));
                    _cats.Add(new Category(PoiGroup.Tourism, "tourism=information", false));
                    _cats.Add(new Category(PoiGroup.Historic, "historic=memorial", false));
                    _cats.Add(new Category(PoiGroup.Military, "military=bunker", false));
                    _cats.Add(new Category(PoiGroup.AllOthers, "osm16_poi", false));
                }
                return _cats;
            }
        }
        public ViewModel Viewmodel { get; private set; }
        /// <summary>
        /// Cyterix POIs are already usable as waypoints, so the mark is returned as is.
        /// </summary>
        public IMark ToWp(IMark poimark)
        {
            return poimark;
        }

        /// <summary>
        /// For the filter a"b, the where text becomes WHERE label LIKE "%a""b%" OR info LIKE
        /// "%a""b%". The doubled quote keeps the filter inside the string literal. An empty or null
        /// filter yields an empty string, and where is returned separately from sql.
        /// </summary>
        public void GetQueryParams(string filter, out string tablename, out string where, out string sql)
        {
            tablename = "Pois";
            where = !string.IsNullOrEmpty(filter) ? string.Format(" WHERE label {0} OR info {0}", "LIKE \"%" + filter.Replace("\"", "\"\"") + "%\"") : "";
            sql = "SELECT label as Name, info, lat, lon, tags FROM " + tablename + " INNER JOIN styles ON styles.Id=pois.styleid";
        }
        public string GetMapQuery(string categorielistcomma, object[] args)
        {
            throw new NotImplementedException();
        }
    }
}
