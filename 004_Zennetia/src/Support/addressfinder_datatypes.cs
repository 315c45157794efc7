/*
 * Declares a delegate that hands back geocode results through out parameters, and a sequentially
 * laid-out struct pairing a street match with its geocoded address.
 */
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace Support
{
	unsafe delegate void GeocodeResultsCallback(out gb_geocode_addr[] addresses, out StreetAddressMatch[] sam, out IGeoCoder coder, out int[] searchArray, out Country cntry);

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	unsafe struct GeocodeMatchPair
	{
		public StreetAddressMatch Match;

		public unsafe gb_geocode_addr Address;
	};
}
