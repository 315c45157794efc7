using System.Xml.Serialization;

namespace LanraVia.Live.InReach.Xml
{
    // XmlSerializer classes for the KML feed of an inReach MapShare page: one folder of
    // placemarks whose ExtendedData holds the report fields as name/value pairs.

    [XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
    [XmlRoot(Namespace = "http://www.opengis.net/kml/2.2", IsNullable = false)]
    public class kml
    {
        /// <summary>
        /// Element names come from the property names, so these must match the feed's spelling and
        /// case.
        /// </summary>
        public kmlDocument Document { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
    public class kmlDocument
    {
        public kmlDocumentFolder Folder { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
    public class kmlDocumentFolder
    {
        /// <summary>
        /// XmlElement makes the Placemark elements repeat directly inside Folder, with no wrapper
        /// element.
        /// </summary>
        [XmlElement("Placemark")]
        public kmlDocumentFolderPlacemark[] Placemark { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
    public class kmlDocumentFolderPlacemark
    {
        /// <summary>
        /// ExtendedData is the wrapper element. Each Data child becomes one array item.
        /// </summary>
        [XmlArrayItem("Data", IsNullable = false)]
        public kmlDocumentFolderPlacemarkData[] ExtendedData { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
    public class kmlDocumentFolderPlacemarkData
    {
        /// <summary>
        /// The field name is an XML attribute; value is a child element. Both are lowercase to
        /// match the feed.
        /// </summary>
        [XmlAttribute]
        public string name { get; set; }

        public string value { get; set; }
    }
}
