/*
 * Defines classes shaped for XmlSerializer to read a geoname element and its nested parts into
 * objects. geonamesGeoname holds the element's simple children as properties and hands four nested
 * parts to geonamesGeonameAdminCode1, geonamesGeonameAlternateName, geonamesGeonameTimezone and
 * geonamesGeonameBbox. Each property passes straight through to a private backing field, so the
 * serializer fills the fields and callers read them with no conversion or checks. A property
 * without an attribute maps to a child element of exactly the same name, matched case-sensitively.
 */
using Newtonsoft.Json;
using System.Xml;
using System.Xml.Serialization;

namespace LanraVia.Portal
{
    /// <summary>
    /// AnonymousType = true tells the serializer this type has no named schema type of its own; it
    /// only describes the element it is nested in.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class geonamesGeoname
    {

        private string toponymNameField;

        private string nameField;

        private decimal latField;

        private decimal lngField;

        private uint geonameIdField;

        private string countryCodeField;

        private string countryNameField;

        private string fclField;

        private string fcodeField;

        private string fclNameField;

        private string fcodeNameField;

        /// <summary>
        /// Population and elevation are kept as text, so an empty or non-numeric element is read as
        /// it stands instead of stopping deserialization.
        /// </summary>
        private string populationField;

        private string asciiNameField;

        private string alternateNamesField;

        private string elevationField;

        private string continentCodeField;

        private geonamesGeonameAdminCode1 adminCode1Field;

        private string adminName1Field;

        private object adminCode2Field;

        private object adminName2Field;

        private geonamesGeonameAlternateName[] alternateNameField;

        private geonamesGeonameTimezone timezoneField;

        private geonamesGeonameBbox bboxField;

        private decimal scoreField;

        public string toponymName
        {
            get
            {
                return this.toponymNameField;
            }
            set
            {
                this.toponymNameField = value;
            }
        }

        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <summary>
        /// Coordinates are decimal, so the serializer parses them culture-invariantly, with a dot
        /// separator as in "47.26", and keeps the exact digits. A missing element leaves 0, but an
        /// empty or non-numeric one makes the whole deserialization fail.
        /// </summary>
        public decimal lat
        {
            get
            {
                return this.latField;
            }
            set
            {
                this.latField = value;
            }
        }

        public decimal lng
        {
            get
            {
                return this.lngField;
            }
            set
            {
                this.lngField = value;
            }
        }

        /// <summary>
        /// A uint cannot hold a negative id; such a value, like any non-numeric text, fails
        /// deserialization.
        /// </summary>
        public uint geonameId
        {
            get
            {
                return this.geonameIdField;
            }
            set
            {
                this.geonameIdField = value;
            }
        }

        public string countryCode
        {
            get
            {
                return this.countryCodeField;
            }
            set
            {
                this.countryCodeField = value;
            }
        }

        public string countryName
        {
            get
            {
                return this.countryNameField;
            }
            set
            {
                this.countryNameField = value;
            }
        }

        public string fcl
        {
            get
            {
                return this.fclField;
            }
            set
            {
                this.fclField = value;
            }
        }

        public string fcode
        {
            get
            {
                return this.fcodeField;
            }
            set
            {
                this.fcodeField = value;
            }
        }

        public string fclName
        {
            get
            {
                return this.fclNameField;
            }
            set
            {
                this.fclNameField = value;
            }
        }

        public string fcodeName
        {
            get
            {
                return this.fcodeNameField;
            }
            set
            {
                this.fcodeNameField = value;
            }
        }

        public string population
        {
            get
            {
                return this.populationField;
            }
            set
            {
                this.populationField = value;
            }
        }

        public string asciiName
        {
            get
            {
                return this.asciiNameField;
            }
            set
            {
                this.asciiNameField = value;
            }
        }

        public string alternateNames
        {
            get
            {
                return this.alternateNamesField;
            }
            set
            {
                this.alternateNamesField = value;
            }
        }

        public string elevation
        {
            get
            {
                return this.elevationField;
            }
            set
            {
                this.elevationField = value;
            }
        }

        public string continentCode
        {
            get
            {
                return this.continentCodeField;
            }
            set
            {
                this.continentCodeField = value;
            }
        }

        /// <summary>
        /// A nested object because the element carries both an attribute and text; it stays null
        /// when the element is absent.
        /// </summary>
        public geonamesGeonameAdminCode1 adminCode1
        {
            get
            {
                return this.adminCode1Field;
            }
            set
            {
                this.adminCode1Field = value;
            }
        }

        public string adminName1
        {
            get
            {
                return this.adminName1Field;
            }
            set
            {
                this.adminName1Field = value;
            }
        }

        /// <summary>
        /// Typed as object, so any content is accepted and its runtime type is left to the
        /// serializer; callers must test the type before using it.
        /// </summary>
        public object adminCode2
        {
            get
            {
                return this.adminCode2Field;
            }
            set
            {
                this.adminCode2Field = value;
            }
        }

        public object adminName2
        {
            get
            {
                return this.adminName2Field;
            }
            set
            {
                this.adminName2Field = value;
            }
        }

        /// <summary>
        /// With XmlElement the items appear as repeated alternateName elements directly inside the
        /// geoname, with no wrapping element. This is separate from the alternateNames string,
        /// which is its own element.
        /// </summary>
        [XmlElement("alternateName")]
        public geonamesGeonameAlternateName[] alternateName
        {
            get
            {
                return this.alternateNameField;
            }
            set
            {
                this.alternateNameField = value;
            }
        }

        /// <summary>
        /// Stays null when the element is absent, so callers must check it before reading the
        /// offsets.
        /// </summary>
        public geonamesGeonameTimezone timezone
        {
            get
            {
                return this.timezoneField;
            }
            set
            {
                this.timezoneField = value;
            }
        }

        public geonamesGeonameBbox bbox
        {
            get
            {
                return this.bboxField;
            }
            set
            {
                this.bboxField = value;
            }
        }

        /// <summary>
        /// Parsed like lat: a missing element gives 0, while non-numeric text fails
        /// deserialization.
        /// </summary>
        public decimal score
        {
            get
            {
                return this.scoreField;
            }
            set
            {
                this.scoreField = value;
            }
        }
    }

    /// <summary>
    /// Reads one element that carries both an attribute and text content.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class geonamesGeonameAdminCode1
    {

        private string iSO31662Field;

        private string valueField;

        /// <summary>
        /// The attribute name contains a hyphen, which no C# identifier can, so it is mapped
        /// explicitly onto ISO31662.
        /// </summary>
        [XmlAttribute("ISO3166-2")]
        public string ISO31662
        {
            get
            {
                return this.iSO31662Field;
            }
            set
            {
                this.iSO31662Field = value;
            }
        }

        /// <summary>
        /// XmlText puts the element's inner text here, next to the attribute value.
        /// </summary>
        [XmlText()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    /// <summary>
    /// One entry of the alternateName list: a lang attribute plus the name itself as element text.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class geonamesGeonameAlternateName
    {

        private string langField;

        private string valueField;

        /// <summary>
        /// XmlAttribute with no name uses the property name, so this reads the attribute called
        /// lang.
        /// </summary>
        [XmlAttribute()]
        public string lang
        {
            get
            {
                return this.langField;
            }
            set
            {
                this.langField = value;
            }
        }

        [XmlText()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [XmlType(AnonymousType = true)]
    public class geonamesGeonameTimezone
    {

        private decimal dstOffsetField;

        private decimal gmtOffsetField;

        private string valueField;

        /// <summary>
        /// Both offsets are attributes parsed as decimal, so fractional values such as 5.5 are
        /// kept; the element text goes to Value.
        /// </summary>
        [XmlAttribute()]
        public decimal dstOffset
        {
            get
            {
                return this.dstOffsetField;
            }
            set
            {
                this.dstOffsetField = value;
            }
        }

        [XmlAttribute()]
        public decimal gmtOffset
        {
            get
            {
                return this.gmtOffsetField;
            }
            set
            {
                this.gmtOffsetField = value;
            }
        }

        [XmlText()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }


    /// <summary>
    /// Four decimal child elements bounding a box. Nothing checks that north lies above south or
    /// that east lies past west, so the values arrive exactly as sent.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class geonamesGeonameBbox
    {

        private decimal westField;

        private decimal northField;

        private decimal eastField;

        private decimal southField;

        public decimal west
        {
            get
            {
                return this.westField;
            }
            set
            {
                this.westField = value;
            }
        }

        public decimal north
        {
            get
            {
                return this.northField;
            }
            set
            {
                this.northField = value;
            }
        }

        public decimal east
        {
            get
            {
                return this.eastField;
            }
            set
            {
                this.eastField = value;
            }
        }

        public decimal south
        {
            get
            {
                return this.southField;
            }
            set
            {
                this.southField = value;
            }
        }
    }
}
