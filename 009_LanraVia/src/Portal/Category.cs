/*
 * Describes one selectable search category: a key sent to a portal, an optional display label, an
 * icon and a default visibility. Two categories are equal when their keys match, and ToString
 * shows the label or falls back to the key.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Portal;
using LanraVia.Cyterix;
using System.IO;
using System.Web;
using System.Xml.Serialization;

namespace LanraVia.Portal
{
    public class Category
    {
        public string Key { get; set; }
        public string Hint { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }    //Path or url
        public bool DefaultVsisible { get; set; }
        public Category() { }
        public Category(string key, string label, string icon, bool defaultsilible = false)
        {
            Key = key;
            Label = label;
            Icon = icon;
            DefaultVsisible = defaultsilible;
        }
        public Category(Cyterix.PoiGroup poigroup, string icon, bool defaultsilible = false)
        {
            // Takes the key from the enum value's name and the label from its localized text.
            Key = poigroup.ToString();
            Label = poigroup.LocalizeEnum();
            Icon = icon;
            DefaultVsisible = defaultsilible;
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Label))
                return Label;

            return Key;
        }

        public override bool Equals(object obj)
        {
            // Compares only Key, so a non-Category argument yields null and equals a category
            // whose Key is null.
            return this.Key == (obj as Category)?.Key;
        }
    }
}
