/*
 * Seeds and upgrades the database's list of online tile maps and point-of-interest sources, using
 * a "version" number stored in Meta so that each batch of entries is added only once.
 * CheckCreateContent creates the Meta and MapItem tables for a new database, reads the version,
 * and then runs numbered steps in ascending order. Each step saves its entries through the
 * ViewModel, grouped into named categories, and raises the version. Steps 3 to 6 run only when
 * PlatformDependant.IsLanraVia is true. At the end the new version is written back, and for an
 * existing database a text listing the logged additions is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Db
{
    public class OnlineMapsPois
    {
        /// <summary>
        /// didntexistbefore must be true only for a database that was just created, because it
        /// decides both whether tables are made and whether addeditems gets filled. addeditems
        /// stays null when nothing logged was added or when the database is new.
        /// </summary>
        public static void CheckCreateContent(ViewModel vm, bool didntexistbefore, out string addeditems)
        {
            // On a fresh database the tables must exist before Meta.GetValue and SaveMap are
            // called below.
            if (didntexistbefore)
            {
                vm.CreateTable<Meta>();
                vm.CreateTable<MapItem>();
            }

            // A missing or non-numeric value fails to parse and leaves version at 0, so every step
            // below runs. int.TryParse also returns false for null.
            int.TryParse(Meta.GetValue(vm, "version"), out var version);

            // doSave records whether any step ran, so the Meta row is written only when something
            // changed.
            var doSave = false;
            var log = new List<string>();

            // The out parameter must be assigned on every path, and null means there is nothing to
            // report.
            addeditems = null;

            // 1
            var CURRV = 1;
            // Each step follows the same pattern: compare with its own number, add its entries,
            // then set version to that number. A stored 0 runs this block and a stored 1 or higher
            // skips it. Steps must stay in ascending order, because a step placed after a higher
            // one would find version already raised and be skipped.
            if (version < CURRV)
            {
                // Categories are looked up by name, so later steps that pass the same name, such
                // as "OSM", "Google" or "Misc", add to the category created here instead of making
                // a second one.
                var id = vm.GetOrCreateCategorieId("Bing", EnumsConsts.eDatatypes.Map);
                // In the URL templates {0}, {1} and {2} are zoom, x and y, as the Google entries
                // show with z={0}&x={1}&y={2}. {3} sits in the host name, and Params lists the
                // values that go with that slot, here 0 to 3. Traffic gets the
                // MapNeedsRegularyRefresh flag, like the weather layers further down.
                vm.SaveMap(new MapItem { IdCat = id, Layer = 10, Name = "Bing " + Localization.AppResources.MapDisplayTraffic, Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Url = "http://t{3}.tiles.virtualearth.net/tiles/dp/content?p=tf&a={4}", Info = "(c) www.bing.com", Params = "0,1,2,3" });
                // HelperX.IsGerman is read once while seeding, so the mkt parameter in the stored
                // URL is fixed to the language active at that moment.
                vm.SaveMap(new MapItem { IdCat = id, Layer = 0, Name = "Bing Hybrid", Url = HelperX.IsGerman ? "http://ak.dynamic.t{3}.tiles.virtualearth.net/comp/ch/{4}?mkt=de&it=A,G,L,LA&shading=hill&og=123&n=z" : "http://ak.dynamic.t{3}.tiles.virtualearth.net/comp/ch/{4}?mkt=en&it=A,G,L,LA&shading=hill&og=123&n=z", Info = "(c) www.bing.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = id, Layer = 0, Name = "Bing Sat", Url = HelperX.IsGerman ? "http://ak.dynamic.t{3}.tiles.virtualearth.net/comp/ch/{4}?mkt=de&it=A&shading=hill&og=123&n=z" : "http://ak.dynamic.t{3}.tiles.virtualearth.net/comp/ch/{4}?mkt=en&it=A&shading=hill&og=123&n=z", Info = "(c) www.bing.com", Params = "0,1,2,3" });

                var idosm = vm.GetOrCreateCategorieId("OSM", EnumsConsts.eDatatypes.Map);
                // The OSM hosts take the letters a, b and c in the {3} slot instead of digits.
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "OpenStreetMap 'Mapnik'", Url = "http://{3}.tile.openstreetmap.org/{0}/{1}/{2}.png", Info = "(c) www.openstreetmap.org", Params = "a,b,c" });
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "OpenStreetMap 'Deutscher Stil'", Url = "http://{3}.tile.openstreetmap.de/tiles/osmde/{0}/{1}/{2}.png", Info = "(c) www.openstreetmap.org", Params = "a,b,c" });
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "OpenTopoMap", Url = "http://{3}.tile.opentopomap.org/{0}/{1}/{2}.png", Info = "(c) www.opentopomap.org", Params = "a,b,c" });
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "OpenCycleMap Free", Url = "http://{3}.tile.opencyclemap.org/cycle/{0}/{1}/{2}.png", Info = "(c) www.opencyclemap.org", Params = "a,b,c" });
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "OpenCycleMap Payed", Url = "https://tile.thunderforest.com/cycle/{0}/{1}/{2}.png?apikey=YOUR_KEY_HERE", Info = "Apply for you key here:  http://www.thunderforest.com/pricing/" + Environment.NewLine + "then enter the key in Url on the Map-tab replacing 'YOUR_KEY_HERE' " });
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "OSM Humanitarian", Url = "http://tile-{3}.openstreetmap.fr/hot/{0}/{1}/{2}.png", Info = "(c) www.opentopomap.org", Params = "a,b,c" });
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "OSM Hike & Bike", Info = "(c) www.hikebikemap.de", Url = "http://toolserver.org/tiles/hikebike/{0}/{1}/{2}.png" });
                // The Area fields form a latitude/longitude box in degrees, here 30 to 65 north
                // and 10 west to 20 east, with zoom limited to 1 to 18. Info texts that start with
                // <html> carry links built by HelperX.HtmlLink.
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "Wanderreitkarte Abo", Info = "<html>Um die sehr schöne und informative Wanderreitkarte zu nutzen, müssen Sie zuerst ein Abonemment abschliessen und die Ticket-Nr. in der Url eintragen.\nBitte besuchen Sie die Website von Wanderreitkarte für weitere Information zur Karte und zum Abo:\n\n" + HelperX.HtmlLink("http://www.wanderreitkarte.de") + "\n</html>", Url = "http://abo.wanderreitkarte.de/{0}/{1}/{2}.png/ticket/MY_TICKET_NO", MinZoomLevel = 1, MaxZoomLevel = 18, AreaNorth = 65, AreaWest = -10, AreaSouth = 30, AreaEast = 20 });
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "Wanderreitkarte Free", Info = "<html>Dies ist die freie Wanderreitkarte mit Beschrankungen beim Download\nBitte besuchen Sie die Website von Wanderreitkarte für weitere Information zur Karte und zum Abo:\n\n" + HelperX.HtmlLink("http://www.wanderreitkarte.de") + "\n</html>", Url = "http://topo.wanderreitkarte.de/topo/{0}/{1}/{2}.png", MinZoomLevel = 1, MaxZoomLevel = 18, AreaNorth = 65, AreaWest = -10, AreaSouth = 30, AreaEast = 20 });

                vm.SaveMap(new MapItem { IdCat = idosm, Name = "ÖPNV Karte", Info = "<html>(c) " + HelperX.HtmlLink("http://öpnvkarte.de/") + "\n</html>", Url = "http://tile.memomaps.de/tilegen/{0}/{1}/{2}.png" });
                vm.SaveMap(new MapItem { IdCat = idosm, Name = "Mapy.cz 'Basemap/Zakladni'", Url = "https://mapserver.mapy.cz/base-m/{0}-{1}-{2}", Info = "(c) Mapy.cz, OpenStreetMap.com" });
                vm.SaveMap(new MapItem { IdCat = idosm, Layer = 20, Name = "OpenSeaMap Labels", Url = "http://tiles.openseamap.org/seamark/{0}/{1}/{2}.png", Info = "(c) www.openseamap.org", MinZoomLevel = 7, MaxZoomLevel = 18 });

                // This category name comes from localized resources, so the stored name depends on
                // the UI language at seeding time.
                var idweather = vm.GetOrCreateCategorieId(Localization.AppResources.TextWeather, EnumsConsts.eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idweather, Layer = 10, Name = "OpenWeather, Clouds, Rain", Info = "(c) www.openweathermap.org", Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Url = "http://tile.openweathermap.org/map/precipitation/{0}/{1}/{2}.png" });
                vm.SaveMap(new MapItem { IdCat = idweather, Layer = 10, Name = "OpenWeather, Wind", Info = "(c) www.openweathermap.org", Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Url = "http://tile.openweathermap.org/map/wind/{0}/{1}/{2}.png" });
                vm.SaveMap(new MapItem { IdCat = idweather, Layer = 10, Name = "OpenWeather, Temp.", Info = "(c) www.openweathermap.org", Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Url = "http://tile.openweathermap.org/map/temp/{0}/{1}/{2}.png" });
                vm.SaveMap(new MapItem { IdCat = idweather, Layer = 10, Name = "OpenWeather, Snow", Info = "(c) www.openweathermap.org", Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Url = "http://tile.openweathermap.org/map/snow/{0}/{1}/{2}.png" });

                var idg = vm.GetOrCreateCategorieId("Google", EnumsConsts.eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idg, Name = "Google Satellite", Url = "http://mt{3}.google.com/vt/lyrs=s&z={0}&x={1}&y={2}", Info = "(c) www.google.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idg, Name = "Google Street", Url = "http://mt{3}.google.com/vt/lyrs=m&z={0}&x={1}&y={2}&hl={5}", Info = "(c) www.google.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idg, Layer = 20, Name = "Google Water Overlay", Url = "http://mt{3}.google.com/vt/lyrs=r&z={0}&x={1}&y={2}&hl={5}", Info = "(c) www.google.com", Params = "0,1,2,3" });

                vm.SaveMap(new MapItem { IdCat = idg, Name = "Google Terrain Street", Url = "http://mt{3}.google.com/vt/lyrs=p&z={0}&x={1}&y={2}&hl={5}", Info = "(c) www.google.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idg, Layer = 20, Name = "Google Street Overlay", Url = "http://mt{3}.google.com/vt/lyrs=h&z={0}&x={1}&y={2}&hl={5}", Info = "(c) www.google.com", Params = "0,1,2,3" });

                var idmisc = vm.GetOrCreateCategorieId("Misc", EnumsConsts.eDatatypes.Map);
                // This template puts {2} before {1}, giving zoom/y/x instead of the zoom/x/y used
                // above. The USGS, TopPlusOpen and Basemap.at entries use the same order, so keep
                // it when editing them.
                vm.SaveMap(new MapItem { IdCat = idmisc, Name = "World Shaded Relief", Url = "http://server.arcgisonline.com/ArcGIS/rest/services/World_Shaded_Relief/MapServer/tile/{0}/{2}/{1}.jpg", MinZoomLevel = 0, MaxZoomLevel = 12, Info = "(c) Esri, www.arcgisonline.com" });
                vm.SaveMap(new MapItem { IdCat = idmisc, Name = "Stamen Watercolor", Url = "http://tile.stamen.com/watercolor/{0}/{1}/{2}.png", Info = "(c) www.stamen.com" });
                vm.SaveMap(new MapItem { IdCat = idmisc, Name = "Stamen Toner", Url = "http://tile.stamen.com/toner/{0}/{1}/{2}.png", Info = "(c) www.stamen.com" });

                var idvector = vm.GetOrCreateCategorieId("Vector tiles", EnumsConsts.eDatatypes.Map);
                // The box spans all longitudes and 85 south to 85 north, with zoom 1 to 19.
                vm.SaveMap(new MapItem { IdCat = idvector, Name = "Mapbox streets v4 vectortiles Test", Url = "https://a.tiles.mapbox.com/v4/mapbox.mapbox-streets-v7/{0}/{1}/{2}.mvt?access_token=YOUR_MAPBOX_ACCESS_TOKEN", AreaEast = 180, AreaWest = -180, AreaNorth = 85, AreaSouth = -85, MinZoomLevel = 1, MaxZoomLevel = 19 });

                var idnordamerica = vm.GetOrCreateCategorieId("North America", EnumsConsts.eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idnordamerica, Name = "USGS National Map", Url = "https://basemap.nationalmap.gov/arcgis/rest/services/USGSTopo/MapServer/tile/{0}/{2}/{1}", MinZoomLevel = 2, MaxZoomLevel = 15, Info = "(c) www.usgs.gov", AreaNorth = 70, AreaWest = -170, AreaSouth = 23, AreaEast = -50 });

                vm.SaveMap(new MapItem { IdCat = idnordamerica, Name = "US/Canada Topo 7.5'", Url = "https://caltopo.s3.amazonaws.com/topo/{0}/{1}/{2}.png", MinZoomLevel = 2, MaxZoomLevel = 15, Info = "(c) www.caltopo.com, USGS 7.5' topo maps of the US and Canada", AreaNorth = 70, AreaWest = -170, AreaSouth = 23, AreaEast = -50 });
                vm.SaveMap(new MapItem { IdCat = idnordamerica, Name = "US FSTopo 2013", Url = "https://ctusfs.s3.amazonaws.com/fstopo/{0}/{1}/{2}.png", MinZoomLevel = 2, MaxZoomLevel = 15, Info = "(c) www.caltopo.com, FSTopo 2013 maps of the US", AreaNorth = 70, AreaWest = -170, AreaSouth = 23, AreaEast = -50 });

                var idde = vm.GetOrCreateCategorieId("Topo Deutschland", EnumsConsts.eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idde, Name = "TopPlusOpen", Info = "<html>© Bundesamt für Kartographie und Geodäsie 2017, Datenquelle: " + HelperX.HtmlLink("http://sg.geodatenzentrum.de/web_public/Datenquellen_TopPlus_Open.pdf") + "</html>", Url = "http://sgx.geodatenzentrum.de/wmts_topplus_web_open/tile/1.0.0/web/default/WEBMERCATOR/{0}/{2}/{1}.png" });
                vm.SaveMap(new MapItem { IdCat = idde, Name = "TopPlusOpen Grau", Info = "<html>© Bundesamt für Kartographie und Geodäsie 2017, Datenquelle: " + HelperX.HtmlLink("http://sg.geodatenzentrum.de/web_public/Datenquellen_TopPlus_Open.pdf") + "</html>", Url = "http://sgx.geodatenzentrum.de/wmts_topplus_web_open/tile/1.0.0/web_grau/default/WEBMERCATOR/{0}/{2}/{1}.png" });

                var idat = vm.GetOrCreateCategorieId("Basemap Austria", EnumsConsts.eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idat, Name = "Basemap.at Standard", Info = "<html>Datenquelle: " + HelperX.HtmlLink("http://basemap.at/") + "</html>", Url = "http://maps1.wien.gv.at/basemap/geolandbasemap/normal/google3857/{0}/{2}/{1}.png", MinZoomLevel = 6, MaxZoomLevel = 18, AreaNorth = 50, AreaWest = 9, AreaSouth = 46, AreaEast = 18 });
                vm.SaveMap(new MapItem { IdCat = idat, Name = "Basemap.at Ortho30", Info = "<html>Datenquelle: " + HelperX.HtmlLink("http://basemap.at/") + "</html>", Url = "http://maps1.wien.gv.at/basemap/bmaporthofoto30cm/normal/google3857/{0}/{2}/{1}.jpg", MinZoomLevel = 6, MaxZoomLevel = 18, AreaNorth = 50, AreaWest = 9, AreaSouth = 46, AreaEast = 18 });
                vm.SaveMap(new MapItem { IdCat = idat, Name = "Basemap.at Grau", Info = "<html>Datenquelle: " + HelperX.HtmlLink("http://basemap.at/") + "</html>", Url = "http://maps1.wien.gv.at/basemap/bmapgrau/normal/google3857/{0}/{2}/{1}.png", MinZoomLevel = 6, MaxZoomLevel = 18, AreaNorth = 50, AreaWest = 9, AreaSouth = 46, AreaEast = 18 });

                // version is set only after all entries of the step are saved, so an exception
                // inside the step leaves the old number and the step runs again on the next call.
                version = CURRV;
                doSave = true;
            }

            // 2
            CURRV = 2;
            // Step 2 adds the two POI sources and is the first step that writes log lines, which
            // is what makes an upgrade reportable through addeditems.
            if (version < CURRV)
            {
                var id = vm.GetOrCreateCategorieId("Pois", EnumsConsts.eDatatypes.Map);
              
                // Source stores the enum member's name as text through ToString. Vecmapsettings
                // starts with that source's default visible POI categories. Flags is given here as
                // a literal number rather than as enum members.
                vm.SaveMap(new MapItem{ IdCat = id, Layer = 1000, Name = "TOURENFAHRER Pois", Info = "https://www.tourenfahrer.de" + Environment.NewLine + "TF-Reiseartikel, TF-Partnerhotels, TF-Touren " + Environment.NewLine + "Endurostrecken, Motorradmuseen, Pässe, Rennstrecken, Bikertreffs", Flags= 98816, Source = Portal.eSearchWhere.TourenfahrerDB.ToString(), Url = "https://www.tourenfahrer.de",
                    Vecmapsettings = new Cyterix.VecmapSettings { VisiblePoiCategories = Portal.TourenfahrerDatabase.DefaultCategories } });
                // In the resulting string a single backslash separates the category from the entry
                // name; log lines are only joined for display.
                log.Add("Pois\\TOURENFAHRER Poi-Datenbank");

                vm.SaveMap(new MapItem { IdCat = id, Layer = 1000, Name = "OpenStreetMap Pois", Info = "https://overpass-turbo.eu" + Environment.NewLine + "OSM-Pois, Tankstellen, Unterkunft, Essen, Medizinische Versorgung etc", Flags= 98816, Source = Portal.eSearchWhere.OsmOverpass.ToString(), Url = "https://overpass-turbo.eu",
                    Vecmapsettings = new Cyterix.VecmapSettings { VisiblePoiCategories = Portal.OsmPoisOverpass.DefaultCategories } });
                log.Add("Pois\\OSM Poi-Datenbank");

                version = CURRV;
                doSave = true;
            }

            // On other platforms version stops at 2 and steps 3 to 6 stay pending. If the flag is
            // true on a later call with the same database, they run then.
            if (PlatformDependant.IsLanraVia)
            {
                // 3
                CURRV = 3;
                if (version < CURRV)
                {
                    var idosm = vm.GetOrCreateCategorieId("OSM", EnumsConsts.eDatatypes.Map);
                    // The fourth Params value, 512, follows the host letters and matches the
                    // 512x512 tile size noted in Info.
                    vm.SaveMap(new MapItem { IdCat = idosm, Name = "OpenStreetMap 'HD'", Url = "http://{3}.osm.rrze.fau.de/osmhd/{0}/{1}/{2}.png", Info = "(c) www.openstreetmap.org" + Environment.NewLine + "(c) Regionales Rechenzentrum Erlangen (RRZE) Openstreetmap-Server, osm.rrze.fau.de" + Environment.NewLine + "Tiles 512x512", Params = "a,b,c,512", MinZoomLevel = 0, MaxZoomLevel = 18});
                    log.Add("OSM\\OpenStreetMap 'HD'");

                    version = CURRV;
                    doSave = true;
                }

                // 4
                CURRV = 4;
                // Step 4 writes no log line, so an upgrade that crosses only this step leaves
                // addeditems null.
                if (version < CURRV)
                {
                    // Google Traffic
                    var idg = vm.GetOrCreateCategorieId("Google", EnumsConsts.eDatatypes.Map);
                    // The traffic overlay is flagged for regular refresh, while the transit
                    // overlay saved next is not.
                    vm.SaveMap(new MapItem { IdCat = idg, Name = "Google Street Traffic", Url = "https://mt{3}.google.com/vt/lyrs=m,traffic&hl={5}&x={1}&y={2}&z={0}", Info = "(c) www.google.com", Params = "0,1,2,3", Flags = (int)EnumsConsts.eFlagsMap.MapNeedsRegularyRefresh, Layer = 20 });
                    vm.SaveMap(new MapItem { IdCat = idg, Name = "Google Street Public Transport", Url = "https://mt{3}.google.com/vt/lyrs=m,transit&hl={5}&x={1}&y={2}&z={0}", Info = "(c) www.google.com", Params = "0,1,2,3", Layer = 20 });

                    version = CURRV;
                    doSave = true;
                }

                // 5
                CURRV = 5;
                if (version < CURRV)
                {
                    // Japan Topo Map
                    var id = vm.GetOrCreateCategorieId("Topo", EnumsConsts.eDatatypes.Map);
                    // "Topo" is a new category name, separate from "Topo Deutschland" created in
                    // step 1.
                    vm.SaveMap(new MapItem { IdCat = id, Name = "Japan Topo", Url = "https://maps.gsi.go.jp/xyz/std/{0}/{1}/{2}.png", Info = "(c) maps.gsi.go.jp", Layer = 20 });
                    log.Add("Topo map of Japan added");

                    version = CURRV;
                    doSave = true;
                }

                // 6
                CURRV = 6;
                if (version < CURRV)
                {
                    // Add Stamen Terrain
                    var id = vm.GetOrCreateCategorieId("Misc", EnumsConsts.eDatatypes.Map);
                    // "Misc" already exists from step 1, so Stamen Terrain joins World Shaded
                    // Relief and the other Stamen maps.
                    vm.SaveMap(new MapItem { IdCat = id, Name = "Stamen Terrain", Url = "http://tile.stamen.com/terrain/{0}/{1}/{2}.png", Info = "(c) www.stamen.com", Layer = 20 });
                    log.Add("Stamen Terrain map added");

                    version = CURRV;
                    doSave = true;
                }
            }

            // version is written as text, matching the int.TryParse read at the top. Example: a
            // stored "2" on the LanraVia platform runs steps 3 to 6 and stores "6".
            if (doSave)
            {
                Meta.SetValue(vm, "version", version.ToString());
            }

            // Continuing that example, log holds three entries (from steps 3, 5 and 6), and
            // addeditems becomes "OSM\OpenStreetMap 'HD', Topo map of Japan added, Stamen Terrain
            // map added". A new database gets null, since everything was just created.
            if (!didntexistbefore && log.Count > 0)
            {
                addeditems = string.Join(", ", log);
            }
        }
    }
}
