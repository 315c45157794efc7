using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// A note informing the driver that a freeway ends or how much longer
    /// the freeway continues for.
    /// </summary>
    [JSONSerializable]
    public class FreewayEndsNote : Note
    {
        /// <summary>
        /// Only this constructor passes the owning driving event and directions to the base note.
        /// </summary>
        internal FreewayEndsNote(FreewayEndsNoteEvent ev, Directions dirs)
            : base(ev, dirs)
        {
        }

        FreewayEndsNote()
        {
        }

        protected internal override string XmlDirectionId
        {
            get
            {
                // Identifies the text template that words this note.
                return "gb_freeway_ends_after";
            }
        }
    }
}
