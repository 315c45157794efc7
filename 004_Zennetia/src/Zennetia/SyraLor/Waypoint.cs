/*
 * Models a pass-through stop on a route. It behaves like a RouteStop but is marked with
 * Waypoint="True" in XML and drawn as a light-blue ellipse instead of a box. SnapToStreet moves
 * the waypoint onto the intersection found by the cached reverse geocode and throws when the
 * geocoder finds nothing.
 */
using System.Drawing;
using System.Xml;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A waypoint is a stop that the vehicle on the route travels through but isn't intended to be a destination point.
    /// </summary>
    [JSONSerializable]
    public class Waypoint : RouteStop
    {
        public Waypoint(LatLon loc) : base(loc)
        {

        }

        public Waypoint(double lat, double lon) : base(lat, lon) { }

        internal Waypoint(XmlNode node) : base(node)
        {

        }

        protected Waypoint()
        {

        }

        internal bool Visited { get; set; }


        /// <summary>
        /// Replacing Location changes the key that ReverseGeoCode caches against, so the next call
        /// asks the geocoder again for the snapped position.
        /// </summary>
        internal void SnapToStreet()
        {
            GeoCodeFull gc = ReverseGeoCode();
            if (gc != null)
            {
                Location = gc.Intersection;
            }
            else
            {
                throw new RouteStopTooFarAwayException(Location);
            }
        }

        /// <summary>
        /// The base element already carries every shared value. This adds only the type marker,
        /// because Waypoint has no extra data to save.
        /// </summary>
        internal override XmlElement GetXml(XmlDocument doc, string name)
        {
            XmlElement elm = base.GetXml(doc, name);
            XmlAttribute att = doc.CreateAttribute("Waypoint");
            att.Value = true.ToString();
            elm.SetAttributeNode(att);
            return elm;
        }

        /// <summary>
        /// Uses the m_size and centred StringFormat that Render sets up before calling Draw. Unlike
        /// the base version, it draws even when Location is LatLon.Empty.
        /// </summary>
        protected override void Draw(Graphics graphics, int x, int y)
        {
            graphics.FillEllipse(Brushes.LightBlue, x - m_size.Width / 2, y - m_size.Height / 2, m_size.Width, m_size.Height);
            graphics.DrawEllipse(Pens.Black, x - m_size.Width / 2, y - m_size.Height / 2, m_size.Width, m_size.Height);
            graphics.DrawString(StopNumber.ToString(), fnt, Brushes.Black, x, y, sf);
        }

    }
}
