using System;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor;
using System.Web.UI;
using System.Drawing;
using Zennetia.SyraLor.GeoStream.Authentication;
using Zennetia.SyraLor.ImageUtils;
using SysDrawImg = System.Drawing.Imaging;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Overlay tile resolver, can serve an overlay tile in response to a given HttpRequest and HTTPResponse
    /// </summary>
    public abstract class Overlay : NoUserTileBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        protected Overlay()
            : base()
        {
        }

        /// <summary>
        /// Performs a request to make a tile given HTTPServerUtility and HTTPResponse objects, identify relevant user, set of drawing parameters and debug mode.
        /// </summary>
        /// <param name="user">User requesting tile</param>
        /// <param name="p">Drawing parameters to use for tile</param>
        /// <param name="debug">Debug mode on / off</param>
        protected override void DoRequest( AuthenticatedUser user, TileParams p, bool debug )
        {
            // Overlays that render themselves build a cache key from their type and parameters;
            // others must override this method.
            if( this is IMapRenderer )
            {
                // Use the type name for now (mostly unique), unique only combined with the cachekey below
                var type = GetType().AssemblyQualifiedName;
                // Additional info
                var cacheKey = type + "-" + GetCacheKey( p );
                DoRequest( p, cacheKey, (IMapRenderer)this );
                return;
            }

            throw new InvalidOperationException( "Overlays must implement IMapRenderer or DoRequest must be overriden" );
        }

        /// <summary>
        /// Performs a request to make a tile given supertile, parameters, server and response objects.
        /// </summary>
        /// <param name="p"></param>
		/// <param name="cacheKey">A unique key to cache the rendered results with, null makes tile caching unavailable</param>
        /// <param name="renderer">Object used to render the content onto the tile. May or may not be this object.</param>
		protected void DoRequest( TileParams p, string cacheKey, IMapRenderer renderer )
        {
            Logger.Info( "Started Serving RouteOverlay Request" );

            // Format the image correctly for this users' browser.
            // This assumes non-IE7 browsers can cope with PNG overlays (correct).
            int IEbegining = ( Request[ "HTTP_USER_AGENT" ] ?? "" ).IndexOf( "MSIE" );
            bool send_as_png = false;
            if( IEbegining == -1 )
            {
                send_as_png = true;
            }
            else
            {
                // A version token that is not a number makes double.Parse throw here.
                if( double.Parse( Request[ "HTTP_USER_AGENT" ].Substring( IEbegining + 5 ).Split( ';' )[ 0 ] ) >= 7.0 )
                {
                    send_as_png = true;
                }
            }

            // Cache settings
            var tileCacheSettings = new TileCacheSettings() { Key = cacheKey };

            // Generate the super tile for this context.
            SuperTile supertile = GenerateSuperTile(
                p, null, null,
                TileRequestType.GBMap, "", MapType.MapOverlay,
                renderer, tileCacheSettings
            );

            // Get the tile out of the supertile.
            bool fromCache;
            // Tile coordinates are reduced modulo the supertile size to address a tile within its
            // supertile; with 4 tiles per supertile, X 10 becomes 2.
            System.Drawing.Image tile = supertile.GetTile( p.X % p.TilesPerSuperTile, p.Y % p.TilesPerSuperTile, out fromCache );

            // Write the tile.
            if( send_as_png )
            {
                ASPGraphicsUtils.WriteToOutputAsPNG( tile, Response );
            }
            else
            {
                /* 
                This is the path taken by MS IE < 7

                It's not perfect, but by using paletized gif
                output and only painting things that aren't already 
                transparent a reasonably passable tile is produced
                */

                Color keyColour = Color.Black;
                // Black is the key colour treated as transparent in the paletted GIF.
                ASPGraphicsUtils.WriteToOutputAsGIF( tile, keyColour, Response );
            }

            Logger.Info( "Finished Serving RouteOverlay Request" );
        }

        protected virtual void Render(Graphics g, IMap m)
        {
        }

        #region IMapRenderer implementation
        /// <summary>
        /// Gets the required rendermodes for this overlay.
        /// </summary>
        public virtual RenderMode RequiredRendermodes
        {
            get
            {
                // By default overlays draw after labels.
                return RenderMode.PostLabelling;
            }
        }

        /// <summary>
        /// Renders the content of the overlay.
        /// </summary>
        /// <param name="graphics">The graphics object onto which the tile is being rendered.</param>
        /// <param name="rc">Relevant information about the current state of the rendering.</param>
        public virtual void Render(Graphics graphics, RenderContext rc)
        {
            Render(graphics, rc.Map);
        }
        #endregion
    }
}
