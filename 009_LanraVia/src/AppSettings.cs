/*
 * Stores the app's preferences and remembered UI state as key/value pairs through seven
 * GetValueOrDefault and seven AddOrUpdateValue overloads, all abstract, which a platform subclass
 * implements over its own storage. Each setting pairs a private key string with a default. The
 * getter passes both to GetValueOrDefault, and the setter hands the new value to AddOrUpdateValue
 * right away. Enum settings round-trip as Int32 through casts. A few members add logic: the
 * interval setters drop small values, NaviOptions picks a default per platform, SetProfile writes
 * two options at once, and the credential and NetDrop properties convert between an object and
 * stored fields. The key strings are what the storage is indexed by, so editing one makes values
 * already saved under the old text unreachable.
 */
using System;
using static LanraVia.Db.Sorting;
using LanraVia.Declares;
using LanraVia.Geo;
using static LanraVia.Geo.Units;
using LanraVia.Navi.Profiles;
using LanraVia.Portal;
using LanraVia.User;
using static LanraVia.WeatherOnline;

namespace LanraVia
{
  /// <summary>
  /// Keeps no setting values of its own apart from the NetDrop object, so every property read goes
  /// to the subclass storage. Each call resolves to the overload that matches the static type of
  /// the default passed in. For example, MapZoomlevel's Single default selects the Single pair, and
  /// MapCenter's Coordinate default selects the Coordinate pair. A subclass therefore has to
  /// persist each of these types.
  /// </summary>
  public abstract class AppSettings
  {
    /// <summary>
    /// These are mutable statics rather than constants, and GpsActive and GpsNewTracklogEachDay
    /// read them on every get. Changing them therefore alters what an unset key returns straight
    /// away, for all instances, while values already stored are untouched.
    /// </summary>
    public static Boolean GpsActiveDefault = true;
    public static Boolean GpsNewTracklogEachDayDefault = true;

    /// <summary>
    /// Base addresses of the online services, public static like the defaults above so that a
    /// host (or a test with a local server) can point them elsewhere.
    /// </summary>
    public static String UrlGoogleMaps = "https://maps.google.com", UrlGoogleApis = "https://maps.googleapis.com",
      UrlGraphhopper = "https://graphhopper.com", UrlWikidata = "https://query.wikidata.org", UrlGpsies = "http://www.gpsies.com",
      UrlTourenfahrer = "https://www.tourenfahrer.de", UrlOpenWeatherMap = "http://api.openweathermap.org",
      UrlInReach = "https://explore.garmin.com", UrlBingMaps = "http://dev.virtualearth.net";

    #region InfoInRecordlist
    /// <summary>
    /// This key text is the identity in storage. Changing it makes a saved value invisible, and the
    /// getter falls back to the default.
    /// </summary>
    private const String InfoInRecordlistKeyName = "InfoInRecordlistSetting";
    private const Boolean InfoInRecordlistDefault = true;

    /// <summary>
    /// Has the same shape as most properties below. The getter returns the stored Boolean, or
    /// InfoInRecordlistDefault when nothing was saved. The setter writes unconditionally, even when
    /// the value is unchanged.
    /// </summary>
    public Boolean InfoInRecordlist
    {
      get { return GetValueOrDefault(InfoInRecordlistKeyName, InfoInRecordlistDefault); }
      set { AddOrUpdateValue(InfoInRecordlistKeyName, value); }
    }

    #endregion

    #region LightThemeSetting
    private const String LightThemeKeyName = "LightThemeSetting";
    private const Boolean LightThemeDefault = true;

    public Boolean LightTheme
    {
      get { return GetValueOrDefault(LightThemeKeyName, LightThemeDefault); }
      set { AddOrUpdateValue(LightThemeKeyName, value); }
    }
    #endregion

    #region NoPowerSaveSetting
    private const String NoPowerSaveKeyName = "NoPowerSaveSetting";
    private const Boolean NoPowerSaveDefault = true;

    public Boolean NoPowerSave
    {
      get { return GetValueOrDefault(NoPowerSaveKeyName, NoPowerSaveDefault); }
      set { AddOrUpdateValue(NoPowerSaveKeyName, value); }
    }
    #endregion

    #region Map.Zoomlevel
    private const String MapZoomlevelKeyName = "MapZoomlevel";
    /// <summary>
    /// Declared as Single so that the getter binds to the Single overload; the literal 2 converts
    /// to 2.0f at compile time.
    /// </summary>
    private const Single MapZoomlevelDefault = 2;

    /// <summary>
    /// The getter doesn't clamp the value, so whatever Single was last written, including negative
    /// or fractional zoom levels, comes back unchanged.
    /// </summary>
    public Single MapZoomlevel
    {
      get { return GetValueOrDefault(MapZoomlevelKeyName, MapZoomlevelDefault); }
      set { AddOrUpdateValue(MapZoomlevelKeyName, value); }
    }
    #endregion

    #region GlobalMap
    private const String GlobalMapKeyName = "GlobalMap";
    private const String GlobalMapDefault = "";

    /// <summary>
    /// The property name differs from its key "GlobalMap", so a search for the property name won't
    /// find the stored key.
    /// </summary>
    public String GlobalMapDbKey
    {
      get { return GetValueOrDefault(GlobalMapKeyName, GlobalMapDefault); }
      set { AddOrUpdateValue(GlobalMapKeyName, value); }
    }
    #endregion

    #region Map.Center
    private const String MapCenterKeyName = "MapCenter";
    /// <summary>
    /// This is an instance field rather than a const because Coordinate can't be a compile-time
    /// constant. Each AppSettings instance evaluates Coordinate.Empty once at construction.
    /// </summary>
    private Coordinate MapCenterDefault = Coordinate.Empty;

    /// <summary>
    /// Reads and writes go through the Coordinate overloads, so the subclass decides how a
    /// Coordinate is turned into storage and back.
    /// </summary>
    public Coordinate MapCenter
    {
      get { return GetValueOrDefault(MapCenterKeyName, MapCenterDefault); }
      set { AddOrUpdateValue(MapCenterKeyName, value); }
    }
    #endregion

    #region Map.CursorLocation
    private const String CursorLocationKeyName = "CursorLocation";
    private Coordinate CursorLocationDefault = Coordinate.Empty;

    /// <summary>
    /// Uses its own key and default field, separate from MapCenter, so setting one coordinate never
    /// changes the other.
    /// </summary>
    public Coordinate CursorLocation
    {
      get { return GetValueOrDefault(CursorLocationKeyName, CursorLocationDefault); }
      set { AddOrUpdateValue(CursorLocationKeyName, value); }
    }
    #endregion

    #region LastLocation
    private const String MyLastLocationKeyName = "MyLastLocation";
    private Coordinate MyLastLocationDefault = Coordinate.Empty;

    /// <summary>
    /// Uses the key "MyLastLocation", not the property name, and falls back to Coordinate.Empty
    /// until a location has been written.
    /// </summary>
    public Coordinate MyLastLocation
    {
      get { return GetValueOrDefault(MyLastLocationKeyName, MyLastLocationDefault); }
      set { AddOrUpdateValue(MyLastLocationKeyName, value); }
    }
    #endregion

    #region SimpleAuthTokens
    /// <summary>
    /// Namespaces the caller's key with the prefix "sa_". For example, key "abc" is read from
    /// "sa_abc", which stops it clashing with the fixed keys in this class. A token that was never
    /// set comes back as String.Empty.
    /// </summary>
    public String GetSimpleAuthToken(String key)
    {
      return GetValueOrDefault("sa_" + key, String.Empty);
    }

    /// <summary>
    /// Uses the same "sa_" prefix as GetSimpleAuthToken, so a token written here is found there
    /// under the same caller key. Storing a different key writes a separate entry, and nothing here
    /// removes old ones.
    /// </summary>
    public void SetSimpleAuthToken(String key, String value)
    {
      AddOrUpdateValue("sa_" + key, value);
    }   
    
    #endregion

    #region GPSActive
    private const String GpsActiveKeyName = "GpsActive";

    /// <summary>
    /// The fallback is the public static GpsActiveDefault, not a private constant, so a host can
    /// change what a fresh install reports.
    /// </summary>
    public Boolean GpsActive
    {
      get { return GetValueOrDefault(GpsActiveKeyName, GpsActiveDefault); }
      set { AddOrUpdateValue(GpsActiveKeyName, value); }
    }
    #endregion

    #region GPSNewTracklogEachDay
    private const String GpsNewTracklogEachDayKeyName = "GpsNewTracklogEachDay";

    /// <summary>
    /// Falls back to the mutable static GpsNewTracklogEachDayDefault, read at the moment of each
    /// get.
    /// </summary>
    public Boolean GpsNewTracklogEachDay
    {
      get { return GetValueOrDefault(GpsNewTracklogEachDayKeyName, GpsNewTracklogEachDayDefault); }
      set { AddOrUpdateValue(GpsNewTracklogEachDayKeyName, value); }
    }
    #endregion

    #region TileDownload
    private const String TileDownloadNeedWifiKeyName = "TileDownloadNeedWifi";
    private const Boolean TileDownloadNeedWifiDefault = false;

    public Boolean TileDownloadNeedWifi
    {
      get { return GetValueOrDefault(TileDownloadNeedWifiKeyName, TileDownloadNeedWifiDefault); }
      set { AddOrUpdateValue(TileDownloadNeedWifiKeyName, value); }
    }
    #endregion

    #region MapSetting..
    private const String MapSettingCyterixLineinfoKeyName = "MapSettingCyterixLineinfo";
    private const Boolean MapSettingCyterixLineinfoDefault = true;
    /// <summary>
    /// This is one of a run of map display switches, each with its own key and a default of true or
    /// false. The name is used as it stands.
    /// </summary>
    public Boolean MapSettingCyterixLineinfo
    {
      get { return GetValueOrDefault(MapSettingCyterixLineinfoKeyName, MapSettingCyterixLineinfoDefault); }
      set { AddOrUpdateValue(MapSettingCyterixLineinfoKeyName, value); }
    }

    private const String MapSettingDebugInfoKeyName = "MapSettingDebugInfo";
    private const Boolean MapSettingDebugInfoDefault = false;
    public Boolean MapSettingDebugInfo
    {
      get { return GetValueOrDefault(MapSettingDebugInfoKeyName, MapSettingDebugInfoDefault); }
      set { AddOrUpdateValue(MapSettingDebugInfoKeyName, value); }
    }

    private const String MapSettingCenterLocationKeyName = "MapSettingCenterLocation";
    private const Boolean MapSettingCenterLocationDefault = true;
    public Boolean MapSettingCenterLocation
    {
      get { return GetValueOrDefault(MapSettingCenterLocationKeyName, MapSettingCenterLocationDefault); }
      set { AddOrUpdateValue(MapSettingCenterLocationKeyName, value); }
    }

    private const String AllowGpsBackgroundKeyName = "AllowGpsBackground";
    private const Boolean AllowGpsBackgroundDefault = false;
    public Boolean AllowGpsBackground
    {
      get { return GetValueOrDefault(AllowGpsBackgroundKeyName, AllowGpsBackgroundDefault); }
      set { AddOrUpdateValue(AllowGpsBackgroundKeyName, value); }
    }

    private const String LastBottomMenuKeyName = "LastBottomMenu";
    private const String LastBottomMenuDefault = "";

    /// <summary>
    /// Returns an empty string until some menu name has been saved. The getter doesn't check that
    /// the saved name still matches an existing menu.
    /// </summary>
    public String LastBottomMenu
    {
      get { return GetValueOrDefault(LastBottomMenuKeyName, LastBottomMenuDefault); }
      set { AddOrUpdateValue(LastBottomMenuKeyName, value); }
    }


    private const String TracklogActiveKeyName = "TracklogActive";
    private const Boolean TracklogActiveDefault = true;
    public Boolean TracklogActive
    {
      get { return GetValueOrDefault(TracklogActiveKeyName, TracklogActiveDefault); }
      set { AddOrUpdateValue(TracklogActiveKeyName, value); }
    }

    private const String MapCartographicModeKeyName = "MapCartographicMode";
    /// <summary>
    /// Enum defaults can be const because enums are constant types. The getter casts this to Int32
    /// so that the Int32 overload handles storage.
    /// </summary>
    private const Map.eMapMode MapCartographicModeDefault = Map.eMapMode.Road;
    public Map.eMapMode MapCartographicMode
    {
      // Casting back from Int32 performs no validation. A stored number that matches no eMapMode
      // member still comes back as that numeric enum value. Renumbering the enum also changes the
      // meaning of values already saved.
      get { return (Map.eMapMode)GetValueOrDefault(MapCartographicModeKeyName, (Int32)MapCartographicModeDefault); }
      set { AddOrUpdateValue(MapCartographicModeKeyName, (Int32)value); }
    }

    /// <summary>
    /// The key text says "MapSettingsColormodeDark" with an s, which differs from the constant and
    /// property names, and the key is what is stored.
    /// </summary>
    private const String MapSettingColormodeDarkKeyName = "MapSettingsColormodeDark";
    private const Boolean MapSettingColormodeDarkDefault = false;
    public Boolean MapSettingColormodeDark
    {
      get { return GetValueOrDefault(MapSettingColormodeDarkKeyName, MapSettingColormodeDarkDefault); }
      set { AddOrUpdateValue(MapSettingColormodeDarkKeyName, value); }
    }


    private const String MapSettingsCursorAddressKeyName = "MapSettingsCursorAddress";
    private const Boolean MapSettingsCursorAddressDefault = true;
    public Boolean MapSettingsCursorAddress
    {
      get { return GetValueOrDefault(MapSettingsCursorAddressKeyName, MapSettingsCursorAddressDefault); }
      set { AddOrUpdateValue(MapSettingsCursorAddressKeyName, value); }
    }

    private const String MapSettingsCursorElevationKeyName = "MapSettingsCursorElevation";
    private const Boolean MapSettingsCursorElevationDefault = true;
    public Boolean MapSettingsCursorElevation
    {
      get { return GetValueOrDefault(MapSettingsCursorElevationKeyName, MapSettingsCursorElevationDefault); }
      set { AddOrUpdateValue(MapSettingsCursorElevationKeyName, value); }
    }

    private const String MapSettingsDisplayCenterCoordsKeyName = "MapSettingsDisplayCenterCoords";
    private const Boolean MapSettingsDisplayCenterCoordsDefault = false;
    public Boolean MapSettingsDisplayCenterCoords
    {
      get { return GetValueOrDefault(MapSettingsDisplayCenterCoordsKeyName, MapSettingsDisplayCenterCoordsDefault); }
      set { AddOrUpdateValue(MapSettingsDisplayCenterCoordsKeyName, value); }
    }

    private const String MapDisplayLandmarksKeyName = "MapDisplayLandmarks";
    private const Boolean MapDisplayLandmarksDefault = false;
    public Boolean MapDisplayLandmarks
    {
      get { return GetValueOrDefault(MapDisplayLandmarksKeyName, MapDisplayLandmarksDefault); }
      set { AddOrUpdateValue(MapDisplayLandmarksKeyName, value); }
    }

    private const String MapDisplayTrafficKeyName = "MapDisplayTraffic";
    private const Boolean MapDisplayTrafficDefault = false;
    public Boolean MapDisplayTraffic
    {
      get { return GetValueOrDefault(MapDisplayTrafficKeyName, MapDisplayTrafficDefault); }
      set { AddOrUpdateValue(MapDisplayTrafficKeyName, value); }
    }

    private const String MapDisplayPedestrianKeyName = "MapDisplayPedestrian";
    private const Boolean MapDisplayPedestrianDefault = false;
    public Boolean MapDisplayPedestrian
    {
      get { return GetValueOrDefault(MapDisplayPedestrianKeyName, MapDisplayPedestrianDefault); }
      set { AddOrUpdateValue(MapDisplayPedestrianKeyName, value); }
    }

    private const String MapSettingPitch60KeyName = "MapSettingPitch60";
    private const Boolean MapSettingPitch60Default = false;
    public Boolean MapSettingPitch60
    {
      get { return GetValueOrDefault(MapSettingPitch60KeyName, MapSettingPitch60Default); }
      set { AddOrUpdateValue(MapSettingPitch60KeyName, value); }
    }

    private const String MapSettingHeadingUpKeyName = "MapSettingHeadingUp";
    private const Boolean MapSettingHeadingUpDefault = false;
    public Boolean MapSettingHeadingUp
    {
      get { return GetValueOrDefault(MapSettingHeadingUpKeyName, MapSettingHeadingUpDefault); }
      set { AddOrUpdateValue(MapSettingHeadingUpKeyName, value); }
    }

    private const String MapSettingAnimationKeyName = "MapSettingAnimation";
    private const Boolean MapSettingAnimationDefault = true;
    public Boolean MapSettingAnimation
    {
      get { return GetValueOrDefault(MapSettingAnimationKeyName, MapSettingAnimationDefault); }
      set { AddOrUpdateValue(MapSettingAnimationKeyName, value); }
    }


    private const String MapSettingZoomCentersCursorKeyName = "MapSettingZoomCentersCursor";
    private const Boolean MapSettingZoomCentersCursorDefault = true;
    public Boolean MapSettingZoomCentersCursor
    {
      get { return GetValueOrDefault(MapSettingZoomCentersCursorKeyName, MapSettingZoomCentersCursorDefault); }
      set { AddOrUpdateValue(MapSettingZoomCentersCursorKeyName, value); }
    }

    private const String AllowLocationKeyName = "AllowLocation";
    private const Boolean AllowLocationDefault = false;
    /// <summary>
    /// Defaults to false. Until something sets it, this property reports that location use has not
    /// been allowed.
    /// </summary>
    public Boolean AllowLocation
    {
      get { return GetValueOrDefault(AllowLocationKeyName, AllowLocationDefault); }
      set { AddOrUpdateValue(AllowLocationKeyName, value); }
    }

    private const String DebugMockLocationsKeyName = "DebugMockLocations";
    private const Boolean DebugMockLocationsDefault = false;
    public Boolean DebugMockLocations
    {
      get { return GetValueOrDefault(DebugMockLocationsKeyName, DebugMockLocationsDefault); }
      set { AddOrUpdateValue(DebugMockLocationsKeyName, value); }
    }

    private const String MapChooserBingKeyName = "MapChooserBing";
    private const Boolean MapChooserBingDefault = true;
    public Boolean MapChooserBing
    {
      get { return GetValueOrDefault(MapChooserBingKeyName, MapChooserBingDefault); }
      set { AddOrUpdateValue(MapChooserBingKeyName, value); }
    }

    private const String MapChooserOverlayKeyName = "MapChooserOverlay";
    private const Boolean MapChooserOverlayDefault = true;
    public Boolean MapChooserOverlay
    {
      get { return GetValueOrDefault(MapChooserOverlayKeyName, MapChooserOverlayDefault); }
      set { AddOrUpdateValue(MapChooserOverlayKeyName, value); }
    }

    private const String MapOverlayUrlKeyName = "MapOverlayUrl";
    private const String MapOverlayUrlDefault = "";
    /// <summary>
    /// Stored as a plain string. The property does nothing to check the format of the URL it
    /// returns.
    /// </summary>
    public String MapOverlayUrl
    {
      get { return GetValueOrDefault(MapOverlayUrlKeyName, MapOverlayUrlDefault); }
      set { AddOrUpdateValue(MapOverlayUrlKeyName, value); }
    }

    #region Save Waypoint
    private const String SaveWpGetAddressKeyName = "SaveWpGetAddress";
    private const Boolean SaveWpGetAddressDefault = true;
    /// <summary>
    /// These two waypoint switches default to true and are stored independently of the map switches
    /// above.
    /// </summary>
    public Boolean SaveWpGetAddress
    {
      get { return GetValueOrDefault(SaveWpGetAddressKeyName, SaveWpGetAddressDefault); }
      set { AddOrUpdateValue(SaveWpGetAddressKeyName, value); }
    }

    private const String SaveWpCursorKeyName = "SaveWpCursor";
    private const Boolean SaveWpCursorDefault = true;
    public Boolean SaveWpCursor
    {
      get { return GetValueOrDefault(SaveWpCursorKeyName, SaveWpCursorDefault); }
      set { AddOrUpdateValue(SaveWpCursorKeyName, value); }
    }
    #endregion

    #region MapDisplay

    private const String StatusBarVisibleKeyName = "StatusBarVisible";
    private const Boolean StatusBarVisibleDefault = true;
    /// <summary>
    /// These four panel-visibility flags are independent keys. Nothing here stops several panels
    /// from being marked visible at once.
    /// </summary>
    public Boolean StatusBarVisible
    {
      get { return GetValueOrDefault(StatusBarVisibleKeyName, StatusBarVisibleDefault); }
      set { AddOrUpdateValue(StatusBarVisibleKeyName, value); }
    }

    private const String CursorInfoVisibleKeyName = "CursorInfoVisible";
    private const Boolean CursorInfoVisibleDefault = true;
    public Boolean CursorInfoVisible
    {
      get { return GetValueOrDefault(CursorInfoVisibleKeyName, CursorInfoVisibleDefault); }
      set { AddOrUpdateValue(CursorInfoVisibleKeyName, value); }
    }

    private const String NaviInfoVisibleKeyName = "NaviInfoVisible";
    private const Boolean NaviInfoVisibleDefault = false;
    public Boolean NaviInfoVisible
    {
      get { return GetValueOrDefault(NaviInfoVisibleKeyName, NaviInfoVisibleDefault); }
      set { AddOrUpdateValue(NaviInfoVisibleKeyName, value); }
    }

    private const String SearchInfoVisibleKeyName = "SearchInfoVisible";
    private const Boolean SearchInfoVisibleDefault = false;
    public Boolean SearchInfoVisible
    {
      get { return GetValueOrDefault(SearchInfoVisibleKeyName, SearchInfoVisibleDefault); }
      set { AddOrUpdateValue(SearchInfoVisibleKeyName, value); }
    }

    #endregion
    #endregion

    #region SearchLast
    private const String SearchLastKeyName = "SearchLast";
    private const String SearchLastDefault = "";

    public String SearchLast
    {
      get { return GetValueOrDefault(SearchLastKeyName, SearchLastDefault); }
      set { AddOrUpdateValue(SearchLastKeyName, value); }
    }
    #endregion

    #region LastImportPath
    private const String LastImportPathKeyName = "LastImportPath";
    private const String LastImportPathDefault = "";

    public String LastImportPath
    {
      get { return GetValueOrDefault(LastImportPathKeyName, LastImportPathDefault); }
      set { AddOrUpdateValue(LastImportPathKeyName, value); }
    }
    #endregion

    #region UILanguage
    private const String UILanguageKeyName = "UILanguage";
    private const String UILanguageDefault = "";

    /// <summary>
    /// An empty default is returned until a language has been saved. The value isn't checked
    /// against any list of available languages.
    /// </summary>
    public String UILanguage
    {
      get { return GetValueOrDefault(UILanguageKeyName, UILanguageDefault); }
      set { AddOrUpdateValue(UILanguageKeyName, value); }
    }
    #endregion

    #region ActiveDatabaseName
    private const String ActiveDatabaseNameKeyName = "ActiveDatabaseName";
    private const String ActiveDatabaseNameDefault = "";

    public String ActiveDatabaseName
    {
      get { return GetValueOrDefault(ActiveDatabaseNameKeyName, ActiveDatabaseNameDefault); }
      set { AddOrUpdateValue(ActiveDatabaseNameKeyName, value); }
    }
    #endregion

    #region UserId
    private const String UserIdKeyName = "UserId";
    private const String UserIdDefault = "";

    public String UserId
    {
      get { return GetValueOrDefault(UserIdKeyName, UserIdDefault); }
      set { AddOrUpdateValue(UserIdKeyName, value); }
    }
    #endregion

    #region QmzKey
    private const String QmzKeyKeyName = "QmzKey";
    private const String QmzKeyDefault = "";

    /// <summary>
    /// Saved and returned as entered, with no transformation, under the key "QmzKey".
    /// </summary>
    public String QmzKey
    {
      get { return GetValueOrDefault(QmzKeyKeyName, QmzKeyDefault); }
      set { AddOrUpdateValue(QmzKeyKeyName, value); }
    }
    #endregion

    #region ShareMyLocation
    private const String ShareMyLocationKeyName = "ShareMyLocation";
    private const Boolean ShareMyLocationDefault = false;

    public Boolean ShareMyLocation
    {
      get { return GetValueOrDefault(ShareMyLocationKeyName, ShareMyLocationDefault); }
      set { AddOrUpdateValue(ShareMyLocationKeyName, value); }
    }

    private const String ShareIntervallSecondsKeyName = "ShareIntervallSeconds";
    private const Int32 ShareIntervallSecondsDefault = 60;

    /// <summary>
    /// Defaults to 60 seconds when never set.
    /// </summary>
    public Int32 ShareIntervallSeconds
    {
      get { return GetValueOrDefault(ShareIntervallSecondsKeyName, ShareIntervallSecondsDefault); }
      // The setter silently drops any value of 30 or less, keeping the previous stored value or
      // the default. For example, assigning 31 stores 31, while assigning 30 or 10 leaves the
      // setting as it was.
      set { if (value > 30) AddOrUpdateValue(ShareIntervallSecondsKeyName, value); }
    }

    private const String SharedIntervallSecondsKeyName = "SharedIntervallSeconds";
    private const Int32 SharedIntervallSecondsDefault = 30;

    /// <summary>
    /// The default here is 30, but the setter below only accepts values above 30. So 30 is reported
    /// only until a larger value is written, and a later assignment of 30 can't bring it back.
    /// </summary>
    public Int32 SharedIntervallSeconds
    {
      get { return GetValueOrDefault(SharedIntervallSecondsKeyName, SharedIntervallSecondsDefault); }
      // Uses the same "> 30" filter as ShareIntervallSeconds. Callers get no error or return value
      // when a value is rejected.
      set { if (value > 30) AddOrUpdateValue(SharedIntervallSecondsKeyName, value); }
    }

    private const String WebMapRefreshMinutesKeyName = "WebMapRefreshMinutes";
    private const Int32 WebMapRefreshMinutesDefault = 30;

    /// <summary>
    /// Unlike the two share intervals, this setter accepts any Int32, including zero and negatives.
    /// </summary>
    public Int32 WebMapRefreshMinutes
    {
      get { return GetValueOrDefault(WebMapRefreshMinutesKeyName, WebMapRefreshMinutesDefault); }
      set { AddOrUpdateValue(WebMapRefreshMinutesKeyName, value); }
    }

    private const String AutoCenterLocationSecondsKeyName = "AutoCenterLocationSeconds";
    private const Int32 AutoCenterLocationSecondsDefault = 30;

    public Int32 AutoCenterLocationSeconds
    {
      get { return GetValueOrDefault(AutoCenterLocationSecondsKeyName, AutoCenterLocationSecondsDefault); }
      set { AddOrUpdateValue(AutoCenterLocationSecondsKeyName, value); }
    }

    // Defines the size of the navigation Info as a Factor to MapScaleFactorF
    private const String NaviInfoSizeFactorKeyName = "NaviInfoSizeFactor";
    /// <summary>
    /// This default of 1.0 keeps the navigation info at exactly MapScaleFactorF until the user
    /// changes it.
    /// </summary>
    private const Single NaviInfoSizeFactorDefault = 1.0F;

    public Single NaviInfoSizeFactor
    {
      get { return GetValueOrDefault(NaviInfoSizeFactorKeyName, NaviInfoSizeFactorDefault); }
      set { AddOrUpdateValue(NaviInfoSizeFactorKeyName, value); }
    }

    private const String NaviMyLocationSymbolKeyName = "NaviMyLocationSymbol";
    /// <summary>
    /// This is the name of a symbol resource, returned as stored. Nothing in this class checks that
    /// the resource exists.
    /// </summary>
    private const String NaviMyLocationSymbolDefault = "arrow_tip_orange";

    public String NaviMyLocationSymbol
    {
      get { return GetValueOrDefault(NaviMyLocationSymbolKeyName, NaviMyLocationSymbolDefault); }
      set { AddOrUpdateValue(NaviMyLocationSymbolKeyName, value); }
    }


    /// <summary>
    /// The key text starts with a space, and that space is part of the stored key. Trimming it
    /// would lose settings already saved under the spaced name.
    /// </summary>
    private const String NaviShowFullInstructionsKeyName = " NaviShowFullInstructions";
    private const Boolean NaviShowFullInstructionsDefault = false;

    public Boolean NaviShowFullInstructions
    {
      get { return GetValueOrDefault(NaviShowFullInstructionsKeyName, NaviShowFullInstructionsDefault); }
      set { AddOrUpdateValue(NaviShowFullInstructionsKeyName, value); }
    }


    /// <summary>
    /// This key also has a leading space, so it is distinct from the unspaced text
    /// "AutoCenterLocation". It is also separate from the AutoCenterLocationSeconds key above.
    /// </summary>
    private const String AutoCenterLocationKeyName = " AutoCenterLocation";
    private const Boolean AutoCenterLocationDefault = true;

    public Boolean AutoCenterLocation
    {
      get { return GetValueOrDefault(AutoCenterLocationKeyName, AutoCenterLocationDefault); }
      set { AddOrUpdateValue(AutoCenterLocationKeyName, value); }
    }

    private const String ShareMyIDKeyName = "ShareMyID";
    /// <summary>
    /// Unlike the other share strings, this one has a non-empty default, so a fresh install reports
    /// "Me" as its ID.
    /// </summary>
    private const String ShareMyIDDefault = "Me";

    public String ShareMyID
    {
      get { return GetValueOrDefault(ShareMyIDKeyName, ShareMyIDDefault); }
      set { AddOrUpdateValue(ShareMyIDKeyName, value); }
    }

    private const String SharedKeysKeyName = "SharedKeys";
    private const String SharedKeysDefault = "";

    public String SharedKeys
    {
      get { return GetValueOrDefault(SharedKeysKeyName, SharedKeysDefault); }
      set { AddOrUpdateValue(SharedKeysKeyName, value); }
    }

    private const String ShareMyKeyKeyName = "ShareMyKey";
    private const String ShareMyKeyDefault = "";

    public String ShareMyKey
    {
      get { return GetValueOrDefault(ShareMyKeyKeyName, ShareMyKeyDefault); }
      set { AddOrUpdateValue(ShareMyKeyKeyName, value); }
    }

    private const String ShareMyUIDKeyName = "ShareMyUID";
    private const String ShareMyUIDDefault = "";

    public String ShareMyUID
    {
      get { return GetValueOrDefault(ShareMyUIDKeyName, ShareMyUIDDefault); }
      set { AddOrUpdateValue(ShareMyUIDKeyName, value); }
    }

    /// <summary>
    /// This key carries a leading space as well, which must be kept exactly for existing stored
    /// values to be found.
    /// </summary>
    private const String ShareOnlyOnNewPositionKeyName = " ShareOnlyOnNewPosition";
    private const Boolean ShareOnlyOnNewPositionDefault = true;

    public Boolean ShareOnlyOnNewPosition
    {
      get { return GetValueOrDefault(ShareOnlyOnNewPositionKeyName, ShareOnlyOnNewPositionDefault); }
      set { AddOrUpdateValue(ShareOnlyOnNewPositionKeyName, value); }
    }

    private const String ShareMessageKeyName = "ShareMessage";
    private const String ShareMessageDefault = "";

    public String ShareMessage
    {
      get { return GetValueOrDefault(ShareMessageKeyName, ShareMessageDefault); }
      set { AddOrUpdateValue(ShareMessageKeyName, value); }
    }

    private const String SendEmailAddressKeyName = "SendEmailAddress";
    private const String SendEmailAddressDefault = "";

    public String SendEmailAddress
    {
      get { return GetValueOrDefault(SendEmailAddressKeyName, SendEmailAddressDefault); }
      set { AddOrUpdateValue(SendEmailAddressKeyName, value); }
    }

    private const String SendSMSNumberKeyName = "SendSMSNumber";
    private const String SendSMSNumberDefault = "";

    public String SendSMSNumber
    {
      get { return GetValueOrDefault(SendSMSNumberKeyName, SendSMSNumberDefault); }
      set { AddOrUpdateValue(SendSMSNumberKeyName, value); }
    }

    private const String TracklogResolutionKeyName = "TracklogResolution";
    /// <summary>
    /// Defaults to 50 when never set. The setter accepts any Int32 without a range check.
    /// </summary>
    private const Int32 TracklogResolutionDefault = 50;

    public Int32 TracklogResolution
    {
      get { return GetValueOrDefault(TracklogResolutionKeyName, TracklogResolutionDefault); }
      set { AddOrUpdateValue(TracklogResolutionKeyName, value); }
    }


    private const String LiveCurrentCloudKeyName = "LiveCurrentCloud";
    private const Clouds.eClouds LiveCurrentCloudDefault = Clouds.eClouds.Skydrive;

    /// <summary>
    /// Round-trips through Int32 like the other enum settings. Values outside the Clouds.eClouds
    /// members pass through unchecked.
    /// </summary>
    public Clouds.eClouds LiveCurrentCloud
    {
      get { return (Clouds.eClouds)GetValueOrDefault(LiveCurrentCloudKeyName, (Int32)LiveCurrentCloudDefault); }
      set { AddOrUpdateValue(LiveCurrentCloudKeyName, (Int32)value); }
    }
    #endregion

    #region Routingoptions - Basic
    private const String NaviOptionsKeyName = "NaviOptions";

    /// <summary>
    /// The default is computed on each read rather than held in a constant, because it depends on
    /// the running platform.
    /// </summary>
    public Int32 NaviOptions
    {
      get
      {
        // When the key is absent, Windows UWP reports 0x4000180 and every other platform reports
        // 0x0400180. Neither value is written back, so an unsaved device keeps getting its
        // platform value.
        Int32 defaultValue = PlatformDependant.OS_Platform == PlatformDependant.OS.WindowsUwpXF
          ? 0x4000180
          : 0x0400180;

        return GetValueOrDefault(NaviOptionsKeyName, defaultValue);
      }
      set { AddOrUpdateValue(NaviOptionsKeyName, value); }
    }

    /// <summary>
    /// The key text is written inline twice here, in the getter and the setter. Both copies must be
    /// changed together, or reads and writes will use different keys.
    /// </summary>
    public Int32 NaviMoreOptions
    {
      get { return GetValueOrDefault("NaviMoreOptions", 0); }
      set { AddOrUpdateValue("NaviMoreOptions", value); }
    }

    /// <summary>
    /// Copies a routing profile into the two stored option words by casting its Flags and
    /// MoreOptions to Int32. Each assignment goes through the property setters, so both values are
    /// persisted immediately, one after the other. A null profile throws before anything is
    /// written.
    /// </summary>
    public void SetProfile(Profile profile)
    {
      NaviOptions = (Int32)profile.Flags;
      NaviMoreOptions = (Int32)profile.MoreOptions;
    }

    #endregion
    #region Export options

    private const String ExportFlagsKeyName = "ExportFlags";
    /// <summary>
    /// This is an instance field, not a const, and it sums to 33, which sets bits 0 and 5.
    /// </summary>
    private Int32 ExportFlagsDefault = 1 + 32;

    public Int32 ExportFlags
    {
      get { return GetValueOrDefault(ExportFlagsKeyName, ExportFlagsDefault); }
      set { AddOrUpdateValue(ExportFlagsKeyName, value); }
    }

    private const String ExportDestKeyName = "ExportDest";
    /// <summary>
    /// Both this and ExportFormatDefault are 0 and are returned until the user picks something
    /// else.
    /// </summary>
    private Int32 ExportDestDefault = 0;

    public Int32 ExportDest
    {
      get { return GetValueOrDefault(ExportDestKeyName,ExportDestDefault); }
      set { AddOrUpdateValue(ExportDestKeyName, value); }
    }

    private const String ExportFormatKeyName = "ExportFormat";
    private Int32 ExportFormatDefault = 0;

    public Int32 ExportFormat
    {
      get { return GetValueOrDefault(ExportFormatKeyName,ExportFormatDefault); }
      set { AddOrUpdateValue(ExportFormatKeyName, value); }
    }

    #endregion


    #region Astro

    private const String AstroCenterKeyName = "AstroCenter";
    private const int AstroCenterDefault = 0;

    /// <summary>
    /// Uses the lower-case int alias, which is the same type as Int32, so it binds to the Int32
    /// overload.
    /// </summary>
    public int AstroCenter
    {
      get { return GetValueOrDefault(AstroCenterKeyName, AstroCenterDefault); }
      set { AddOrUpdateValue(AstroCenterKeyName, value); }
    }

    #endregion

    #region FindSettings
    private const String FindDbFilterKeyName = "FindDbFilter";
    private const eSearchInWhichDbs FindDbFilterDefault = eSearchInWhichDbs.All;

    /// <summary>
    /// Stored as Int32 like the other enum settings. The default member All is substituted while
    /// nothing is saved.
    /// </summary>
    public eSearchInWhichDbs FindDbFilter
    {
      get { return (eSearchInWhichDbs)GetValueOrDefault(FindDbFilterKeyName, (Int32)FindDbFilterDefault); }
      set { AddOrUpdateValue(FindDbFilterKeyName, (Int32)value); }
    }

    private const String FindDbFilterMappageKeyName = "FindDbFilterMappage";
    private const eSearchInWhichDbsMappage FindDbFilterMappageDefault = eSearchInWhichDbsMappage.All;

    /// <summary>
    /// Has a separate key and enum type from FindDbFilter, so the map-page filter and the general
    /// find filter are remembered independently.
    /// </summary>
    public eSearchInWhichDbsMappage FindDbFilterMappage
    {
      get { return (eSearchInWhichDbsMappage)GetValueOrDefault(FindDbFilterMappageKeyName, (Int32)FindDbFilterMappageDefault); }
      set { AddOrUpdateValue(FindDbFilterMappageKeyName, (Int32)value); }
    }

    private const String FindSearchTabKeyName = "FindSearchTab";
    private const Int32 FindSearchTabDefault = 0;

    public Int32 FindSearchTab
    {
      get { return GetValueOrDefault(FindSearchTabKeyName, FindSearchTabDefault); }
      set { AddOrUpdateValue(FindSearchTabKeyName, value); }
    }

    private const String FindRegionFilterKeyName = "FindRegionFilter";
    private const eSearchRegion FindRegionFilterDefault = eSearchRegion.World;

    /// <summary>
    /// FindRegionFilter and FindRegionFilterMap share the eSearchRegion type but have different
    /// keys and defaults: World here, CurrentMapDetail below.
    /// </summary>
    public eSearchRegion FindRegionFilter
    {
      get { return (eSearchRegion)GetValueOrDefault(FindRegionFilterKeyName, (Int32)FindRegionFilterDefault); }
      set { AddOrUpdateValue(FindRegionFilterKeyName, (Int32)value); }
    }

    private const String FindRegionFilterMapKeyName = "FindRegionFilterMap";
    private const eSearchRegion FindRegionFilterMapDefault = eSearchRegion.CurrentMapDetail;

    public eSearchRegion FindRegionFilterMap
    {
      get { return (eSearchRegion)GetValueOrDefault(FindRegionFilterMapKeyName, (Int32)FindRegionFilterMapDefault); }
      set { AddOrUpdateValue(FindRegionFilterMapKeyName, (Int32)value); }
    }

    private const String FindEasyroutesAbosKeyName = "FindEasyroutesAbos";
    private const String FindEasyroutesAbosDefault = "";

    /// <summary>
    /// Returns whatever string was last saved, empty by default. Nothing here parses or checks the
    /// value.
    /// </summary>
    public String FindEasyroutesAbos
    {
      get { return GetValueOrDefault(FindEasyroutesAbosKeyName, FindEasyroutesAbosDefault); }
      set { AddOrUpdateValue(FindEasyroutesAbosKeyName, value); }
    }
    #endregion

    #region QvShopUser

    private const String QvShopUserKeyName = "QvShopUser";

    public Authentification QvShopUser
    {
      get
      {
        // The stored value is a single string that becomes UserPassword64 of a new
        // Authentification. The object splits that string into Username and Password.
        var pwd64 = GetValueOrDefault(QvShopUserKeyName, String.Empty);
        var ret = new Authentification{UserPassword64  = pwd64};
        // When the decoded Password equals this exact literal, both fields are blanked and the
        // stored value is overwritten with an empty string. This read therefore writes to storage,
        // and later reads start from the empty value.
        if (ret.Password == "PLACEHOLDER_PASSWORD")
        {
          ret.Username = "";
          ret.Password = "";
          AddOrUpdateValue(QvShopUserKeyName, "");
        }
        return ret;
      }
      set
      {
        // Only UserPassword64 is persisted, so any other state on the Authentification object is
        // lost. Assigning null throws a NullReferenceException.
        AddOrUpdateValue(QvShopUserKeyName, value.UserPassword64);
      }
    }

    #endregion

    private const String SDCardIDKeyName = "SDCardID";
    private const String SDCardIDDefault = "";
    /// <summary>
    /// Saved as plain text and empty by default, as are the two routing file strings that follow.
    /// </summary>
    public String SDCardID
    {
      get { return GetValueOrDefault(SDCardIDKeyName, SDCardIDDefault); }
      set { AddOrUpdateValue(SDCardIDKeyName, value); }
    }

    private const String RoutingFileLocalKeyName = "RoutingFileLocal";
    private const String RoutingFileLocalDefault = "";
    public String RoutingFileLocal
    {
      get { return GetValueOrDefault(RoutingFileLocalKeyName,RoutingFileLocalDefault); }
      set { AddOrUpdateValue(RoutingFileLocalKeyName, value); }
    }


    private const String RoutingExternalFilesKeyName = "RoutingExternalFiles";
    private const String RoutingExternalFilesDefault = "";
    public String RoutingExternalFiles
    {
      get { return GetValueOrDefault(RoutingExternalFilesKeyName,RoutingExternalFilesDefault); }
      set { AddOrUpdateValue(RoutingExternalFilesKeyName, value); }
    }

    private const String RouteOptionsKeyName = "RouteOptions";
    private const Int32 RouteOptionsDefault = 0;
    public Int32 RouteOptions
    {
      get { return GetValueOrDefault(RouteOptionsKeyName, RouteOptionsDefault); }
      set { AddOrUpdateValue(RouteOptionsKeyName, value); }
    }

    private const String ShareLastReportKeyName = "ShareLastReport";
    /// <summary>
    /// DateTime isn't a constant type, so this default is an instance field. It sits far in the
    /// past, so any "time since last report" calculation sees a large gap until a real time is
    /// stored.
    /// </summary>
    private DateTime ShareLastReportDefault = new DateTime(2000, 1, 1);
    public DateTime ShareLastReport
    {
      get { return GetValueOrDefault(ShareLastReportKeyName, ShareLastReportDefault); }
      set { AddOrUpdateValue(ShareLastReportKeyName, value); }
    }


    private const String UpdateLastCheckKeyName = "UpdateLastCheck";
    /// <summary>
    /// Uses the same fixed past default as ShareLastReport, so an update check that compares
    /// against it will find the last check overdue on a fresh install.
    /// </summary>
    private DateTime UpdateLastCheckDefault = new DateTime(2000, 1, 1);
    public DateTime UpdateLastCheck
    {
      get { return GetValueOrDefault(UpdateLastCheckKeyName, UpdateLastCheckDefault); }
      set { AddOrUpdateValue(UpdateLastCheckKeyName, value); }
    }

    private const String UpdateAutoCheckKeyName = "UpdateAutoCheck";
    private const Boolean UpdateAutoCheckDefault = true;

    public Boolean UpdateAutoCheck
    {
      get { return GetValueOrDefault(UpdateAutoCheckKeyName, UpdateAutoCheckDefault); }
      set { AddOrUpdateValue(UpdateAutoCheckKeyName, value); }
    }

    // Navigation
    private const String RouteListCollapsedKeyName = "RouteListCollapsed";
    /// <summary>
    /// Defaults to true, which means the route list starts collapsed until the user expands it and
    /// the new state is saved.
    /// </summary>
    private const Boolean RouteListCollapsedDefault = true;
    public Boolean RouteListCollapsed
    {
      get { return GetValueOrDefault(RouteListCollapsedKeyName, RouteListCollapsedDefault); }
      set { AddOrUpdateValue(RouteListCollapsedKeyName, value); }
    }

    private const String MapSettingCompassKeyName = "MapSettingCompass";
    private const Boolean MapSettingCompassDefault = false;
    public Boolean MapSettingCompass
    {
      get { return GetValueOrDefault(MapSettingCompassKeyName, MapSettingCompassDefault); }
      set { AddOrUpdateValue(MapSettingCompassKeyName, value); }
    }

    private const String CompassModeKeyName = "CompassMode";
    private const CompassControl.eCompassMode CompassModeDefault = CompassControl.eCompassMode.Gps;
    /// <summary>
    /// Stored as Int32 and cast back to CompassControl.eCompassMode without checking that the
    /// number is a defined member.
    /// </summary>
    public CompassControl.eCompassMode CompassMode
    {
      get { return (CompassControl.eCompassMode)GetValueOrDefault(CompassModeKeyName, (Int32)CompassModeDefault); }
      set { AddOrUpdateValue(CompassModeKeyName, (Int32)value); }
    }

    private const String NaviAutoRecalcKeyName = "NaviAutoRecalc";
    private const Boolean NaviAutoRecalcDefault = true;
    public Boolean NaviAutoRecalc
    {
      get { return GetValueOrDefault(NaviAutoRecalcKeyName, NaviAutoRecalcDefault); }
      set { AddOrUpdateValue(NaviAutoRecalcKeyName, value); }
    }

    private const String NaviVoiceKeyName = "NaviVoice";
    private const Boolean NaviVoiceDefault = true;
    public Boolean NaviVoice
    {
      get { return GetValueOrDefault(NaviVoiceKeyName, NaviVoiceDefault); }
      set { AddOrUpdateValue(NaviVoiceKeyName, value); }
    }

    private const String NaviVoiceGenderKeyName = "NaviVoiceGender";
    private const Int32 NaviVoiceGenderDefault = 1;
    /// <summary>
    /// This is a plain Int32 defaulting to 1. The setter accepts any number, and this class gives
    /// it no named values.
    /// </summary>
    public Int32 NaviVoiceGender
    {
      get { return GetValueOrDefault(NaviVoiceGenderKeyName, NaviVoiceGenderDefault); }
      set { AddOrUpdateValue(NaviVoiceGenderKeyName, value); }
    }

    private const String MobNameModeKeyName = "MobNameMode";
    private const Int32 MobNameModeDefault = 0;
    public Int32 MobNameMode
    {
      get { return GetValueOrDefault(MobNameModeKeyName, MobNameModeDefault); }
      set { AddOrUpdateValue(MobNameModeKeyName, value); }
    }

    private const String MobNameFormatKeyName = "MobNameFormat";
    /// <summary>
    /// This is a format string stored as text. The setter doesn't check that it is a valid numeric
    /// format.
    /// </summary>
    private const String MobNameFormatDefault = "000";
    public String MobNameFormat
    {
      get { return GetValueOrDefault(MobNameFormatKeyName, MobNameFormatDefault); }
      set { AddOrUpdateValue(MobNameFormatKeyName, value); }
    }

    private const String MobNameNextNumberKeyName = "MobNameNextNumber";
    private const Int32 MobNameNextNumberDefault = 1;
    /// <summary>
    /// Starts at 1 when never set. Reading it doesn't advance it, so any caller that hands out a
    /// number must write back the next value itself.
    /// </summary>
    public Int32 MobNameNextNumber
    {
      get { return GetValueOrDefault(MobNameNextNumberKeyName, MobNameNextNumberDefault); }
      set { AddOrUpdateValue(MobNameNextNumberKeyName, value); }
    }

    // ---- "local reader" persistence

    private const String LocalFolderTokenKeyName = "LocalFolderToken";
    /// <summary>
    /// This is an opaque string, empty by default, and returned exactly as last stored.
    /// </summary>
    private const String LocalFolderTokenDefault = "";
    public String LocalFolderToken
    {
      get { return GetValueOrDefault(LocalFolderTokenKeyName, LocalFolderTokenDefault); }
      set { AddOrUpdateValue(LocalFolderTokenKeyName, value); }
    }

    // ---- linework setting

    private const String CoordinatesystemKeyName = "Coordinatesystem";
    /// <summary>
    /// eCoordinatesystem is referenced without qualification and is stored as Int32 like the other
    /// enums. Reordering its members would change which format a saved number means.
    /// </summary>
    private const eCoordinatesystem CoordinatesystemDefault = eCoordinatesystem.DDMMM;
    public eCoordinatesystem Coordinatesystem
    {
      get { return (eCoordinatesystem)GetValueOrDefault(CoordinatesystemKeyName, (Int32)CoordinatesystemDefault); }
      set { AddOrUpdateValue(CoordinatesystemKeyName, (Int32)value); }
    }

    private const String UnitsKeyName = "Units";
    /// <summary>
    /// eUnits comes in through the static import of LanraVia.Geo.Units. The property named Units
    /// shadows that type name only inside member access, and the enum still resolves here.
    /// </summary>
    private const eUnits UnitsDefault = eUnits.Metric;
    public eUnits Units
    {
      get { return (eUnits)GetValueOrDefault(UnitsKeyName, (Int32)UnitsDefault); }
      set { AddOrUpdateValue(UnitsKeyName, (Int32)value); }
    }

    // ----

    private const String WeatherModeKeyName = "WeatherMode";
    /// <summary>
    /// eMode resolves through the static import of LanraVia.WeatherOnline. The default member is
    /// used whenever no mode has been saved.
    /// </summary>
    private const eMode WeatherModeDefault = eMode.Today_at_my_location;
    public eMode WeatherMode
    {
      get { return (eMode)GetValueOrDefault(WeatherModeKeyName, (Int32)WeatherModeDefault); }
      set { AddOrUpdateValue(WeatherModeKeyName, (Int32)value); }
    }

    private const String Check1AdOvKeyName = "Check1AdOv";
    private const Boolean Check1AdOvDefault = false;
    public Boolean Check1AdOv
    {
      get { return GetValueOrDefault(Check1AdOvKeyName, Check1AdOvDefault); }
      set { AddOrUpdateValue(Check1AdOvKeyName, value); }
    }

    private const String GpsPageLastPivotKeyName = "GpsPageLastPivot";
    private const Int32 GpsPageLastPivotDefault = 0;
    /// <summary>
    /// This and the next two page-pivot values are independent Int32 keys, all defaulting to 0.
    /// Nothing here checks them against a page's current pivot count.
    /// </summary>
    public Int32 GpsPageLastPivot
    {
      get { return GetValueOrDefault(GpsPageLastPivotKeyName, GpsPageLastPivotDefault); }
      set { AddOrUpdateValue(GpsPageLastPivotKeyName, value); }
    }

    private const String FindPageLastPivotKeyName = "FindPageLastPivot";
    private const Int32 FindPageLastPivotDefault = 0;
    public Int32 FindPageLastPivot
    {
      get { return GetValueOrDefault(FindPageLastPivotKeyName, FindPageLastPivotDefault); }
      set { AddOrUpdateValue(FindPageLastPivotKeyName, value); }
    }

    private const String LivePageLastPivotKeyName = "LivePageLastPivot";
    private const Int32 LivePageLastPivotDefault = 0;
    public Int32 LivePageLastPivot
    {
      get { return GetValueOrDefault(LivePageLastPivotKeyName, LivePageLastPivotDefault); }
      set { AddOrUpdateValue(LivePageLastPivotKeyName, value); }
    }

    private const String OnlineSearchPortalServerKeyName = "OnlineSearchPortalServer";
    private const Int32 OnlineSearchPortalServerDefault = 0;
    /// <summary>
    /// An Int32 with a default of 0, stored with no range check against any list of servers.
    /// </summary>
    public Int32 OnlineSearchPortalServer
    {
      get { return GetValueOrDefault(OnlineSearchPortalServerKeyName, OnlineSearchPortalServerDefault); }
      set { AddOrUpdateValue(OnlineSearchPortalServerKeyName, value); }
    }

    private const String OnlineSearchPortalCategoriesKeyName = "OnlineSearchPortalCategories";
    /// <summary>
    /// Fourteen semicolons separate fifteen empty fields. The setter doesn't enforce that count, so
    /// a caller that expects a fixed number of fields must check what it reads.
    /// </summary>
    private const String OnlineSearchPortalCategoriesDefault = ";;;;;;;;;;;;;;"; //14 x ';'
    public String OnlineSearchPortalCategories
    {
      get { return GetValueOrDefault(OnlineSearchPortalCategoriesKeyName, OnlineSearchPortalCategoriesDefault); }
      set { AddOrUpdateValue(OnlineSearchPortalCategoriesKeyName, value); }
    }

    private const String QvDownloadServerNameKeyName = "QvDownloadServerName";
    private const String QvDownloadServerNameDefault = "";
    public String QvDownloadServerName
    {
      get { return GetValueOrDefault(QvDownloadServerNameKeyName, QvDownloadServerNameDefault); }
      set { AddOrUpdateValue(QvDownloadServerNameKeyName, value); }
    }

    private const String CreateDefaultDbsKeyName = "CreateDefaultDbs";
    private const Boolean CreateDefaultDbsDefault = true;
    /// <summary>
    /// Defaults to true, so a caller that creates default databases sees true until it writes false
    /// back.
    /// </summary>
    public Boolean CreateDefaultDbs
    {
      get { return GetValueOrDefault(CreateDefaultDbsKeyName, CreateDefaultDbsDefault); }
      set { AddOrUpdateValue(CreateDefaultDbsKeyName, value); }
    }

    private const String AndroidUseExternalForDownloadsKeyName = "AndroidUseExternalForDownloads";
    private const Boolean AndroidUseExternalForDownloadsDefault = false;
    public Boolean AndroidUseExternalForDownloads
    {
      get { return GetValueOrDefault(AndroidUseExternalForDownloadsKeyName, AndroidUseExternalForDownloadsDefault); }
      set { AddOrUpdateValue(AndroidUseExternalForDownloadsKeyName, value); }
    }


    private const String CurrentRoadbookKeyName = "CurrentRoadbook";
    private const String CurrentRoadbookDefault = "";

    public String CurrentRoadbook
    {
      get { return GetValueOrDefault(CurrentRoadbookKeyName, CurrentRoadbookDefault); }
      set { AddOrUpdateValue(CurrentRoadbookKeyName, value); }
    }

    private const String SearchDbFlagsKeyName = "SearchDbFlags";
    private const eSearchDbFieldsFlags SearchDbFlagsDefault = eSearchDbFieldsFlags.Name;
    /// <summary>
    /// Flag combinations survive the Int32 round trip because the cast keeps every bit. For
    /// example, Name plus another flag is stored as their combined number and read back unchanged.
    /// </summary>
    public eSearchDbFieldsFlags SearchDbFlags
    {
      get { return (eSearchDbFieldsFlags)GetValueOrDefault(SearchDbFlagsKeyName, (Int32)SearchDbFlagsDefault); }
      set { AddOrUpdateValue(SearchDbFlagsKeyName, (Int32)value); }
    }

    private const String FindRadiusKeyName = "FindRadius";
    private const Int32 FindRadiusDefault = 50000;
    /// <summary>
    /// The key "FindRadius" differs from the property name. The default of 50000 is 50 km if read
    /// as metres, as the property name says.
    /// </summary>
    public Int32 FindRadiusMeter
    {
      get { return GetValueOrDefault(FindRadiusKeyName, FindRadiusDefault); }
      set { AddOrUpdateValue(FindRadiusKeyName, value); }
    }

    private const String OnlineSearchPortalPhraseKeyName = "OnlineSearchPortalPhrase";
    private const String OnlineSearchPortalPhraseDefault = "";
    public String OnlineSearchPortalPhrase
    {
      get { return GetValueOrDefault(OnlineSearchPortalPhraseKeyName, OnlineSearchPortalPhraseDefault); }
      set { AddOrUpdateValue(OnlineSearchPortalPhraseKeyName, value); }
    }

    private const String TableOrderByKeyName = "TableOrderBy";
    /// <summary>
    /// Mode comes from the static import of LanraVia.Db.Sorting and is stored as Int32 like the
    /// other enums.
    /// </summary>
    private const Mode TableOrderByDefault = Mode.None;
    public Mode TableOrderBy
    {
      get { return (Mode)GetValueOrDefault(TableOrderByKeyName, (Int32)TableOrderByDefault); }
      set { AddOrUpdateValue(TableOrderByKeyName, (Int32)value); }
    }


    private const String ActiveRouteIDKeyName = "ActiveRouteID";
    private const Int32 ActiveRouteIDDefault = 0;

    public Int32 ActiveRouteID
    {
      get { return GetValueOrDefault(ActiveRouteIDKeyName, ActiveRouteIDDefault); }
      set { AddOrUpdateValue(ActiveRouteIDKeyName, value); }
    }

    private const String SketchColorKeyName = "SketchColor";
    /// <summary>
    /// The literal 0xFF000000 is larger than Int32.MaxValue, so it needs unchecked to compile. The
    /// same bit pattern is kept as a negative Int32.
    /// </summary>
    private const Int32 SketchColorDefault = unchecked((Int32)0xFF000000);
    public Int32 SketchColor
    {
      get { return GetValueOrDefault(SketchColorKeyName, SketchColorDefault); }
      set { AddOrUpdateValue(SketchColorKeyName, value); }
    }

    #region Offline-Caching

    /// <summary>
    /// CacheFillZmin and CacheFillZmax are stored separately, and neither setter looks at the
    /// other. Callers must keep min no greater than max themselves, as the defaults do with 5 and
    /// 10.
    /// </summary>
    private const String CacheFillZminKeyName = "CacheFillZmin";
    private const Int32 CacheFillZminDefault = 5;
    public Int32 CacheFillZmin
    {
      get { return GetValueOrDefault(CacheFillZminKeyName, CacheFillZminDefault); }
      set { AddOrUpdateValue(CacheFillZminKeyName, value); }
    }

    private const String CacheFillZmaxKeyName = "CacheFillZmax";
    private const Int32 CacheFillZmaxDefault = 10;
    public Int32 CacheFillZmax
    {
      get { return GetValueOrDefault(CacheFillZmaxKeyName, CacheFillZmaxDefault); }
      set { AddOrUpdateValue(CacheFillZmaxKeyName, value); }
    }

    private const String CacheFillRadiusKeyName = "CacheFillRadius";
    private const Int32 CacheFillRadiusDefault = 1000;
    /// <summary>
    /// Defaults to 1000, with no bounds check on what is written.
    /// </summary>
    public Int32 CacheFillRadius
    {
      get { return GetValueOrDefault(CacheFillRadiusKeyName, CacheFillRadiusDefault); }
      set { AddOrUpdateValue(CacheFillRadiusKeyName, value); }
    }

    private const String CacheFillModeKeyName = "CacheFillMode";
    private const Int32 CacheFillModeDefault = 1;
    /// <summary>
    /// This is a plain Int32 mode defaulting to 1. Its meaning isn't defined in this class.
    /// </summary>
    public Int32 CacheFillMode
    {
      get { return GetValueOrDefault(CacheFillModeKeyName, CacheFillModeDefault); }
      set { AddOrUpdateValue(CacheFillModeKeyName, value); }
    }

    #endregion

    #region DrawingElements

    private const String MapScaleFactorFKeyName = "MapScaleFactorF";
    private const Single MapScaleFactorFDefault = 2;
    /// <summary>
    /// NaviInfoSizeFactor is applied to this value, so with both defaults the navigation info
    /// scales by 2 × 1.0 = 2.
    /// </summary>
    public Single MapScaleFactorF
    {
      get { return GetValueOrDefault(MapScaleFactorFKeyName, MapScaleFactorFDefault); }
      set { AddOrUpdateValue(MapScaleFactorFKeyName, value); }
    }

    private const String MarkScaleFactorFKeyName = "MarkScaleFactorF";
    private const Single MarkScaleFactorFDefault = 1.0F;
    /// <summary>
    /// Independent of MapScaleFactorF, with a default factor of 1.0.
    /// </summary>
    public Single MarkScaleFactorF
    {
      get { return GetValueOrDefault(MarkScaleFactorFKeyName, MarkScaleFactorFDefault); }
      set { AddOrUpdateValue(MarkScaleFactorFKeyName, value); }
    }

    #endregion


    #region Torch

    private const String TorchBrightnessPercentKeyName = "TorchBrightnessPercent";
    private const Single TorchBrightnessPercentDefault = 100F;

    /// <summary>
    /// Default 100. The setter doesn't clamp, so values outside 0–100 are stored as given.
    /// </summary>
    public Single TorchBrightnessPercent
    {
      get { return GetValueOrDefault(TorchBrightnessPercentKeyName, TorchBrightnessPercentDefault); }
      set { AddOrUpdateValue(TorchBrightnessPercentKeyName, value); }
    }

    #endregion

    #region Routing

    // AutoZoom
    private const String AutoZoomFactorKeyName = "AutoZoomFactor";
    /// <summary>
    /// The key is "AutoZoomFactor" while the property is NaviAutoZoomFactor, so a search by
    /// property name won't find the stored key.
    /// </summary>
    private const Int32 AutoZoomFactorDefault = 1;

    public Int32 NaviAutoZoomFactor
    {
      get { return GetValueOrDefault(AutoZoomFactorKeyName, AutoZoomFactorDefault); }
      set { AddOrUpdateValue(AutoZoomFactorKeyName, value); }
    }
    #endregion

    #region Styles

    private const String DefaultStyleNewWaypointsKeyName = "DefaultStyleNewWaypoints";
    private const String DefaultStyleNewWaypointsDefault = "";

    /// <summary>
    /// Returns the saved style name or an empty string. The getter doesn't check that the style
    /// exists.
    /// </summary>
    public String DefaultStyleNewWaypoints
    {
      get { return GetValueOrDefault(DefaultStyleNewWaypointsKeyName, DefaultStyleNewWaypointsDefault); }
      set { AddOrUpdateValue(DefaultStyleNewWaypointsKeyName, value); }
    }

    /// <summary>
    /// Line that connects Waypoints
    /// </summary>
    private const String DefaultStyleNewRoutesKeyName = "DefaultStyleNewRoutes";
    private const String DefaultStyleNewRoutesDefault = "";

    /// <summary>
    /// Stored and returned like DefaultStyleNewWaypoints, under its own key.
    /// </summary>
    public String DefaultStyleNewRoutes
    {
      get { return GetValueOrDefault(DefaultStyleNewRoutesKeyName, DefaultStyleNewRoutesDefault); }
      set { AddOrUpdateValue(DefaultStyleNewRoutesKeyName, value); }
    }

    /// <summary>
    /// Line that shows where you have walked
    /// </summary>
    private const String DefaultStyleNewTracksKeyName = "DefaultStyleNewTracks";
    private const String DefaultStyleNewTracksDefault = "";

    /// <summary>
    /// The third style default, kept under a separate key from the waypoint and route styles.
    /// </summary>
    public String DefaultStyleNewTracks
    {
      get { return GetValueOrDefault(DefaultStyleNewTracksKeyName, DefaultStyleNewTracksDefault); }
      set { AddOrUpdateValue(DefaultStyleNewTracksKeyName, value); }
    }

    #endregion

    #region PowerExt

    private const String PowerExtExpireKeyName = "PowerExtExpire";
    private DateTime PowerExtExpireDefault = new DateTime(2000, 1, 1);
    /// <summary>
    /// Uses the same kind of fixed past DateTime default as the other timestamps, so the expiry
    /// lies in the past until a real value is stored.
    /// </summary>
    public DateTime PowerExtExpire
    {
      get { return GetValueOrDefault(PowerExtExpireKeyName, PowerExtExpireDefault); }
      set { AddOrUpdateValue(PowerExtExpireKeyName, value); }
    }

    private const String PowerExtAvailableKeyName = "PowerExtAvailable";
    private const Boolean PowerExtAvailableDefault = false;
    /// <summary>
    /// Stored separately from PowerExtExpire. Nothing here keeps the flag consistent with the
    /// expiry time.
    /// </summary>
    public Boolean PowerExtAvailable
    {
      get { return GetValueOrDefault(PowerExtAvailableKeyName, PowerExtAvailableDefault); }
      set { AddOrUpdateValue(PowerExtAvailableKeyName, value); }
    }

    #endregion

    #region Netdrop

    /// <summary>
    /// This is the one cached object in the class. Every get of NetDropSettings refreshes it from
    /// storage and returns this same instance.
    /// </summary>
    private NetDrop.DropSettings _netDrop = new NetDrop.DropSettings();

    public NetDrop.DropSettings NetDropSettings
    {
      get
      {
        // Both fields are reloaded on each read, defaulting to not listening and port 4444.
        // Changes a caller makes to the returned object are overwritten on the next read unless
        // they were saved through the setter.
        _netDrop.Listening = GetValueOrDefault("netdrop_listening", false);
        _netDrop.Port = GetValueOrDefault("netdrop_port", 4444);

        return _netDrop;
      }
      set
      {
        // Copies the two fields rather than keeping the caller's object, so later edits to that
        // object don't leak into this cache. A null value throws before anything is stored.
        _netDrop.Listening = value.Listening;
        _netDrop.Port = value.Port;

        AddOrUpdateValue("netdrop_listening", value.Listening);
        AddOrUpdateValue("netdrop_port", value.Port);
      }
    }


    #endregion
    
    #region Method Overrides

    /// <summary>
    /// Each write overload must persist the value under the exact key text given. The properties
    /// call these straight away with no batching, so a subclass decides whether and when to flush.
    /// </summary>
    public abstract void AddOrUpdateValue(String key, String value);
    public abstract void AddOrUpdateValue(String key, Int32 value);
    public abstract void AddOrUpdateValue(String key, Boolean value);
    public abstract void AddOrUpdateValue(String key, Single value);
    public abstract void AddOrUpdateValue(String key, Double value);
    public abstract void AddOrUpdateValue(String key, DateTime value);
    public abstract void AddOrUpdateValue(String key, Coordinate value);

    /// <summary>
    /// Every getter in this class passes its default here on each read and relies on the subclass
    /// returning that default when the key is absent. The default itself isn't written to storage
    /// by these calls.
    /// </summary>
    public abstract String GetValueOrDefault(String key, String defaultValue);
    public abstract Int32 GetValueOrDefault(String key, Int32 defaultValue);
    public abstract Boolean GetValueOrDefault(String key, Boolean defaultValue);
    public abstract Single GetValueOrDefault(String key, Single defaultValue);
    public abstract Double GetValueOrDefault(String key, Double defaultValue);
    public abstract DateTime GetValueOrDefault(String key, DateTime defaultValue);
    public abstract Coordinate GetValueOrDefault(String key, Coordinate defaultValue);

    #endregion
  }
}
