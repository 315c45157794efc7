/*
 * Models a break stop on a route: a RouteStop with two flags and a minimum duration that is saved
 * to and read from XML. The RouteStop constructor lets a Break have LatLon.Empty as its location,
 * which no other stop type may have. The XML constructor reads back exactly the attributes that
 * GetXml writes. A missing attribute leaves its default (false or TimeSpan.Zero), and GetXml
 * leaves out any value that equals its default.
 */
using System;
using System.Xml;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    [JSONSerializable]
    public class Break : RouteStop
    {
        private bool m_timeIncludesExtraTravel;
        private bool m_startTimeIsFixed;
        private TimeSpan m_minimumTime;

        public Break(LatLon loc) : base(loc)
        {

        }

        public Break(double lat, double lon) : base(lat, lon)
        {

        }

        protected Break()
        {

        }

        /// <summary>
        /// Runs the base XML constructor first, so the location, window and access paths are
        /// already loaded. bool.Parse accepts the "True" text that GetXml writes and throws on
        /// other values.
        /// </summary>
        internal Break(XmlNode node) : base(node)
        {
            if (node.Attributes["TimeIncludesExtraTravel"] != null)
            {
                TimeIncludesExtraTravel = bool.Parse(node.Attributes["TimeIncludesExtraTravel"].Value);
            }
            if (node.Attributes["StartTimeIsFixed"] != null)
            {
                StartTimeIsFixed = bool.Parse(node.Attributes["StartTimeIsFixed"].Value);
            }

            // The base helper returns TimeSpan.Zero when the attribute is missing, which matches
            // GetXml leaving out a zero MinimumTime.
            MinimumTime = GetTimeSpanFromAttribute(node, "MinimumTime");
        }

        [OptionalMember]
        [Serialize]
        public bool TimeIncludesExtraTravel
        {
            get { return m_timeIncludesExtraTravel; }
            set { m_timeIncludesExtraTravel = value; }
        }

        [Serialize]
        [OptionalMember]
        public bool StartTimeIsFixed
        {
            get { return m_startTimeIsFixed; }
            set { m_startTimeIsFixed = value; }
        }

        [Serialize]
        [OptionalMember]
        public TimeSpan MinimumTime
        {
            get { return m_minimumTime; }
            set { m_minimumTime = value; }
        }

        /// <summary>
        /// Adds Break="True" to the base element so the stop type can be recognised. Each optional
        /// value is written only when it differs from its default, so a break with no options set
        /// gets only the marker.
        /// </summary>
        internal override XmlElement GetXml(XmlDocument doc, string name)
        {
            XmlElement elm = base.GetXml(doc, name);
            XmlAttribute att = doc.CreateAttribute("Break");
            att.Value = true.ToString();
            elm.SetAttributeNode(att);
            if (TimeIncludesExtraTravel)
            {
                att = doc.CreateAttribute("TimeIncludesExtraTravel");
                att.Value = TimeIncludesExtraTravel.ToString();
                elm.SetAttributeNode(att);
            }
            if (StartTimeIsFixed)
            {
                att = doc.CreateAttribute("StartTimeIsFixed");
                att.Value = StartTimeIsFixed.ToString();
                elm.SetAttributeNode(att);
            }
            if (MinimumTime != TimeSpan.Zero)
            {
                elm.SetAttribute("MinimumTime", MinimumTime.ToString());
            }

            return elm;
        }
    }
}
