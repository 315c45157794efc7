/*
 * Marks waypoint events as serializable notes whose XML direction id is always the fixed string
 * "gb_waypoint".
 */
using System;
using System.Xml.Serialization;

namespace Zennetia.SyraLor.Routing
{
    [Serializable()]
    [Internal.JSONSerializable()]
    public class WayPointNote : Note
    {
        /// <summary>
        /// Adds no state of its own; the event and directions go straight to Note.
        /// </summary>
        internal WayPointNote(WayPointEvent ev, Directions dirs)
            : base(ev, dirs)
        {
        }
        private WayPointNote()
        {
        }

        protected internal override string XmlDirectionId
        {
            get { return "gb_waypoint"; }
        }
    }
}
