/*
 * Note event for leaving a tollway, placed where the exit road begins and named after that street;
 * it builds a TollwayEndsNote.
 */
namespace Zennetia.SyraLor.Routing
{
	using Zennetia.SyraLor.Internal;

	[JSONSerializable]
	[Unobfuscated]
	class TollwayEndsNoteEvent : DrivingNoteEvent
	{
		public TollwayEndsNoteEvent(IntersectionDescription where, Directions directions)
			: base(where, directions)
		{
			// The location is the first point of the outbound link, so the note sits where the
			// road after the tollway starts.
			Loc = where.outbound.FirstPoint;
			TargetStreet = where.ExitStreetName;
		}

		protected TollwayEndsNoteEvent()
		{
		}

		internal override NoteType GetNoteType()
		{
			return NoteType.TollwayEnds;
		}

		public override Note CreateNote(Directions directions)
		{
			// The created note is kept in m_Direction as well as returned.
			var note = new TollwayEndsNote(this, directions);
			m_Direction = note;
			return note;
		}
	}
}
