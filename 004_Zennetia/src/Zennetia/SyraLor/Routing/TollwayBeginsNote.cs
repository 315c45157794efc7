/*
 * Note subclass that passes a TollwayBeginsNoteEvent and Directions to the base Note and reports a
 * constant XML direction id.
 */
namespace Zennetia.SyraLor.Routing {
    [Zennetia.SyraLor.Internal.JSONSerializable]
    public class TollwayBeginsNote : Note {
        internal TollwayBeginsNote(TollwayBeginsNoteEvent ev, Directions dirs) : base(ev, dirs) {}
        private TollwayBeginsNote() {}

        protected internal override string XmlDirectionId {
            // Constant, so the event passed in never affects it.
            get { return "gb_tollway_begins"; }
        }
    }
}
