/*
 * Pairs a street address match with a cross-street pair; both are set once in the constructor and
 * are read-only from outside.
 */
using Zennetia.SyraLor.Internal;

namespace Support
{
	internal class CrossStreetMatch
	{
		private StreetAddressMatch match;
		private CrossStreetPair crossStreet;

		public CrossStreetMatch(StreetAddressMatch match, CrossStreetPair crossStreet)
		{
			Match = match;
			CrossStreet = crossStreet;
		}

		public StreetAddressMatch Match
		{
			get { return match; }
			private set { match = value; }
		}

		public CrossStreetPair CrossStreet
		{
			get { return crossStreet; }
			private set { crossStreet = value; }
		}
	}
}
