/*
 * Provides typed application settings over an abstract key-value store. Each public property pairs
 * a private key-name constant with a default, reads through a GetValueOrDefault overload and
 * writes through an AddOrUpdateValue overload. A platform subclass supplies those overloads. The
 * class holds no setting values itself, so every get and every set reaches the store. Enum
 * settings are cast to int in both directions, and the Coordinate and DateTime defaults live in
 * instance fields rather than constants. Only a concrete subclass that implements all twelve
 * abstract members can be instantiated.
 */
using TorneLio.Declares.Clouds;
using TorneLio.Declares.CompassControl;
using TorneLio.Declares.Map;
using TorneLio.Declares.OnlinePortal;
using TorneLio.Declares.Search;
using TorneLio.Geo;
using TorneLio.Geo.Units;
using System;

namespace TorneLio
{
    /// <summary>
    /// ViewModel must have this as a property AppSettings
    /// ev. TorneLio.Project.Core.AppSettings : TorneLio.AppSettings
    /// for Storageapropiate implementation if this abstract class
    /// Bing IsolatedStorageSettings (Mango), Windows.Storage.ApplicationDataContainer (Windows8)
    /// </summary>
    public abstract class AppSettings
    {
        /// <summary>
        /// Each setting is a pair of members: a key-name string under which the store keeps it, and
        /// a default that the property passes as the fallback argument of GetValueOrDefault.
        /// Changing a key string makes the property read and write a different store entry, so
        /// values saved under the old key are no longer reached.
        /// </summary>
        private const string InfoInRecordlistKeyName = "InfoInRecordlistSetting";
        /// <summary>
        /// The default's declared type picks the read overload: this bool constant sends
        /// InfoInRecordlist through the bool GetValueOrDefault.
        /// </summary>
        private const bool InfoInRecordlistDefault = true;

        private const string LightThemeKeyName = "LightThemeSetting";
        private const bool LightThemeDefault = true;

        private const string NoPowerSaveKeyName = "NoPowerSaveSetting";
        private const bool NoPowerSaveDefault = true;

        private const string MapZoomlevelKeyName = "MapZoomlevel";
        /// <summary>
        /// Declared float so MapZoomlevel reads through the float overload; the integer literal 2
        /// is converted to 2.0f at compile time.
        /// </summary>
        private const float MapZoomlevelDefault = 2;

        private const string GlobalMapKeyName = "GlobalMap";
        private const string GlobalMapDefault = "";

        private const string MapCenterKeyName = "MapCenter";
        /// <summary>
        /// Not const, because Coordinate.Empty() is a method call and a const initialiser cannot
        /// contain one; as an instance field it is set once per AppSettings object, and that single
        /// value is handed as fallback to every MapCenter read.
        /// </summary>
        private Coordinate MapCenterDefault = Coordinate.Empty();

        private const string CursorLocationKeyName = "CursorLocation";
        /// <summary>
        /// Same pattern as MapCenterDefault: one Coordinate.Empty() result per instance, used as
        /// the CursorLocation fallback.
        /// </summary>
        private Coordinate CursorLocationDefault = Coordinate.Empty();

        private const string MyLastLocationKeyName = "MyLastLocation";
        /// <summary>
        /// Fallback for MyLastLocation, built the same way as the other two Coordinate defaults.
        /// </summary>
        private Coordinate MyLastLocationDefault = Coordinate.Empty();

        private const string GpsActiveKeyName = "GpsActive";
        private const bool GpsActiveDefault = true;

        private const string MapSettingCenterLocationKeyName = "MapSettingCenterLocation";
        private const bool MapSettingCenterLocationDefault = true;

        private const string AllowGpsBackgroundKeyName = "AllowGpsBackground";
        private const bool AllowGpsBackgroundDefault = true;

        private const string TracklogActiveKeyName = "TracklogActive";
        private const bool TracklogActiveDefault = true;

        private const string MapCartographicModeKeyName = "MapCartographicMode";
        /// <summary>
        /// Enum defaults such as this one are cast to int by their property, because the store has
        /// no enum overloads; the member's int value is what reaches the store.
        /// </summary>
        private const eMapMode MapCartographicModeDefault = eMapMode.Road;

        private const string MapSettingColormodeDarkKeyName = "MapSettingsColormodeDark";
        private const bool MapSettingColormodeDarkDefault = false;

        private const string MapSettingsCursorAddressKeyName = "MapSettingsCursorAddress";
        private const bool MapSettingsCursorAddressDefault = true;

        private const string MapDisplayLandmarksKeyName = "MapDisplayLandmarks";
        private const bool MapDisplayLandmarksDefault = false;

        private const string MapDisplayTrafficKeyName = "MapDisplayTraffic";
        private const bool MapDisplayTrafficDefault = false;

        private const string MapDisplayPedestrianKeyName = "MapDisplayPedestrian";
        private const bool MapDisplayPedestrianDefault = false;

        private const string MapSettingPitch60KeyName = "MapSettingPitch60";
        private const bool MapSettingPitch60Default = false;

        private const string MapSettingHeadingUpKeyName = "MapSettingHeadingUp";
        private const bool MapSettingHeadingUpDefault = false;

        private const string MapSettingAnimationKeyName = "MapSettingAnimation";
        private const bool MapSettingAnimationDefault = true;

        private const string MapSettingZoomCentersCursorKeyName = "MapSettingZoomCentersCursor";
        private const bool MapSettingZoomCentersCursorDefault = true;

        private const string AllowLocationKeyName = "AllowLocation";
        private const bool AllowLocationDefault = false;

        private const string MapChooserBingKeyName = "MapChooserBing";
        private const bool MapChooserBingDefault = true;

        private const string MapChooserOverlayKeyName = "MapChooserOverlay";
        private const bool MapChooserOverlayDefault = true;

        private const string MapOverlayUrlKeyName = "MapOverlayUrl";
        private const string MapOverlayUrlDefault = "";

        /// <summary>
        /// Write half of the store contract, one overload per stored type. A property's value type
        /// picks the overload at compile time: bool, int, string, DateTime and Coordinate match
        /// directly, enums are cast to int first, and float values have no exact match.
        /// </summary>
        public abstract void AddOrUpdateValue(string key, string value);
        /// <summary>
        /// Receives the int settings and every enum setting after its cast to int.
        /// </summary>
        public abstract void AddOrUpdateValue(string key, int value);
        public abstract void AddOrUpdateValue(string key, bool value);
        /// <summary>
        /// Both float settings land here on write, because float converts implicitly to double and
        /// to no other parameter type of these overloads.
        /// </summary>
        public abstract void AddOrUpdateValue(string key, double value);
        /// <summary>
        /// Used only by ShareLastReport.
        /// </summary>
        public abstract void AddOrUpdateValue(string key, DateTime value);
        /// <summary>
        /// Coordinate values are passed unchanged; how they are kept is left to the subclass.
        /// </summary>
        public abstract void AddOrUpdateValue(string key, Coordinate value);

        /// <summary>
        /// Read half of the contract. Each property passes its key and its default constant or
        /// field; the overload is chosen by the static type of that default, so changing a
        /// default's declared type moves the property to a different overload.
        /// </summary>
        public abstract string GetValueOrDefault(string key, string defaultValue);
        /// <summary>
        /// Serves the int settings and, with the default cast to int, every enum setting, whose
        /// property then casts the result back to its enum.
        /// </summary>
        public abstract int GetValueOrDefault(string key, int defaultValue);
        public abstract bool GetValueOrDefault(string key, bool defaultValue);
        /// <summary>
        /// Only MapZoomlevel and OnlineSearchPortalRadius read through this overload, and both
        /// write through the double overload, because the write side has a double overload but no
        /// float one while the read side has float but no double.
        /// </summary>
        public abstract float GetValueOrDefault(string key, float defaultValue);
        /// <summary>
        /// Read counterpart used only by ShareLastReport.
        /// </summary>
        public abstract DateTime GetValueOrDefault(string key, DateTime defaultValue);
        /// <summary>
        /// Used by the three Coordinate settings with their per-instance Empty() defaults.
        /// </summary>
        public abstract Coordinate GetValueOrDefault(string key, Coordinate defaultValue);

        /// <summary>
        /// Every property here is a pass-through with no field behind it: the getter queries the
        /// store on each access and the setter writes on each assignment, so repeated reads cost
        /// one store lookup each.
        /// </summary>
        public bool InfoInRecordlist
        {
            get { return GetValueOrDefault(InfoInRecordlistKeyName, InfoInRecordlistDefault); }
            set { AddOrUpdateValue(InfoInRecordlistKeyName, value); }
        }
        public bool LightTheme
        {
            get { return GetValueOrDefault(LightThemeKeyName, LightThemeDefault); }
            set { AddOrUpdateValue(LightThemeKeyName, value); }
        }
        public bool NoPowerSave
        {
            get { return GetValueOrDefault(NoPowerSaveKeyName, NoPowerSaveDefault); }
            set { AddOrUpdateValue(NoPowerSaveKeyName, value); }
        }
        /// <summary>
        /// The setter's float value is widened to double and written through the double overload,
        /// while the getter reads through the float overload with MapZoomlevelDefault as fallback.
        /// </summary>
        public float MapZoomlevel
        {
            get { return GetValueOrDefault(MapZoomlevelKeyName, MapZoomlevelDefault); }
            set { AddOrUpdateValue(MapZoomlevelKeyName, value); }
        }
        /// <summary>
        /// The property name and the store key differ: the value lives under GlobalMapKeyName, so
        /// looking in the store for the property name will not find it.
        /// </summary>
        public string GlobalMapDbKey
        {
            get { return GetValueOrDefault(GlobalMapKeyName, GlobalMapDefault); }
            set { AddOrUpdateValue(GlobalMapKeyName, value); }
        }
        /// <summary>
        /// The Coordinate overloads carry this value both ways; the fallback is the instance field
        /// MapCenterDefault, not a constant.
        /// </summary>
        public Coordinate MapCenter
        {
            get { return GetValueOrDefault(MapCenterKeyName, MapCenterDefault); }
            set { AddOrUpdateValue(MapCenterKeyName, value); }
        }
        /// <summary>
        /// Coordinate round trip through the Coordinate overloads, falling back to the per-instance
        /// CursorLocationDefault.
        /// </summary>
        public Coordinate CursorLocation
        {
            get { return GetValueOrDefault(CursorLocationKeyName, CursorLocationDefault); }
            set { AddOrUpdateValue(CursorLocationKeyName, value); }
        }
        /// <summary>
        /// Same Coordinate round trip, falling back to MyLastLocationDefault.
        /// </summary>
        public Coordinate MyLastLocation
        {
            get { return GetValueOrDefault(MyLastLocationKeyName, MyLastLocationDefault); }
            set { AddOrUpdateValue(MyLastLocationKeyName, value); }
        }
        public bool GpsActive
        {
            get { return GetValueOrDefault(GpsActiveKeyName, GpsActiveDefault); }
            set { AddOrUpdateValue(GpsActiveKeyName, value); }
        }
        public bool MapSettingCenterLocation
        {
            get { return GetValueOrDefault(MapSettingCenterLocationKeyName, MapSettingCenterLocationDefault); }
            set { AddOrUpdateValue(MapSettingCenterLocationKeyName, value); }
        }
        public bool AllowGpsBackground
        {
            get { return GetValueOrDefault(AllowGpsBackgroundKeyName, AllowGpsBackgroundDefault); }
            set { AddOrUpdateValue(AllowGpsBackgroundKeyName, value); }
        }
        public bool TracklogActive
        {
            get { return GetValueOrDefault(TracklogActiveKeyName, TracklogActiveDefault); }
            set { AddOrUpdateValue(TracklogActiveKeyName, value); }
        }
        /// <summary>
        /// The enum travels as its int value: the setter casts to int and the getter casts the
        /// stored int back without any range check, so a number matching no eMapMode member still
        /// comes back typed as eMapMode. Renumbering eMapMode members would change what existing
        /// stored numbers mean.
        /// </summary>
        public eMapMode MapCartographicMode
        {
            get { return (eMapMode)GetValueOrDefault(MapCartographicModeKeyName, (int)MapCartographicModeDefault); }
            set { AddOrUpdateValue(MapCartographicModeKeyName, (int)value); }
        }
        public bool MapSettingColormodeDark
        {
            get { return GetValueOrDefault(MapSettingColormodeDarkKeyName, MapSettingColormodeDarkDefault); }
            set { AddOrUpdateValue(MapSettingColormodeDarkKeyName, value); }
        }
        public bool MapSettingsCursorAddress
        {
            get { return GetValueOrDefault(MapSettingsCursorAddressKeyName, MapSettingsCursorAddressDefault); }
            set { AddOrUpdateValue(MapSettingsCursorAddressKeyName, value); }
        }
        public bool MapDisplayLandmarks
        {
            get { return GetValueOrDefault(MapDisplayLandmarksKeyName, MapDisplayLandmarksDefault); }
            set { AddOrUpdateValue(MapDisplayLandmarksKeyName, value); }
        }
        public bool MapDisplayTraffic
        {
            get { return GetValueOrDefault(MapDisplayTrafficKeyName, MapDisplayTrafficDefault); }
            set { AddOrUpdateValue(MapDisplayTrafficKeyName, value); }
        }
        public bool MapDisplayPedestrian
        {
            get { return GetValueOrDefault(MapDisplayPedestrianKeyName, MapDisplayPedestrianDefault); }
            set { AddOrUpdateValue(MapDisplayPedestrianKeyName, value); }
        }
        public bool MapSettingPitch60
        {
            get { return GetValueOrDefault(MapSettingPitch60KeyName, MapSettingPitch60Default); }
            set { AddOrUpdateValue(MapSettingPitch60KeyName, value); }
        }
        public bool MapSettingHeadingUp
        {
            get { return GetValueOrDefault(MapSettingHeadingUpKeyName, MapSettingHeadingUpDefault); }
            set { AddOrUpdateValue(MapSettingHeadingUpKeyName, value); }
        }
        public bool MapSettingAnimation
        {
            get { return GetValueOrDefault(MapSettingAnimationKeyName, MapSettingAnimationDefault); }
            set { AddOrUpdateValue(MapSettingAnimationKeyName, value); }
        }
        public bool MapSettingZoomCentersCursor
        {
            get { return GetValueOrDefault(MapSettingZoomCentersCursorKeyName, MapSettingZoomCentersCursorDefault); }
            set { AddOrUpdateValue(MapSettingZoomCentersCursorKeyName, value); }
        }
        public bool AllowLocation
        {
            get { return GetValueOrDefault(AllowLocationKeyName, AllowLocationDefault); }
            // Boolean pass-through with false as fallback, while GpsActive and AllowGpsBackground
            // fall back to true; this class derives none of these settings from another.
            set { AddOrUpdateValue(AllowLocationKeyName, value); }
        }
        public bool MapChooserBing
        {
            get { return GetValueOrDefault(MapChooserBingKeyName, MapChooserBingDefault); }
            set { AddOrUpdateValue(MapChooserBingKeyName, value); }
        }
        public bool MapChooserOverlay
        {
            get { return GetValueOrDefault(MapChooserOverlayKeyName, MapChooserOverlayDefault); }
            set { AddOrUpdateValue(MapChooserOverlayKeyName, value); }
        }
        /// <summary>
        /// Plain string pass-through; the property does not check the stored text in any way.
        /// </summary>
        public string MapOverlayUrl
        {
            get { return GetValueOrDefault(MapOverlayUrlKeyName, MapOverlayUrlDefault); }
            set { AddOrUpdateValue(MapOverlayUrlKeyName, value); }
        }

        /// <summary>
        /// Second block of key/default pairs, laid out like the first; its properties follow the
        /// block, and the same rules on key names and default types hold.
        /// </summary>
        private const string SaveWpGetAddressKeyName = "SaveWpGetAddress";
        private const bool SaveWpGetAddressDefault = true;

        private const string SaveWpCursorKeyName = "SaveWpCursor";
        private const bool SaveWpCursorDefault = true;

        private const string StatusBarVisibleKeyName = "StatusBarVisible";
        private const bool StatusBarVisibleDefault = true;

        private const string CursorInfoVisibleKeyName = "CursorInfoVisible";
        private const bool CursorInfoVisibleDefault = true;

        private const string NaviInfoVisibleKeyName = "NaviInfoVisible";
        private const bool NaviInfoVisibleDefault = false;

        private const string SearchInfoVisibleKeyName = "SearchInfoVisible";
        private const bool SearchInfoVisibleDefault = false;

        private const string SearchLastKeyName = "SearchLast";
        private const string SearchLastDefault = "";

        private const string ActiveDatabaseNameKeyName = "ActiveDatabaseName";
        private const string ActiveDatabaseNameDefault = "";

        private const string UserIdKeyName = "UserId";
        private const string UserIdDefault = "";

        private const string ShareMyLocationKeyName = "ShareMyLocation";
        private const bool ShareMyLocationDefault = false;

        /// <summary>
        /// int defaults such as this one read through the int overload, and the property returns
        /// whatever int the store yields with no lower or upper bound applied.
        /// </summary>
        private const string ShareIntervallSecondsKeyName = "ShareIntervallSeconds";
        private const int ShareIntervallSecondsDefault = 60;

        private const string WebMapRefreshMinutesKeyName = "WebMapRefreshMinutes";
        private const int WebMapRefreshMinutesDefault = 5;

        private const string AutoCenterLocationSecondsKeyName = "AutoCenterLocationSeconds";
        private const int AutoCenterLocationSecondsDefault = 60;

        private const string AutoCenterLocationKeyName = " AutoCenterLocation";
        private const bool AutoCenterLocationDefault = true;

        private const string ShareMyIDKeyName = "ShareMyID";
        /// <summary>
        /// ShareMyID is the only string setting whose fallback is a non-empty literal.
        /// </summary>
        private const string ShareMyIDDefault = "Me";

        private const string ShareMessageKeyName = "ShareMessage";
        private const string ShareMessageDefault = "";

        private const string SendEmailAddressKeyName = "SendEmailAddress";
        private const string SendEmailAddressDefault = "";

        private const string SendSMSNumberKeyName = "SendSMSNumber";
        private const string SendSMSNumberDefault = "";

        private const string TracklogResolutionKeyName = "TracklogResolution";
        private const int TracklogResolutionDefault = 50;  // / 100

        private const string LiveCurrentCloudKeyName = "LiveCurrentCloud";
        private const eClouds LiveCurrentCloudDefault = eClouds.Skydrive;

        private const string NaviOptionsKeyName = "NaviOptions";
        /// <summary>
        /// Passed through as a single int; this class neither splits nor checks the number.
        /// </summary>
        private const int NaviOptionsDefault = 416;

        private const string RouteOptionsKeyName = "RouteOptions";
        private const int RouteOptionsDefault = 0;

        private const string ShareLastReportKeyName = "ShareLastReport";
        /// <summary>
        /// A DateTime cannot be const and new DateTime(...) is a constructor call, so this default
        /// is an instance field created once per AppSettings object and used as the ShareLastReport
        /// fallback.
        /// </summary>
        private DateTime ShareLastReportDefault = new DateTime(2000, 1, 1);

        private const string RouteListCollapsedKeyName = "RouteListCollapsed";
        private const bool RouteListCollapsedDefault = true;

        private const string MapSettingCompassKeyName = "MapSettingCompass";
        private const bool MapSettingCompassDefault = false;

        private const string CompassModeKeyName = "CompassMode";
        private const eCompassMode CompassModeDefault = eCompassMode.Gps;

        private const string NaviAutoRecalcKeyName = "NaviAutoRecalc";
        private const bool NaviAutoRecalcDefault = true;

        private const string NaviVoiceKeyName = "NaviVoice";
        private const bool NaviVoiceDefault = true;

        private const string NaviVoiceGenderKeyName = "NaviVoiceGender";
        /// <summary>
        /// NaviVoiceGender is kept as a plain int rather than an enum, so the property accepts and
        /// returns any int.
        /// </summary>
        private const int NaviVoiceGenderDefault = 1;

        private const string CoordinatesystemKeyName = "Coordinatesystem";
        private const eCoordinatesystem CoordinatesystemDefault = eCoordinatesystem.DDMMM;

        private const string UnitsKeyName = "Units";
        private const eUnits UnitsDefault = eUnits.Metric;

        private const string Check1AdOvKeyName = "Check1AdOv";     // bool
        private const bool Check1AdOvDefault = false;

        private const string GpsPageLastPivotKeyName = "GpsPageLastPivot";
        private const int GpsPageLastPivotDefault = 0;

        private const string OnlineSearchPortalServerKeyName = "OnlineSearchPortalServer";
        private const ePortal OnlineSearchPortalServerDefault = ePortal.OSM_Pois;
        private const string SearchStartAtLocationKeyName = "SearchStartAtLocation";
        private const eSearchLocation SearchStartAtLocationDefault = eSearchLocation.My_location;

        private const string OnlineSearchPortalRadiusKeyName = "OnlineSearchPortalRadius";
        /// <summary>
        /// float default, so OnlineSearchPortalRadius reads through the float overload and, like
        /// MapZoomlevel, writes through the double one.
        /// </summary>
        private const float OnlineSearchPortalRadiusDefault = 5;

        private const string OnlineSearchPortalCategorieKeyName = "OnlineSearchPortalCategorie";
        private const int OnlineSearchPortalCategorieDefault = 0;

        private const string OnlineSearchPortalPhraseKeyName = "OnlineSearchPortalPhrase";
        private const string OnlineSearchPortalPhraseDefault = "";

        private const string ActiveRouteIDKeyName = "ActiveRouteID";
        private const int ActiveRouteIDDefault = 0;


        /// <summary>
        /// Same pass-through pattern as the first group of properties: key constant and default in,
        /// typed value out.
        /// </summary>
        public bool SaveWpGetAddress
        {
            get { return GetValueOrDefault(SaveWpGetAddressKeyName, SaveWpGetAddressDefault); }
            set { AddOrUpdateValue(SaveWpGetAddressKeyName, value); }
        }
        public bool SaveWpCursor
        {
            get { return GetValueOrDefault(SaveWpCursorKeyName, SaveWpCursorDefault); }
            set { AddOrUpdateValue(SaveWpCursorKeyName, value); }
        }
        public bool StatusBarVisible
        {
            get { return GetValueOrDefault(StatusBarVisibleKeyName, StatusBarVisibleDefault); }
            set { AddOrUpdateValue(StatusBarVisibleKeyName, value); }
        }
        public bool CursorInfoVisible
        {
            get { return GetValueOrDefault(CursorInfoVisibleKeyName, CursorInfoVisibleDefault); }
            set { AddOrUpdateValue(CursorInfoVisibleKeyName, value); }
        }
        public bool NaviInfoVisible
        {
            get { return GetValueOrDefault(NaviInfoVisibleKeyName, NaviInfoVisibleDefault); }
            set { AddOrUpdateValue(NaviInfoVisibleKeyName, value); }
        }
        public bool SearchInfoVisible
        {
            get { return GetValueOrDefault(SearchInfoVisibleKeyName, SearchInfoVisibleDefault); }
            set { AddOrUpdateValue(SearchInfoVisibleKeyName, value); }
        }
        public string SearchLast
        {
            get { return GetValueOrDefault(SearchLastKeyName, SearchLastDefault); }
            set { AddOrUpdateValue(SearchLastKeyName, value); }
        }
        public string ActiveDatabaseName
        {
            get { return GetValueOrDefault(ActiveDatabaseNameKeyName, ActiveDatabaseNameDefault); }
            set { AddOrUpdateValue(ActiveDatabaseNameKeyName, value); }
        }
        public string UserId
        {
            get { return GetValueOrDefault(UserIdKeyName, UserIdDefault); }
            set { AddOrUpdateValue(UserIdKeyName, value); }
        }
        public bool ShareMyLocation
        {
            get { return GetValueOrDefault(ShareMyLocationKeyName, ShareMyLocationDefault); }
            set { AddOrUpdateValue(ShareMyLocationKeyName, value); }
        }
        public int ShareIntervallSeconds
        {
            get { return GetValueOrDefault(ShareIntervallSecondsKeyName, ShareIntervallSecondsDefault); }
            set { AddOrUpdateValue(ShareIntervallSecondsKeyName, value); }
        }
        public int WebMapRefreshMinutes
        {
            get { return GetValueOrDefault(WebMapRefreshMinutesKeyName, WebMapRefreshMinutesDefault); }
            set { AddOrUpdateValue(WebMapRefreshMinutesKeyName, value); }
        }
        /// <summary>
        /// int round trip like ShareIntervallSeconds; no minimum is enforced, so 0 or a negative
        /// number is returned as stored.
        /// </summary>
        public int AutoCenterLocationSeconds
        {
            get { return GetValueOrDefault(AutoCenterLocationSecondsKeyName, AutoCenterLocationSecondsDefault); }
            set { AddOrUpdateValue(AutoCenterLocationSecondsKeyName, value); }
        }
        public bool AutoCenterLocation
        {
            get { return GetValueOrDefault(AutoCenterLocationKeyName, AutoCenterLocationDefault); }
            set { AddOrUpdateValue(AutoCenterLocationKeyName, value); }
        }
        public string ShareMyID
        {
            get { return GetValueOrDefault(ShareMyIDKeyName, ShareMyIDDefault); }
            set { AddOrUpdateValue(ShareMyIDKeyName, value); }
        }
        public string ShareMessage
        {
            get { return GetValueOrDefault(ShareMessageKeyName, ShareMessageDefault); }
            set { AddOrUpdateValue(ShareMessageKeyName, value); }
        }
        public string SendEmailAddress
        {
            get { return GetValueOrDefault(SendEmailAddressKeyName, SendEmailAddressDefault); }
            set { AddOrUpdateValue(SendEmailAddressKeyName, value); }
        }
        public string SendSMSNumber
        {
            get { return GetValueOrDefault(SendSMSNumberKeyName, SendSMSNumberDefault); }
            set { AddOrUpdateValue(SendSMSNumberKeyName, value); }
        }
        public int TracklogResolution
        {
            // Plain int round trip; the stored value is returned as is, with no scaling applied in
            // this class.
            get { return GetValueOrDefault(TracklogResolutionKeyName, TracklogResolutionDefault); }
            set { AddOrUpdateValue(TracklogResolutionKeyName, value); }
        }
        /// <summary>
        /// Cast to int for storage and back to eClouds on read, with no check that the stored
        /// number names an eClouds member.
        /// </summary>
        public eClouds LiveCurrentCloud
        {
            get { return (eClouds)GetValueOrDefault(LiveCurrentCloudKeyName, (int)LiveCurrentCloudDefault); }
            set { AddOrUpdateValue(LiveCurrentCloudKeyName, (int)value); }
        }
        public int NaviOptions
        {
            get { return GetValueOrDefault(NaviOptionsKeyName, NaviOptionsDefault); }
            set { AddOrUpdateValue(NaviOptionsKeyName, value); }
        }
        public int RouteOptions
        {
            get { return GetValueOrDefault(RouteOptionsKeyName, RouteOptionsDefault); }
            set { AddOrUpdateValue(RouteOptionsKeyName, value); }
        }
        /// <summary>
        /// Uses the DateTime overloads; the fallback is the instance field ShareLastReportDefault
        /// rather than a constant.
        /// </summary>
        public DateTime ShareLastReport
        {
            get { return GetValueOrDefault(ShareLastReportKeyName, ShareLastReportDefault); }
            set { AddOrUpdateValue(ShareLastReportKeyName, value); }
        }
        public bool RouteListCollapsed
        {
            get { return GetValueOrDefault(RouteListCollapsedKeyName, RouteListCollapsedDefault); }
            set { AddOrUpdateValue(RouteListCollapsedKeyName, value); }
        }
        public bool MapSettingCompass
        {
            get { return GetValueOrDefault(MapSettingCompassKeyName, MapSettingCompassDefault); }
            set { AddOrUpdateValue(MapSettingCompassKeyName, value); }
        }
        /// <summary>
        /// Same int round trip as the other enum settings; the result is whatever eCompassMode
        /// value the stored int casts to.
        /// </summary>
        public eCompassMode CompassMode
        {
            get { return (eCompassMode)GetValueOrDefault(CompassModeKeyName, (int)CompassModeDefault); }
            set { AddOrUpdateValue(CompassModeKeyName, (int)value); }
        }
        public bool NaviAutoRecalc
        {
            get { return GetValueOrDefault(NaviAutoRecalcKeyName, NaviAutoRecalcDefault); }
            set { AddOrUpdateValue(NaviAutoRecalcKeyName, value); }
        }
        public bool NaviVoice
        {
            get { return GetValueOrDefault(NaviVoiceKeyName, NaviVoiceDefault); }
            set { AddOrUpdateValue(NaviVoiceKeyName, value); }
        }
        public int NaviVoiceGender
        {
            get { return GetValueOrDefault(NaviVoiceGenderKeyName, NaviVoiceGenderDefault); }
            set { AddOrUpdateValue(NaviVoiceGenderKeyName, value); }
        }
        /// <summary>
        /// Round-trips as int; any stored int becomes an eCoordinatesystem value, named member or
        /// not.
        /// </summary>
        public eCoordinatesystem Coordinatesystem
        {
            get { return (eCoordinatesystem)GetValueOrDefault(CoordinatesystemKeyName, (int)CoordinatesystemDefault); }
            set { AddOrUpdateValue(CoordinatesystemKeyName, (int)value); }
        }
        /// <summary>
        /// Round-trips as int like the other enum settings.
        /// </summary>
        public eUnits Units
        {
            get { return (eUnits)GetValueOrDefault(UnitsKeyName, (int)UnitsDefault); }
            set { AddOrUpdateValue(UnitsKeyName, (int)value); }
        }
        public bool Check1AdOv
        {
            get { return GetValueOrDefault(Check1AdOvKeyName, Check1AdOvDefault); }
            set { AddOrUpdateValue(Check1AdOvKeyName, value); }
        }
        public int GpsPageLastPivot
        {
            get { return GetValueOrDefault(GpsPageLastPivotKeyName, GpsPageLastPivotDefault); }
            set { AddOrUpdateValue(GpsPageLastPivotKeyName, value); }
        }
        /// <summary>
        /// Stored as int and cast back to ePortal on every read.
        /// </summary>
        public ePortal OnlineSearchPortalServer
        {
            get { return (ePortal)GetValueOrDefault(OnlineSearchPortalServerKeyName, (int)OnlineSearchPortalServerDefault); }
            set { AddOrUpdateValue(OnlineSearchPortalServerKeyName, (int)value); }
        }
        /// <summary>
        /// Stored as int and cast back to eSearchLocation on read.
        /// </summary>
        public eSearchLocation SearchStartAtLocation
        {
            get { return (eSearchLocation)GetValueOrDefault(SearchStartAtLocationKeyName, (int)SearchStartAtLocationDefault); }
            set { AddOrUpdateValue(SearchStartAtLocationKeyName, (int)value); }
        }
        /// <summary>
        /// Reads through the float overload and writes through the double overload, the same split
        /// as MapZoomlevel.
        /// </summary>
        public float OnlineSearchPortalRadius
        {
            get { return GetValueOrDefault(OnlineSearchPortalRadiusKeyName, OnlineSearchPortalRadiusDefault); }
            set { AddOrUpdateValue(OnlineSearchPortalRadiusKeyName, value); }
        }
        public int OnlineSearchPortalCategorie
        {
            get { return GetValueOrDefault(OnlineSearchPortalCategorieKeyName, OnlineSearchPortalCategorieDefault); }
            set { AddOrUpdateValue(OnlineSearchPortalCategorieKeyName, value); }
        }
        public string OnlineSearchPortalPhrase
        {
            get { return GetValueOrDefault(OnlineSearchPortalPhraseKeyName, OnlineSearchPortalPhraseDefault); }
            set { AddOrUpdateValue(OnlineSearchPortalPhraseKeyName, value); }
        }
        /// <summary>
        /// Plain int pass-through with 0 as fallback; no lookup or validation happens here.
        /// </summary>
        public int ActiveRouteID
        {
            get { return GetValueOrDefault(ActiveRouteIDKeyName, ActiveRouteIDDefault); }
            set { AddOrUpdateValue(ActiveRouteIDKeyName, value); }
        }

    }

}
