/*
 * Holds the route currently being navigated and keeps the app settings in step with it. On
 * construction it reloads the route whose id is stored in the settings. Assigning a new route
 * deletes the previously stored one, records the new id and makes the navigation panel the only
 * visible info panel. The navigating and auto-zoom flags are derived from the active route's Navi
 * object and from the settings.
 */
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Navi
{
    public class ActiveNavi
    {
        RouteEx _activeroute;
        AppSettings _settings;
        ViewModel _viewmodel;
        public ActiveNavi(AppSettings settings, ViewModel viewmodel)
        {
            _settings = settings;
            _viewmodel = viewmodel;
            if (_settings.ActiveRouteID>0)
            {
                Route r = viewmodel.GetRoute(_settings.ActiveRouteID);
                if (r!=null)
                {
                    this.ActiveRoute = new RouteEx(r,viewmodel);
                }
            }
        }
        public bool IsNavigating
        {
            get
            {
                // Reads the field rather than ActiveRoute, so checking the flag never creates an
                // empty route; a route whose Navi is a NaviNone does not count as navigating.
                return _activeroute != null && _activeroute.Navi.GetType() != typeof(NaviNone);
            }
        }
        public bool IsAutoZoom
        {
            get
            {
                return IsNavigating && _settings.NaviAutoZoomFactor != 0;
            }
        }
        public bool IsAutoRecalc
        {
            get
            {
                return _settings.NaviAutoRecalc;
            }
        }
        public RouteEx ActiveRoute
        {
            get
            {
                // Never returns null: when no route is set, an empty RouteEx is created and kept
                // as the active route.
                if (_activeroute==null)
                {
                    _activeroute = new RouteEx();
                }
                return _activeroute;
            }
            set
            {
                // An Id of 0 marks a route without a stored record, so only stored routes are
                // deleted from the database when they are replaced or cleared.
                if (_activeroute != null && _activeroute.Mark.Id != 0)
                {
                    _settings.NaviInfoVisible = false;
                    _settings.ActiveRouteID = 0;
                    _viewmodel.DeleteRoute(_activeroute.Mark.Id, DeleteMode.Delete);
                }
                if (value!=null)
                {
                    _settings.ActiveRouteID = value.Mark.Id;
                    _settings.CursorInfoVisible = false;
                    _settings.NaviInfoVisible = true;
                    _settings.SearchInfoVisible = false;                    
                }
                _activeroute = value;
            }
        }
    }
}
