using Zennetia.SyraLor;

namespace Zennetia.SyraLor.GeoStream.Server {
	/// <summary>
	/// This base class can be used to create tile-based geostream servers
	/// that will not require user authentication (only if EnableTilesWithoutAuth is true).
	/// </summary>
	public abstract class NoUserTileBase : TileBase {
		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected NoUserTileBase() {}

		#endregion
		#region Public Properties

		/// <summary>
		/// Returns false if it is okay for the server to serve tiles
		/// to clients without providing user credentials.
		/// </summary>
		protected override bool AuthenticationRequired {
			// Tiles are served without sign-in only while the setting is on.
			get {
				return !GeoStreamSettings.EnableTilesWithoutAuth;
			}
		}

		#endregion
	}
}
