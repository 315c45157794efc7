using System;
using System.Globalization;
using System.Xml;

namespace Zennetia.SyraLor.InternalAPI.Routing.AccessPath
{
    /// <summary>
    /// A control point of an access path request: a location and what may be done with it when
    /// the path is built (see AccessPath.SnapCheckIfOnStreet).
    /// </summary>
    public class RequestPoint
    {
        /// <summary>What may happen to the point when the path is built.</summary>
        public enum Snap
        {
            /// <summary>Snapped to a nearby street intersection, else refused.</summary>
            Reject = 0,
            /// <summary>Kept where it is.</summary>
            Prohibit,
            /// <summary>Kept where it is and joined to the street by an inserted point (first point only).</summary>
            Insert,
        }

        public LatLon LatLon;

        public Snap SnapBehavior;

        /// <summary>Distance in metres within which the point snaps to a street intersection.</summary>
        public float SnapStreetLinkThresholdMeter;

        public RequestPoint()
        {
        }

        public RequestPoint(LatLon latLon, Snap snapBehavior, float snapStreetLinkThresholdMeter)
        {
            LatLon = latLon;
            SnapBehavior = snapBehavior;
            SnapStreetLinkThresholdMeter = snapStreetLinkThresholdMeter;
        }

        /// <summary>Reads a point written by <see cref="GetXml"/>.</summary>
        internal RequestPoint(XmlElement node)
        {
            LatLon = new LatLon(node.GetAttribute("Location"));
            SnapBehavior = node.HasAttribute("Snap") ? (Snap)Enum.Parse(typeof(Snap), node.GetAttribute("Snap"), true) : Snap.Prohibit;
            SnapStreetLinkThresholdMeter = node.HasAttribute("SnapThreshold")
                ? float.Parse(node.GetAttribute("SnapThreshold"), CultureInfo.InvariantCulture)
                : AccessPath.DefaultSnapThreshold;
        }

        internal XmlElement GetXml(XmlDocument doc)
        {
            XmlElement node = doc.CreateElement("RequestPoint");
            node.SetAttribute("Location", LatLon.ToStringWithZ());
            node.SetAttribute("Snap", SnapBehavior.ToString());
            node.SetAttribute("SnapThreshold", SnapStreetLinkThresholdMeter.ToString(CultureInfo.InvariantCulture));
            return node;
        }
    }
}
