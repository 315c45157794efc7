/*
 * Declares a callback delegate that takes a TileParams value.
 */
using Zennetia.SyraLor.GeoStream;

namespace Support
{
	unsafe delegate void TileCallback(TileParams tile);
}
