/*
 * A named address, such as a URL, a mailto link or a file path, together with a list type that is
 * stored as XML. The kind of link is worked out from the address text on each read and is not
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using System.Xml.Serialization;

namespace LanraVia.Db
{
    public class Link
    {
        public enum LinkType
        {
            Unknown,
            Image,
            Url,
            Mail,
            File
        }

        public string Name { get; set; }
        public string Address { get; set; }

        [XmlIgnore]
        public LinkType Linktype
        {
            get
            {
                // Only Url, Mail or Unknown come from this getter, and the web check comes before
                // the mailto check.
                if (HelperX.IsWebFile(Address)) return LinkType.Url; 
                if (Address.StartsWithCaseInvariant("mailto:")) return LinkType.Mail; 
                return LinkType.Unknown;
            }
        }

        public static Link Create(string name, string address)
        {
            // With no name given, the file-name part of the address is used. If that is empty too,
            // a shortened form of the address, limited to 20, is used.
            if (string.IsNullOrEmpty(name)) name = Path.GetFileName(address);
            if (string.IsNullOrEmpty(name)) name = address.Ellipse(20, false, true);
            return new Link {Name = name, Address = address};

        }

        public bool IsJpg => Address.EndsWithCaseInvariant(".jpg") || Address.EndsWithCaseInvariant(".jpeg");

        /// <summary>
        /// This test is case-sensitive, so an address starting with "HTTP" counts as local.
        /// </summary>
        public bool IsLocal => !Address.StartsWith("http");
    }

    public class Links : List<Link>
    {
        public static Links Create(string name, string address)
        {
            return Create(new List<Link> { Link.Create(name, address) });
        }
        public static Links Create(Link singlelink)
        {
            return Create(new List<Link> { singlelink });
        }

        public static Links Create(IEnumerable<Link> linklist)
        {
            var links = new Links();
            links.AddRange(linklist);
            return links;
        }

        public static Links Create(string linksxml)
        {
            // Null or empty XML gives null instead of an empty list. Any deserialization exception
            // is discarded.
            if (string.IsNullOrEmpty(linksxml)) return null;
            Exception exc;
            return HelperX.DeserialiseXmlString<Links>(linksxml, out exc);
        }

        public static bool HasJpg(Links links)
        {
            if (links != null)
                return links.Any(l => l.Address.EndsWithCaseInvariant(".jpg"));
            return false;
        }
        /// <summary>
        /// Names are ignored and only addresses are compared, each looked up in the other list.
        /// With equal counts, ["a","a"] and ["a","b"] count as the same, because every "a" is
        /// found.
        /// </summary>
        public static bool IsSame(Links links, Links otherlinks)
        {
            if (links == null && otherlinks == null) return true;
            if(links == null || otherlinks == null) return false;
            if (links.Count != otherlinks.Count) return false;
            foreach (var link in links)
            {
                if (otherlinks.FirstOrDefault(o => o.Address == link.Address) == null) return false;
            }
            return true;
        }



        public string ToXml()
        {
            // An empty list gives null, matching Create(string), which turns null back into a null
            // Links.
            if (Count == 0) return null;
            Exception exc;
            return HelperX.SerialiseXmlString<Links>(this, out exc);
        }
    }
}
