using System;

namespace LanraVia.Db
{
    public class EnumsConsts
    {
        #region Methods

        // ReSharper disable InconsistentNaming
        [Flags]
        public enum InternalLayer
        {
            /// <summary>
            /// Sign bit; every internal layer below has it set, so those values are negative as
            /// int.
            /// </summary>
            Internal = int.MinValue,
            DebugInfo = Internal | 0x40000000, // debug_UI_Info_highlight_point
            MapGrid = Internal | 0x20000000, // Grid, not GridLegacy
            EmptyWorld = Internal | 0x10000000,
            Cursor = Internal | 0x08000000,
            MyLocation = Internal | 0x04000000,
            Highlight = Internal | 0x02000000,
            Calpoint = Internal | 0x01000000,
            OnlineWeatherIcons = Internal | 0x00400000,
            PrintPreview = Internal | 0x00200000,
            DayNightTerminator = Internal | 0x00100000,

            /// <summary>
            /// These low values have no Internal bit; NoContextmenu equals RouteQvmHack |
            /// NoMouseOverHighlight, so testing it as a flag also matches either one alone.
            /// </summary>
            RouteQvmHack = 0x00000001, // zeigt Route als Map im Layerkonzept an. 
            NoMouseOverHighlight = 0x00000002, // nach dem ein Kartenobjekt mit der Maus markiert wurde 
            NoContextmenu = 0x00000003, // raus mit dem lästigen Kontextmenü/Balloon-Info bei Map-Objekten
        }

        /// <summary>
        /// Flags zu Projekt, Folder, etc
        /// </summary>
        [Flags]
        public enum eDatatypes
        {
            /// <summary>
            /// Bit 0x1 is not used; each type has its own bit so that sets can be combined.
            /// </summary>
            None = 0,
            Waypoint = 0x00000002,
            Route = 0x00000004,
            RouteWP = 0x00000008,
            Track = 0x00000010,
            Trackpoint = 0x00000020,
            Map = 0x00000040,
            Database = 0x00000080,
            MapTile = 0x00000100,
            Record = 0x00000200,
            Poi = 0x00000400,
            Table = 0x00000800,
            Drawing = 0x00001000,
            Categorie = 0x00002000,
            Folder = 0x00004000,
            Project = 0x00008000,
            ProjectItem = 0x00010000,
            Package = 0x00020000,

            CloudFile = 0x00040000,
            MobileDevice = 0x00080000,
            GpsDevice = 0x00100000,
            Connection = 0x00200000,
            // Batch
            ProjParams = 0x00400000, // Projektionaparameter setzen Adressbook Import/Export
            SharedLocation = 0x00800000, // Live-Location
            DrawingEntity = 0x01000000, 
            Photo = 0x02000000, // Mediapunkt
            TrackFitness = 0x04000000, // get movement specific infos (calories, cycling speed, etc)
            TrackpointFitness = 0x08000000, // get movement specific infos per trackpoint (cycling speed, etc)

            /// <summary>
            /// All covers only the main content types, not every bit; AllMarks also adds the
            /// fitness bits but leaves out Map and Project.
            /// </summary>
            All = Waypoint | Route | Track | Map | Drawing | Project | Photo,
            AllMarks = Waypoint | Route | Track | Drawing | Photo | TrackFitness | TrackpointFitness,
            Files = CloudFile | Folder | Database,
            qmograph = 0x10000000,
            Undef = None,
        }

        [Flags]
        public enum eDetailsFlags
        {
            /// <summary>
            /// Starts at 16, so the lower bits are free.
            /// </summary>
            InfoTab = 16,
            XYTab = 32,
            LegendTab = 64,
        }

        [Flags]
        public enum eFlags
        {
            None = 0,
            _notused1 = 1,
            SharedLocation = 2, // _flagupdate1, Tracklog fortlaufend aktualisiert // Tresor
            SaveTracklog = 4, // _flagupdate2, Tracklog fortlaufend geschrieben
            CenterLocation = 8, // Waypoint center location
            DontUseForNav = 0x400, // _flagexclude1, nicht für Routing benutzen
            IsDestination = 0x800, // Zielpunkt der Route, temporär
            ActiveRoute = 0x1000, // Aktive Route, wird angezeigt
            SyncGeoExif = 0x2000, // Flag if Sync geolocation result to exif metadata
            AstroInfos = 0x8000, // Flag if show additional moon position etc per destination time within info.
            OnlineDataSource = 0x10000,
            SharedNewLocationSayName = 0x0020000,
            RouteWPDontShow = 0x40000,
            SharedShowSpeed = 0x0080000,
            RouteDontAutoCalc = 0x0100000,   // Routenpunkt toggeld für autocalc
            IntermediatePoint = 0x00400000,  // Track oder TrackPoint ist ein Zwischenpunkt
            StartpointRoundtrip = 0x00800000, // Startpunkt ist auch gleichzeitig der Endpunkt, also für Roundtrip-Route
        }

        [Flags]
        public enum eFlagsMap
        {
            None = 0,
            Crypted_1 = 1,
            NeedOnlineActivation = 2,
            ShowLegendOnOpen = 0x200,
            MapNeedsRegularyRefresh = 0x1000, // Karte, welche alle x Tage neu heruntergeladen werden soll (Aktualität)
            MapDontUseCache = 0x2000, // don't use cache, overrides the old behaviour according to a terraserver url detection in CacheMode
            MapDontUseServer = 0x4000,
            CacheRasterTiles = 0x8000,
            OnlinePois = 0x10000,
            UrlIsFolder = 0x20000,
        }

        [Flags]
        public enum eFlagsStyle
        {
            None = 0,
            UseBitmapColors = 1,
            HideName = 2, // Text nicht anzeigen
            PlainLine = 4,
            PlainPoints = 8, 
            DirectionArrows = 0x10,
            TrpDots = 0x20,
            Dashed = 0x40,
            Breaks = 0x80, // Segment-Unterbrechungen (Lücken) in der Route anzeigen

            SegmentcolorsAltitude = 0x800,
            SegmentcolorsSpeed = 0x1000,
            SegmentcolorsSurface = 0x2000,
            SegmentcolorsPace = 0x4000,
            SegmentcolorsHeartbeats = 0x8000,
            SegmentcolorsCadence = 0x10000,
            UseSegmentcolors = 0x20000,
            /// <summary>
            /// Mask for any per-segment coloring source; UseSegmentcolors is a separate switch and
            /// is not part of it.
            /// </summary>
            Segmentcolors = SegmentcolorsAltitude | SegmentcolorsSpeed | SegmentcolorsSurface | SegmentcolorsPace | SegmentcolorsHeartbeats | SegmentcolorsCadence,
        }

        [Flags]
        public enum eStatisticFlags
        {
            None = 0,
            Length = 0x001,
            Duration = 0x002,
            StartTime = 0x004,
            CountPoints = 0x008,
            SpeedMin = 0x010,
            SpeedMax = 0x020,
            SpeedAvg = 0x040,
            SpeedAvgMoving = 0x080, // durchschnitt während Zeit in Bewegung
            TimeMoving = 0x100,
            TimePaused = 0x200,
            AltSumUp = 0x400,
            AltSumDown = 0x800,
            AltMin = 0x1000,
            AltMax = 0x2000,
            HeartbeatsMin = 0x4000,
            HeartbeatsMax = 0x8000,
            HeartbeatsAvg = 0x10000,
            StepsMin = 0x20000,
            StepsMax = 0x40000,
            StepsAvg = 0x80000,
            // minimum heart rate, maximum heart rate , cadence (garmin: The rate in revolutions/minute for a bicycle or steps/minute for running.)
            GrmCalories = 0x100000,
            GrmAvgCadence = 0x200000,
            GrmAltAscent = 0x400000,
            GrmAltDescent = 0x800000,
            Area = 0x1000000, // Polygon
        }
        #endregion

        [Flags]
        public enum eDbFlags
        {
            Visible = eMarkFlags.Visible,
            ActiveNavi = eFlags.ActiveRoute,
            ExifSync = eFlags.SyncGeoExif,
        }

        public enum eRouteFlags
        {
            IsRoute = 0x4000,
            IsGpxFile = 0x200000,
        }
    }
}
