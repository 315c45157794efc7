/*
 * Note subclass that passes a TollwayEndsNoteEvent and Directions to the base Note and reports a
 * constant XML direction id.
 */
namespace Zennetia.SyraLor.Routing {
    [Zennetia.SyraLor.Internal.JSONSerializable]
    public class TollwayEndsNote : Note {
        internal TollwayEndsNote(TollwayEndsNoteEvent ev, Directions dirs) : base(ev, dirs) { }
        private TollwayEndsNote() { }

        protected internal override string XmlDirectionId {
            // Returns the same id for every instance, whatever event it was built from.
            get { return "gb_tollway_ends_after"; }
        }
    }
}
