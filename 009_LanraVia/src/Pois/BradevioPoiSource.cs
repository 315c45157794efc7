/*
 * Supplies the POI layer of an offline Bradevio map: the database view model, the
 * group-to-category-name table, the category list with default visibility, list icons from the
 * render theme, and the SQL pieces for listing POIs. PoiManager.Create builds it, sets
 * RenderthemeEx, then reads PoiCategories to seed the map's visible categories when none are
 * stored. Both tables are built lazily on first read and kept for the life of the instance. The
 * view model is shared with any other source opened on the same path string.
 */
using LanraVia.Db;
using LanraVia.Portal;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;

namespace LanraVia.Pois
{
    /// <summary>
    /// POI source for Bradevio databases, whose groups are matched by category names rather than tag
    /// fragments.
    /// </summary>
    public class BradevioPoiSource : IPoiSource
    {
        MapItem _map;
        /// <summary>
        /// The view model comes from PoiManager's per-path cache, so a second source on the same
        /// file reuses the first one's connection instead of opening another.
        /// </summary>
        public BradevioPoiSource(MapItem map,string file)
        {
            Viewmodel = PoiManager.GetOrCreatePoiDb(file);
            _map = map;
        }
        /// <summary>
        /// Set by PoiManager.Create through an object initializer right after construction; it is
        /// null there when no theme was passed, and GetListIcon depends on it.
        /// </summary>
        public RenderThemeEx RenderthemeEx { get; set; }
        Dictionary<PoiGroup, string> _poiGroupKeys;
        /// <summary>
        /// Each value is a category name used exactly as written: the lowercase fuel and the
        /// trailing underscore in Places_ are part of the value, so editing one changes what that
        /// group matches. Dictionary.Add throws on a repeated group, so each group may appear only
        /// once.
        /// </summary>
        public Dictionary<PoiGroup, string> PoiGroupKeys
        {
            get
            {
                if (_poiGroupKeys == null)
                {
                    // Unlike the Cyterix source there are no All, None or AllOthers entries, so
                    // callers asking for those groups find no key here.
                    _poiGroupKeys = new Dictionary<PoiGroup, string>();

                    _poiGroupKeys.Add(PoiGroup.Activity, "Activity");
                    _poiGroupKeys.Add(PoiGroup.Attraction, "Attraction");
                    _poiGroupKeys.Add(PoiGroup.Petrol, "fuel");
                    _poiGroupKeys.Add(PoiGroup.AutoServices, "Auto Services");
                    _poiGroupKeys.Add(PoiGroup.Camping, "Camping");
                    _poiGroupKeys.Add(PoiGroup.CivilInfrastructure, "Civil Infrastructure");
                    _poiGroupKeys.Add(PoiGroup.CommercialIndustrial, "Commercial & Industrial");
                    _poiGroupKeys.Add(PoiGroup.EmergencyServices, "Emergency Services");
                    _poiGroupKeys.Add(PoiGroup.Entertainment, "Entertainment");
                    _poiGroupKeys.Add(PoiGroup.FoodDrink, "Food & Drink");
                    _poiGroupKeys.Add(PoiGroup.LandMark, "Land Mark");
                    _poiGroupKeys.Add(PoiGroup.Lodging, "Lodging");
                    _poiGroupKeys.Add(PoiGroup.LodgingInfrastructure, "Lodging Infrastructure");
                    _poiGroupKeys.Add(PoiGroup.Money, "Money");
                    _poiGroupKeys.Add(PoiGroup.Places, "Places_");
                    _poiGroupKeys.Add(PoiGroup.ProtectedAreas, "Protected Areas");
                    _poiGroupKeys.Add(PoiGroup.RoadMarker, "Road Marker");
                    _poiGroupKeys.Add(PoiGroup.ScenicRoutes, "Scenic Routes");
                    _poiGroupKeys.Add(PoiGroup.Services, "Services");
                    _poiGroupKeys.Add(PoiGroup.Shopping, "Shopping");
                    _poiGroupKeys.Add(PoiGroup.SpecialistServices, "Specialist Services");
                    _poiGroupKeys.Add(PoiGroup.TouristInformation, "Tourist Information");
                    _poiGroupKeys.Add(PoiGroup.PublicTransport, "Transportation");
                }
                return _poiGroupKeys;
            }
        }
        List<Category> _cats;
        /// <summary>
        /// Holds the same groups as PoiGroupKeys, in the same order, each paired with a .png image
        /// name and a default-visible flag. PoiManager.Create reads the flags only when the map has
        /// no stored visible categories.
        /// </summary>
        public List<Category> PoiCategories
        {
            get
            {
                if (_cats == null)
                {
                    // Every Bradevio category is visible by default, so the fallback to the first
                    // category in PoiManager.Create never triggers for this source.
                    _cats = new List<Category>();

                    _cats.Add(new Category(PoiGroup.Activity, "activet_medium_2.png", true));
                    _cats.Add(new Category(PoiGroup.Attraction, "attract_medium_4.png", true));
                    _cats.Add(new Category(PoiGroup.Petrol, "petrol_medium.png", true));
                    _cats.Add(new Category(PoiGroup.AutoServices, "auto_service_medium_1.png", true));
                    _cats.Add(new Category(PoiGroup.Camping, "camp_medium.png", true));
                    _cats.Add(new Category(PoiGroup.CivilInfrastructure, "govermbuild_medium_2.png", true));
                    _cats.Add(new Category(PoiGroup.CommercialIndustrial, "mine_medium_2.png", true));
                    _cats.Add(new Category(PoiGroup.EmergencyServices, "emergency_medium_1.png", true));
                    _cats.Add(new Category(PoiGroup.Entertainment, "entertain_medium_2.png", true));
                    _cats.Add(new Category(PoiGroup.FoodDrink, "food_medium_2.png", true));
                    _cats.Add(new Category(PoiGroup.LandMark, "landmark_med_1.png", true));
                    _cats.Add(new Category(PoiGroup.Lodging, "bed_medium_9.png", true));
                    _cats.Add(new Category(PoiGroup.LodgingInfrastructure, "ablution_medium.png", true));
                    _cats.Add(new Category(PoiGroup.Money, "money_medium_2.png", true));
                    _cats.Add(new Category(PoiGroup.Places, "city_medium.png", true));
                    _cats.Add(new Category(PoiGroup.ProtectedAreas, "protect_medium_2.png", true));
                    _cats.Add(new Category(PoiGroup.RoadMarker, "road_marker_medium_1.png", true));
                    _cats.Add(new Category(PoiGroup.ScenicRoutes, "mount_pass_medium_3.png", true));
                    _cats.Add(new Category(PoiGroup.Services, "services_medium_1.png", true));
                    _cats.Add(new Category(PoiGroup.Shopping, "shop_medium_11.png", true));
                    _cats.Add(new Category(PoiGroup.SpecialistServices, "specservice_medium_3.png", true));
                    _cats.Add(new Category(PoiGroup.TouristInformation, "info_medium_2.png", true));
                    _cats.Add(new Category(PoiGroup.PublicTransport, "transprt_medium_3.png", true));

                }
                return _cats;
            }
        }

        /// <summary>
        /// Unlike the Cyterix source, the icon object comes straight from the theme with no cache and
        /// no size; a null theme fails here.
        /// </summary>
        public object GetListIcon(string iconname)
        {
            return RenderthemeEx.GetStyleIconPoi(iconname);
        }

        /// <summary>
        /// Set once in the constructor; the private setter keeps callers from replacing the
        /// database behind the source.
        /// </summary>
        public ViewModel Viewmodel { get; private set; }
        /// <summary>
        /// Returns the mark unchanged, the same as the Cyterix source does.
        /// </summary>
        public IMark ToWp(IMark poimark)
        {
            return poimark;
        }
        /// <summary>
        /// Same query shape as the Cyterix source: quotes in the filter are doubled, and an empty
        /// filter adds no WHERE clause.
        /// </summary>
        public void GetQueryParams(string filter, out string tablename, out string where, out string sql)
        {
            // The WHERE text is handed back on its own and is not appended to sql, so the caller
            // has to combine the two.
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
