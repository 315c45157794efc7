using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Routeoverlay tile resolver, given a query string containing a route member giving a route guid it will retrieve the relevant route from the cache
    /// and render it on top of a transparent tile in the correct location, and render it ready for upload to the client browser (can transmit as png or with checks, gif)
    /// Optional query string member color identifies the color to draw the route in.
    /// </summary>
    public class RouteOverlay : Overlay
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public RouteOverlay()
            : base()
        {
        }

        /// <summary>
        /// Helper function to get a route from the current server cache.
        /// </summary>
        /// <param name="guid">GUID for the route in use.</param>
        /// <returns>A Route object.</returns>
        protected Route GetRouteByGuid( Guid guid )
        {
            // Routes are looked up in the application cache by the GUID's string form; a missing
            // or other-typed entry is treated as not found.
            Route r = Context.Cache[ guid.ToString() ] as Route;

            if( r == null )
            {
                throw new SyraLorInternalException( InternalExceptions.RouteNonExistantRouteGuid );
            }

            return r;
        }

        protected override void Render(Graphics g, IMap m)
        {
        }

        #region ITileResolver Members
        public override void Render(Graphics graphics, RenderContext rc)
        {
            // Route drawing happens only in the pre-labelling pass, so labels are drawn over it.
            if(rc.Mode != RenderMode.PreLabelling)
            {
                return;
            }

            Route route = null;
            try
            {
                // A missing or malformed route parameter, or an unknown route, all end in the
                // redirect below.
                route = GetRouteByGuid( new Guid( Request[ "route" ] ) );
            }
            catch( Exception )
            {
                // Passing true ends the response, so execution does not continue with a null
                // route.
                Response.Redirect( "routenotfound.aspx", true );
            }

            // All syralor basic routing processes happen here.

            // This thread can start the Calculate if necessary
            lock(route)
            route.Calculate();


            // Get the directiosn for the current route
            Directions directions = route.GetDirections();

            // Check if we were asked for a route with a particular color.
            if( Request[ "color" ] != null )
            {
                bool firefox = ( Request[ "HTTP_USER_AGENT" ] ?? "" ).IndexOf( "Firefox" ) != -1;
                // Ensure routes are opaque.
                int colour = int.Parse( Request[ "color" ], NumberStyles.HexNumber );
                // Very inefficient method to decide if we should make routes opaque - will probably need changing.
                if( colour <= 0xFFFFFF && colour >= 0x000000 )
                {
                    // Firefox is busto
                    if( firefox )
                    {
                        // When 0 this alpha adustment is wasted.
                        colour = colour + unchecked( (int)0xAA000000 );
                    }
                }
                // Send it to the directions to render onto the tile.
                directions.RenderColor = Color.FromArgb( colour );
            }
            // Supports blalpha, semi transparency.

            directions.Render( graphics, rc ); 
        }
        #endregion
    }
}
