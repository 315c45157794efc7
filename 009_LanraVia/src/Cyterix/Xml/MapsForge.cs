using System.Xml.Serialization;

namespace LanraVia.Cyterix.Xml.MapsForge
{
    // XmlSerializer classes for the mapsforge render theme (renderTheme namespace) and tag mapping
    // (tag-mapping namespace) files. Elements and attributes the library does not read are skipped
    // when a file is read.

    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    [XmlRoot("rendertheme", Namespace = "http://mapsforge.org/renderTheme", IsNullable = false)]
    public class rendertheme
    {
        /// <summary>
        /// Rule elements sit directly under the root, without a wrapper element. With none present
        /// the array stays null, which ThemeInfo allows for.
        /// </summary>
        [XmlElement("rule")]
        public renderthemeRule[] rule { get; set; }

        /// <summary>
        /// Reads as 0 when the attribute is absent.
        /// </summary>
        [XmlAttribute]
        public int version { get; set; }

        [XmlAttribute("map-background")]
        public string mapbackground { get; set; }

        /// <summary>Our own attribute, e.g. "overlayrenderall".</summary>
        [XmlAttribute]
        public string qvrendermode { get; set; } = "";

        /// <summary>One line for theme lists: version, background and number of top-level rules.</summary>
        [XmlIgnore]
        public string ThemeInfo
        {
            // Only top-level rules are counted. For example, version 5 with 3 rules and background
            // "#fff" gives "Version 5, 3 rules, background #fff", and no rules gives "0 rules".
            get { return $"Version {version}, {rule?.Length ?? 0} rules" + (string.IsNullOrEmpty(mapbackground) ? "" : ", background " + mapbackground); }
        }
    }

    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRule
    {
        /// <summary>
        /// Rules nest, so nested rules are read recursively.
        /// </summary>
        [XmlElement("rule")]
        public renderthemeRule[] rule { get; set; }

        [XmlElement("line")]
        public renderthemeRuleLine[] line { get; set; }

        [XmlElement("area")]
        public renderthemeRuleArea[] area { get; set; }

        [XmlElement("caption")]
        public renderthemeRuleCaption[] caption { get; set; }

        /// <summary>
        /// These three have no XmlElement attribute, so the element name is the property name;
        /// renaming a property changes which element is read.
        /// </summary>
        public renderthemeRuleSymbol symbol { get; set; }

        public renderthemeRuleLineSymbol lineSymbol { get; set; }

        public renderthemeRulePathText pathText { get; set; }

        /// <summary>"node", "way" or "any".</summary>
        [XmlAttribute]
        public string e { get; set; }

        /// <summary>Keys, '|'-separated, or "*".</summary>
        [XmlAttribute]
        public string k { get; set; }

        /// <summary>Values, '|'-separated; "~" stands for "key not present".</summary>
        [XmlAttribute]
        public string v { get; set; }

        /// <summary>
        /// Kept as a string, so an absent attribute reads as null, not as false.
        /// </summary>
        [XmlAttribute]
        public string closed { get; set; }

        /// <summary>
        /// An absent attribute reads as 0. A value above 255 makes deserialization fail.
        /// </summary>
        [XmlAttribute("zoom-min")]
        public byte zoommin { get; set; }

        /// <summary>0 when not given: no upper bound.</summary>
        [XmlAttribute("zoom-max")]
        public byte zoommax { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleLine
    {
        [XmlAttribute]
        public string src { get; set; }

        [XmlAttribute]
        public string stroke { get; set; }

        /// <summary>
        /// XmlSerializer reads decimals in XML format, with a '.' separator regardless of culture.
        /// An absent attribute reads as 0.
        /// </summary>
        [XmlAttribute("stroke-width")]
        public decimal strokewidth { get; set; }

        /// <summary>
        /// Kept as the raw attribute text; it is not split into numbers here.
        /// </summary>
        [XmlAttribute("stroke-dasharray")]
        public string strokedasharray { get; set; }

        [XmlAttribute("stroke-linecap")]
        public string strokelinecap { get; set; }

        [XmlAttribute]
        public decimal dy { get; set; }

        /// <summary>Set from the rule order when the theme is loaded, not read from the file.</summary>
        [XmlIgnore]
        public int Draworder { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleArea
    {
        [XmlAttribute]
        public string src { get; set; }

        [XmlAttribute]
        public string fill { get; set; }

        [XmlAttribute]
        public string stroke { get; set; }

        [XmlAttribute("stroke-width")]
        public decimal strokewidth { get; set; }

        /// <summary>Set from the rule order when the theme is loaded, not read from the file.</summary>
        [XmlIgnore]
        public int Draworder { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleCaption
    {
        [XmlAttribute]
        public string k { get; set; }

        [XmlAttribute]
        public string src { get; set; }

        [XmlAttribute]
        public decimal dy { get; set; }

        [XmlAttribute("font-size")]
        public decimal fontsize { get; set; }

        [XmlAttribute("font-style")]
        public string fontstyle { get; set; }

        [XmlAttribute]
        public string fill { get; set; }

        [XmlAttribute]
        public string stroke { get; set; }

        [XmlAttribute("stroke-width")]
        public decimal strokewidth { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRulePathText
    {
        [XmlAttribute]
        public string k { get; set; }

        [XmlAttribute("font-size")]
        public decimal fontsize { get; set; }

        [XmlAttribute("font-style")]
        public string fontstyle { get; set; }

        [XmlAttribute]
        public string fill { get; set; }

        [XmlAttribute]
        public string stroke { get; set; }

        [XmlAttribute("stroke-width")]
        public decimal strokewidth { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleSymbol
    {
        [XmlAttribute]
        public string id { get; set; }

        [XmlAttribute]
        public string src { get; set; }

        [XmlAttribute("symbol-width")]
        public decimal symbolwidth { get; set; }

        [XmlAttribute("symbol-height")]
        public decimal symbolheight { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleLineSymbol
    {
        [XmlAttribute]
        public string src { get; set; }

        [XmlAttribute("symbol-width")]
        public decimal symbolwidth { get; set; }

        [XmlAttribute("symbol-height")]
        public decimal symbolheight { get; set; }
    }

    /// <summary>
    /// Tag-mapping files use their own namespace. The root and item classes must keep it or nothing
    /// matches.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/tag-mapping")]
    [XmlRoot("tag-mapping", Namespace = "http://mapsforge.org/tag-mapping", IsNullable = false)]
    public class tagmapping
    {
        /// <summary>
        /// Without XmlArray the wrapper element is named after the property ("pois", "ways"), and
        /// each item is an "osm-tag" element.
        /// </summary>
        [XmlArrayItem("osm-tag", IsNullable = false)]
        public tagmappingOsmtag[] pois { get; set; }

        [XmlArrayItem("osm-tag", IsNullable = false)]
        public tagmappingOsmtag[] ways { get; set; }

        [XmlAttribute("profile-name")]
        public string profilename { get; set; }

        /// <summary>
        /// An absent attribute reads as 0.
        /// </summary>
        [XmlAttribute("default-zoom-appear")]
        public byte defaultzoomappear { get; set; }
    }

    /// <summary>One osm-tag of a tag mapping; the *Specified flags tell whether an attribute was given.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/tag-mapping")]
    public class tagmappingOsmtag
    {
        [XmlAttribute]
        public string key { get; set; }

        [XmlAttribute]
        public string value { get; set; }

        /// <summary>
        /// XmlSerializer sets the matching *Specified flag when it reads the attribute and skips
        /// the attribute on writing while the flag is false. That tells an absent attribute from 0,
        /// but only while the names keep this exact pattern.
        /// </summary>
        [XmlAttribute("zoom-appear")]
        public byte zoomappear { get; set; }
        [XmlIgnore]
        public bool zoomappearSpecified { get; set; }

        [XmlAttribute("zoom-disappear")]
        public byte zoomdisappear { get; set; }
        [XmlIgnore]
        public bool zoomdisappearSpecified { get; set; }

        [XmlAttribute]
        public bool renderable { get; set; }
        [XmlIgnore]
        public bool renderableSpecified { get; set; }

        [XmlAttribute]
        public bool enabled { get; set; }
        [XmlIgnore]
        public bool enabledSpecified { get; set; }

        [XmlAttribute]
        public int population { get; set; }
        [XmlIgnore]
        public bool populationSpecified { get; set; }
    }
}
