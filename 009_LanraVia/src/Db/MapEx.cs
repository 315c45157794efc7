/*
 * Represents a map layer as a mark. Its area comes from MapItem.Area(), and its start point is the
 * centre of that area. Save calls RefrehCaliXml on the MapItem and then persists it through the
 * view model. GetLegend finds either a local legend file for offline maps or a wiki anchor for
 * some online layers. The POI section stores the visible category keys in the map's
 * Vecmapsettings, and SetCatVisible saves after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanraVia.Cyterix;
using LanraVia.Maps;
using System.IO;
using LanraVia.Pois;
using LanraVia.Localization;

namespace LanraVia.Db
{
    public class MapEx : IMarkEx, IComparable
    {
        public MapEx(MapItem map, ViewModel viewmodel)
        {
            Viewmodel = viewmodel;
            Mark = map;
        }

        /// <summary>
        /// Nothing is stored without a view model or while IdCat is 0. In both cases RefrehCaliXml
        /// is not called either.
        /// </summary>
        public void Save(bool full_save)
        {
            if (Viewmodel == null)
                return;
            if (Mark.IdCat == 0)
                return;

            (Mark as MapItem).RefrehCaliXml();
            Viewmodel.SaveMark(Mark);
        }

        public IMark Mark { get;  set; }
        public ViewModel Viewmodel { get; set; }
        public bool IsReadOnly
        {
            get
            {
                if (Viewmodel == null)
                    return false;
                return Viewmodel.IsReadOnly;
            }
        }

        public EnumsConsts.eDatatypes Datatype
        {
            get { return EnumsConsts.eDatatypes.Map; }
        }

        public LanraVia.Geo.Segments Track
        {
            get
            {
                return new LanraVia.Geo.Segments();
            }
            set
            {

            }
        }
        public LanraVia.Geo.LocationArea BoundingBox
        {
            get
            {
                return (Mark as MapItem).Area();
            }
        }
        /// <summary>
        /// Recomputed on every read, from a fresh BoundingBox.
        /// </summary>
        public LanraVia.Geo.Coordinate Startpoint
        {
            get
            {
                return this.BoundingBox.Center;
            }
        }
        public VectorMap VectorMap { get; set; }

        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }

        public LanraVia.Geo.LocationVector Vector { get; set; }

        public void SetVectorStart(Geo.Coordinate coo)
        {
            // The coordinate argument is ignored; Vector is reset to a vector with both ends null.
            Vector = new LanraVia.Geo.LocationVector(null, null);
            
        }
        public override string ToString()
        {
            return Mark.Name;
        }
        /// <summary>
        /// The other object must be a MapEx, since its Mark is read after an as-cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.Mark.Name.CompareTo((obj as MapEx).Mark.Name);
        }

        public IMarkEx Clone
        {
            get
            {
                // The copy shares this map's view model but gets a cloned MapItem. PoiSource,
                // VectorMap and flags such as Hidden are not copied.
                return new MapEx(Mark.Clone as MapItem, this.Viewmodel);
            }
        }

        public MouseHit MouseHit
        {
            get; set;
        }

        public bool ShowCalpoints { get; set; }

        /// <summary>
        /// For offline maps, the candidates are tried in order. First comes "&lt;map file
        /// name&gt;.legend" next to the map, so Url "D:\maps\alps.map" gives
        /// "D:\maps\alps.map.legend". Then comes "legend.bm" in the same folder. proposedname keeps
        /// the first candidate even when that file does not exist. Path exceptions are swallowed
        /// and lead to a null result.
        /// </summary>
        public string GetLegend(out string proposedname, out bool iswiki)
        {
            proposedname = "";
            iswiki = false;
            MapItem mapitem = (Mark as MapItem);
            if (mapitem.IsOfflineMap)
            {
                try
                {
                    string folder = Path.GetDirectoryName(mapitem.Url);
                    string filename = Path.GetFileName(mapitem.Url) + ".legend";
                    proposedname = Path.Combine(folder, filename);
                    if (File.Exists(proposedname))
                        return proposedname;

                    string infile = Path.Combine(folder, "legend.bm");
                    if (File.Exists(infile))
                        return infile;
                }
                catch (Exception ) { }
            }
            else
            {
                // For online layers, the result is a wiki key chosen by the exact layer name. Any
                // other name returns an empty string, not null, with iswiki false.
                string wiki = string.Empty;
                switch (this.Mark.Name)
                {
                    case "OpenStreetMap Pois":
                        wiki = "32_mapwindow:38_onlinelayer#openstreetmap_pois";
                        break;
                    case "TOURENFAHRER Pois":
                        wiki = "32_mapwindow:38_onlinelayer#tourenfahrer_pois";
                        break;
                    case "Bing Traffic":
                    case "Bing Verkehr":
                        wiki = "32_mapwindow:38_onlinelayer#bing_verkehr";
                        break;
                }
                iswiki = !string.IsNullOrEmpty(wiki);
                return wiki;
            }
            return null;
        }

        #region new POIs

        public IPoiSource PoiSource { get; set; }

        /// <summary>
        /// Keeps the source categories that GetCatVisible marks as visible. If the "All" group is
        /// among them, only that single category is returned. Without a source or categories, the
        /// result is an empty list.
        /// </summary>
        public List<Portal.Category> VisiblePoiCategories
        {
            get
            {
                List<Portal.Category> res = PoiSource?.PoiCategories?.Where(c => GetCatVisible(c))?.ToList();
                if (res == null) res = new List<Portal.Category>();

                var pois_all = res.Find(c => c.Key == PoiGroup.All.ToString());
                if (pois_all != null)
                    return new List<Portal.Category>() { pois_all };
                return res;
            }
        }

        public bool GetCatVisible(LanraVia.Portal.Category cat)
        {
            VecmapSettings settings = (this.Mark as MapItem).Vecmapsettings;
            // Requires the MapItem to have Vecmapsettings; visibility is membership of the
            // category key in its list.
            return settings.VisiblePoiCategories.Contains(cat.Key);
        }
        public void SetCatVisible(LanraVia.Portal.Category cat, bool visible)
        {
            VecmapSettings settings = (this.Mark as MapItem).Vecmapsettings;
            // Keys are added only when absent and removed only when present, so the list never
            // gets duplicates.
            if (visible && (!settings.VisiblePoiCategories.Contains(cat.Key)))
                settings.VisiblePoiCategories.Add(cat.Key);
            else if (!visible && settings.VisiblePoiCategories.Contains(cat.Key))
                settings.VisiblePoiCategories.Remove(cat.Key);

            (this.Mark as MapItem).Vecmapsettings = settings;

            // This persists only under the same conditions as Save: a view model is present and
            // IdCat is non-zero.
            Save(false);
        }
        #endregion
    }
}
