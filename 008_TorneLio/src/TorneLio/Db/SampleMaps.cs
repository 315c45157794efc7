/*
 * Seeds a catalogue of predefined tile sources, but only when the view model holds no maps yet.
 * Categories are looked up or created by name and the Map data type first. Their ids are then
 * attached to each MapItem, and each entry is stored with one SaveMap call in the order listed.
 */
using LanraVia.Declares;

namespace LanraVia.Db
{
    public class SampleMaps
    {
        public static void AddSampleMaps(ViewModel vm)
        {
            // As soon as any map exists, even one added by the user, none of the sample categories
            // or maps below are created.
            if (vm.CountMaps == 0)
            {
                // GetOrCreateCategorieId returns an id for the name, so each id can be reused by
                // every entry of that category below.
                int idOsm = vm.GetOrCreateCategorieId("OSM", EnumsConsts.eDatatypes.Map);
                int idWeather = vm.GetOrCreateCategorieId("Weather", EnumsConsts.eDatatypes.Map);
                int idGoogle = vm.GetOrCreateCategorieId("Google", EnumsConsts.eDatatypes.Map);
                vm.GetOrCreateCategorieId("Labels", EnumsConsts.eDatatypes.Map);
                int idMisc = vm.GetOrCreateCategorieId("Misc", EnumsConsts.eDatatypes.Map);

                vm.SaveMap(new MapItem { IdCat = idMisc, Name = "Stamen Watercolor", Url = "http://tile.stamen.com/watercolor/{0}/{1}/{2}.png", Info = "(c) www.stamen.com" }); 
                vm.SaveMap(new MapItem { IdCat = idMisc, Name = "Stamen Toner", Url = "http://tile.stamen.com/toner/{0}/{1}/{2}.png", Info = "(c) www.stamen.com" }); 

                // An entry with a {3} placeholder in its host also sets Params to a
                // comma-separated list, here three values. Entries without {3} leave Params unset.
                vm.SaveMap(new MapItem { IdCat = idOsm, Visible = true, Name = "OpenStreetMap", Url = "http://{3}.tile.openstreetmap.org/{0}/{1}/{2}.png", Info = "(c) www.openstreetmap.org", Params = "a,b,c" }); 
                vm.SaveMap(new MapItem { IdCat = idOsm, Name = "OSM Hike & Bike", Info = "(c) www.hikebikemap.de", Url = "http://toolserver.org/tiles/hikebike/{0}/{1}/{2}.png" }); 
                // Only this entry limits zoom, to 1 through 18, and gives a bounding box: north
                // 65, south 30, west -10, east 20.
                vm.SaveMap(new MapItem { IdCat = idOsm, Name = "Wanderreitkarte Abo", Info = "(c) www.wanderreitkarte.de", Url = "http://abo.wanderreitkarte.de/{0}/{1}/{2}.png/ticket/MY_TICKET_NO", MinZoomLevel=1, MaxZoomLevel=18, AreaNorth=65, AreaWest=-10, AreaSouth=30, AreaEast=20 }); 
                // Overlay entries set Layer to 20 and weather entries set it to 10. The base maps
                // do not set Layer at all.
                vm.SaveMap(new MapItem { IdCat = idOsm, Layer = 20, Name = "OpenSeaMap Labels", Url = "http://tiles.openseamap.org/seamark/{0}/{1}/{2}.png", Info = "(c) www.openseamap.org", MinZoomLevel = 7, MaxZoomLevel = 18 }); 

                // The flag enum value is cast to int because Flags is assigned an int. Each
                // weather entry carries this flag.
                vm.SaveMap(new MapItem { IdCat = idWeather, Layer = 10, Name = "OpenWeather, Clouds, Rain", Info = "(c) www.openweathermap.org", Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Url = "http://tile.openweathermap.org/map/precipitation/{0}/{1}/{2}.png" }); 
                vm.SaveMap(new MapItem { IdCat = idWeather, Layer = 10, Name = "OpenWeather, Wind", Info = "(c) www.openweathermap.org", Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Url = "http://tile.openweathermap.org/map/wind/{0}/{1}/{2}.png" }); 
                vm.SaveMap(new MapItem { IdCat = idWeather, Layer = 10, Name = "OpenWeather, Temp.", Info = "(c) www.openweathermap.org", Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Url = "http://tile.openweathermap.org/map/temp/{0}/{1}/{2}.png" }); 
                vm.SaveMap(new MapItem { IdCat = idWeather, Layer = 10, Name = "OpenWeather, Snow", Info = "(c) www.openweathermap.org", Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Url = "http://tile.openweathermap.org/map/snow/{0}/{1}/{2}.png" }); 

                // The query string names the placeholders: {0} is z, {1} is x and {2} is y. This
                // matches the {0}/{1}/{2} path order of the other URLs. {3} sits in the host, with
                // Params listing 1 to 4.
                vm.SaveMap(new MapItem { IdCat = idGoogle, Layer = 20, Name = "Google StreetOverlay", Url = "http://mt{3}.google.com/vt/lyrs=h&z={0}&x={1}&y={2}", Info = "(c) www.google.com", Params = "1,2,3,4"    }); 
                vm.SaveMap(new MapItem { IdCat = idGoogle, Layer = 20, Name = "Google WaterOverlay", Url = "http://mt{3}.google.com/vt/lyrs=r&z={0}&x={1}&y={2}", Info = "(c) www.google.com", Params = "1,2,3,4" }); 
                vm.SaveMap(new MapItem { IdCat = idGoogle, Name = "Google Satellite", Url = "http://mt{3}.google.com/vt/lyrs=s&z={0}&x={1}&y={2}", Info = "(c) www.google.com", Params = "1,2,3,4" }); 
                vm.SaveMap(new MapItem { IdCat = idGoogle, Name = "Google Terrain", Url = "http://mt{3}.google.com/vt/lyrs=t&z={0}&x={1}&y={2}", Info = "(c) www.google.com", Params = "1,2,3,4" }); 
                vm.SaveMap(new MapItem { IdCat = idGoogle, Name = "Google Street", Url = "http://mt{3}.google.com/vt/lyrs=m&z={0}&x={1}&y={2}", Info = "(c) www.google.com", Params = "1,2,3,4" }); 
            }

        }

    }
}
