/*
 * Note event for entering a tollway, placed where the exit road begins and named after that
 * street; it builds a TollwayBeginsNote.
 */
namespace Zennetia.SyraLor.Routing
{
	using Zennetia.SyraLor.Internal;

	[JSONSerializable]
	[Unobfuscated]
	class TollwayBeginsNoteEvent : DrivingNoteEvent
	{
		public TollwayBeginsNoteEvent(IntersectionDescription where, Directions directions)
			: base(where, directions)
		{
			// The location is the first point of the outbound link, so the note sits at the start
			// of the road being entered.
			Loc = where.outbound.FirstPoint;
			TargetStreet = where.ExitStreetName;
		}

		protected TollwayBeginsNoteEvent()
		{
		}

		internal override NoteType GetNoteType()
		{
			return NoteType.TollwayBegins;
		}

		public override Note CreateNote(Directions directions)
		{
			// The created note is kept in m_Direction as well as returned.
			var note = new TollwayBeginsNote(this, directions);
			m_Direction = note;
			return note;
		}
	}
}
