/*
 * Contract the app uses to drive a map view. It raises events for heading, center, map clicks and
 * mark clicks, and exposes view state such as zoom, center, visible area and world mode. It
 * accepts waypoints, tracks, routes, maps, marks and selections to show, update, hide or remove.
 * It also turns pixel offsets into coordinates and forwards generic commands with untyped
 * arguments.
 */
using LanraVia.Db;
using LanraVia.Geo;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Maps
{
    /// <summary>
    /// Flat is member 0, so it is the default of an unassigned Worldmodes value.
    /// </summary>
    public enum Worldmodes { Flat, Globe }

    public enum eMouseStatus { None, Move, LeftButtonDown, RightButtonDown, LeftButtonUp, RightButtonUp, Drag, DragPoint, DragGesture2, DragLeftRight, DragUpDown, Drop, Wheel, Pinch2 }

    /// <summary>
    /// Passes both the wrapped mark and the raw mark object, along with the hit coordinate, the
    /// segment index and two pixel values.
    /// </summary>
    public delegate void MarkClickedDelegate(IMarkEx markex, Coordinate coo, int segment_index, double px, double py, object mark);
    public delegate void MapCenterChangedDelegate();
    public delegate void MapClickedDelegate(Coordinate coordinate);
    public delegate void MapHeadingChangedDelegate(double heading);

    public interface IMapControlQvm3
    {
        event MapHeadingChangedDelegate OnMapHeadingChanged;

        event MapCenterChangedDelegate OnMapCenterChanged;

        event MapClickedDelegate OnMapClicked;

        event MarkClickedDelegate OnMarkClicked;

        float AltWorld { get; set; }

        float Zoom { get; set; }

        float ViewDirection { get; set; }

        Coordinate Center { get; set; }

        /// <summary>
        /// Returns only the loaded marks of the given data type.
        /// </summary>
        List<IMarkEx> GetLoadedMarks(EnumsConsts.eDatatypes datatype);

        /// <summary>
        /// Write-only, so callers push the position in but cannot read it back through this
        /// contract.
        /// </summary>
        Coordinate MyLocation { set; }

        Coordinate CursorLocation { get; set; }

        /// <summary>
        /// Waypoints are added without a return value, while AddTrack and AddRoute below return an
        /// object.
        /// </summary>
        void AddWaypoint(WaypointEx wpex);

        // returns 'this' aka 'track'
        object AddTrack(TrackEx trackex);

        /// <summary>
        /// prepare for move during tracking 
        /// </summary>
        /// <param name="newpoint"></param>
        void AddOnlineTrackPoint(Coordinate newpoint);

        void RemoveActiveRoutePoints(RouteEx activeroute, int pointstogo);

        // returns 'this' aka 'route'
        object AddRoute(RouteEx routeex);

        void AddRouteWpDrag(RouteEx routeex, Coordinate start_coo, int insert_at, bool isvia);

        Task<bool> AddSelection(Selection selection);

        // throws: FileNotFoundException
        Task<bool> AddMap(MapEx mapex);

        //not "ref" to prevent FlashNavigate after ChangeMarkHasPosition
        Task AddMark(IMarkEx markex);

        /// <summary>
        /// The WhatsChanging argument names the aspect that changed; UpdateMarks applies the same
        /// argument to a whole selection.
        /// </summary>
        void UpdateMark(IMarkEx markex, WhatsChanging whatschanging);

        void UpdateMarks(Selection selection, WhatsChanging whatschanging);

        /// <summary>
        /// Routes have a dedicated update that takes no WhatsChanging argument, unlike UpdateMark.
        /// </summary>
        void UpdateRoute(RouteEx routeex);

        void RemoveMark(IMarkEx markex);

        Task RemoveSelection(Selection selection);

        void HideMark(IMarkEx markex);

        /// <summary>
        /// Lets callers check presence before adding or removing a mark.
        /// </summary>
        bool ContainsMark(IMarkEx markex);

        LocationArea CurrentVisibleMapDetail { get; set; }

        /// <summary>
        /// change screenoffset coordinate with pixeloffset
        /// </summary>
        /// <param name="coo"></param>
        /// <param name="pixel_dx"></param>
        /// <param name="pixel_dy"></param>
        /// <returns>new screenoffset coordinate</returns>
        Coordinate OffsetCoordinate(Coordinate coo, double pixel_dx, double pixel_dy);

        /// <summary>
        /// Read-only; derived by the control from the current view.
        /// </summary>
        double ResolutionMeterPixel { get; }
        void UpdateMapParams();
        void Pause();
        void Resume();
        void Close();
        Worldmodes Worldmode { get; set; }

        /// <summary>
        /// The arguments and the returned object are untyped, so callers must pass what the command
        /// expects and cast the result.
        /// </summary>
        object PerformCommand(MapHelpers.Commands command, params object[] args);

        /// <summary>
        /// Exposes the control's progress callback so other code can report through it.
        /// </summary>
        ReportProgressDelegate ReportProgress { get; }
    }
}
