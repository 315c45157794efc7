/*
 * Turns a record type into localized labels for the database screens: a default category name, a
 * record count with the right singular or plural word, and the caption for creating a new record.
 * The Waypoint, Track, Route and Map types each get their own resource strings, and any other type
 * falls back to its enum name or a generic caption.
 */
using TorneLio.Localization;

namespace TorneLio.Db {
	public class DbHelper {
		public static string CategorieDefaultName( EnumsConsts.eDatatypes datatype ) {
			switch( datatype ) {
				case EnumsConsts.eDatatypes.Waypoint:
					// AppResources.TextDbMy is used as a format string, and the plural label fills
					// its placeholder.
					return( string.Format( AppResources.TextDbMy, AppResources.TextDbWps ) );
				case EnumsConsts.eDatatypes.Track:
					return( string.Format( AppResources.TextDbMy, AppResources.TextDbTracks ) );
				case EnumsConsts.eDatatypes.Route:
					return( string.Format( AppResources.TextDbMy, AppResources.TextDbRoutes ) );
				case EnumsConsts.eDatatypes.Map:
					return( string.Format( AppResources.TextDbMy, AppResources.TextDbMaps ) );
				default:
					// Any other datatype is formatted into the same string, so it shows its enum
					// member name.
					return string.Format( AppResources.TextDbMy, datatype );
			}
		}

		/// <summary>
		/// The plural word is used for every count except exactly one, so 0 gives "0 " followed by
		/// TextDbTracks and 1 gives "1 " followed by TextDbTrack.
		/// </summary>
		public static string CountRecords( EnumsConsts.eDatatypes datatype, int count ) {
			switch( datatype ) {
				case EnumsConsts.eDatatypes.Waypoint:
					return count.ToString() + " " + ( count != 1 ? AppResources.TextDbWps : AppResources.TextDbWp );
				case EnumsConsts.eDatatypes.Track:
					return count.ToString() + " " + ( count != 1 ? AppResources.TextDbTracks : AppResources.TextDbTrack );
				case EnumsConsts.eDatatypes.Route:
					return count.ToString() + " " + ( count != 1 ? AppResources.TextDbRoutes : AppResources.TextDbRoute );
				case EnumsConsts.eDatatypes.Map:
					return count.ToString() + " " + ( count != 1 ? AppResources.TextDbMaps : AppResources.TextDbMap );
				default:
					return count.ToString() + " " + datatype;
			}
		}

		public static string NewRecord( EnumsConsts.eDatatypes datatype ) {
			switch( datatype ) {
				case EnumsConsts.eDatatypes.Waypoint:
					return AppResources.TextNewWp;
				case EnumsConsts.eDatatypes.Track:
					return AppResources.TextNewTrack;
				case EnumsConsts.eDatatypes.Route:
					return AppResources.TextNewRoute;
				case EnumsConsts.eDatatypes.Map:
					return AppResources.TextNewMap;
				default:
					// Any datatype without its own caption gets the generic new-item text.
					return AppResources.AppBarNewText;
			}
		}
	}
}
