/*
 * Declares the public and internal vocabulary of the mapping library: enums for countries,
 * restaurant kinds, distance units, feature kinds, geocode match levels and log categories;
 * interfaces for maps, renderers, searchers and mouse handlers; and structs laid out field by
 * field. No method here has a body, so the types relate only through their signatures. IMap
 * exposes an IMapRenderer, a MapPerspective and a MapQuality, and IAsyncSearchable limits its
 * results to ISearchResult. Many enums use implicit numbering, so their numeric values depend on
 * member order.
 */
using System;
using System.Runtime.CompilerServices;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor {
 	[MakeNativeEnum("daytype.h", "DayType", "DayType")]
	public enum DayType {
		DayOfWeek,
		DayOfMonth,
	}

	/// <summary>
	/// The only member is True = 0, which is also default(BackgroundThread), so every named value
	/// of this type is True.
	/// </summary>
	[Obsolete("GBThread does not support non-background threads")]
	public enum BackgroundThread {
		True = 0,
	}

	/// <summary>
	/// These two attributes hide the enum from IntelliSense and from property grids, but code can
	/// still use it; the values run 0, 1 and 2 in declared order.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.ComponentModel.Browsable(false)]
    public enum ExternalGeoCodeMode
    {
    	DEFAULT = 0,
    	EXTERNALFALLBACK,
    	EXTERNALONLY,
    }

	/// <summary>
	/// Defines how to layout buttons on a balloon control, including anchor position
	/// </summary>
	public enum BalloonLocation {
		/// <summary>
		/// Will stick to the upper-right corner.
		/// </summary>
		NorthEast,
		/// <summary>
		/// Will stick to the upper-left corner.
		/// </summary>
		NorthWest,
		/// <summary>
		/// Will stick to the lower-right corner.
		/// </summary>
		SouthEast,
		/// <summary>
		/// Will stick to the lower-left corner.
		/// </summary>
		SouthWest,
	}

	/// <summary>
	/// Defines flags that describe how a route should expand on a single link
	/// </summary>
	public enum ExpansionFlags
	{
		/// <summary>
		/// Each value is a distinct power of two from 1 to 256, so values combine with bitwise OR;
		/// there is no Flags attribute, so ToString of a combination such as 1 | 32 prints 33
		/// rather than member names.
		/// </summary>
		ContinuesOnSyraLorStreetChange = 1,
		ContinuesOnSpeedLimitChange = 2,
		ContinuesOnCompassNameChange = 4,
		ContinuesOnNameChange = 8,
		ContinuesWhenHittingLinkCap = 16,
		ExpandForward = 32,
		IgnoreNamesWhenExpanding = 64,
		IgnoreDirectionPrefixInNames = 128,
		IgnoreOverSpeed = 256,
    }

    public delegate System.DateTime GetTimeDelegate();

    public enum DragBehavior
    {
    	None,
    	Box,
    	Hand,
    }

    /// <summary>
    /// SupportNone = 0 means no capability; test single capabilities with a mask such as (value
    /// &amp; SupportRouting) != 0, because combinations like SupportMapping | SupportRouting = 9
    /// match no single member.
    /// </summary>
    [Flags]
    public enum FeatureSupport
    {
    	SupportNone = 0,
    	SupportMapping = 1,
    	SupportReverseGeocoding = 2,
    	SupportForwardGeocoding = 4,
    	SupportRouting = 8,
    }

    /// <summary>
    /// Implicit numbering gives MATCH_STREET 0 through MATCH_POINT_ADDRESS 8, so inserting a member
    /// shifts every later value.
    /// </summary>
    public enum GeoCodeMatch
    {
    	MATCH_STREET,
    	MATCH_CITY,
    	MATCH_STATE,
    	MATCH_STATE_ALONE,
    	MATCH_ZIP,
    	MATCH_SUBURB,
    	MATCH_REGION,
    	MATCH_FULL_POSTCODE,
    	MATCH_POINT_ADDRESS,
    }

    public enum MapPerspective
    {
    	TwoD,
    	TwoPointFiveD,
    }

    public enum MapProjectionType
    {
    	Mercator,
    	Lambert,
    }

    /// <summary>
    /// Distance units
    /// </summary>
	public enum DistanceUnit
	{
    	/// <summary>
    	/// Units are powers of two from FEET = 1 up to DECAMETERS = 1 &lt;&lt; 10 = 1024, and no
    	/// member is 0, so default(DistanceUnit) names no unit; the enum carries no Flags
    	/// attribute.
    	/// </summary>
    	FEET			= 1 << 0,
    	YARDS			= 1 << 1,
    	MILES			= 1 << 2,

    	METERS			= 1 << 3,
    	KILOMETERS		= 1 << 4,
		NAUTICAL_MILES	= 1 << 5,
		
		RADIANS			= 1 << 6,
		DEGREES			= 1 << 7,
		CENTIMETERS		= 1 << 8,
		INCHES			= 1 << 9,
		DECAMETERS		= 1 << 10,
	};
    
    /// <summary>
    /// WindowsCE follows Windows = 1 and so is 2; default(BuildPlatform) is 0, which names no
    /// member.
    /// </summary>
    public enum BuildPlatform {
		Windows = 1,
		WindowsCE,
    };
	
	/// <summary>
	/// All = -1 has every bit set, so All &amp; x == x for any mask x, and None = 0 matches
	/// nothing; the six named kinds take bits 0 to 5, so Line | Point = 5, for example.
	/// </summary>
	[Unobfuscated]
	[MakeNativeEnum("FeatureType_gen.h", "FeatureType", "FT_")]
	[Flags]
	public enum FeatureType {
		/// <summary>
		/// Default value
		/// </summary>
		All = -1,
		/// <summary>
		/// Not a feature
		/// </summary>
		None = 0,
		/// <summary>
		/// Line feature
		/// </summary>
		Line = 1 << 0,
		/// <summary>
		/// Polygon Feature
		/// </summary>
		Polygon = 1 << 1,
		/// <summary>
		/// Point Feature
		/// </summary>
		Point = 1 << 2,
		/// <summary>
		/// Internal use only
		/// </summary>
		RampEnd = 1 << 3,
		/// <summary>
		/// Represents a point location which is part of a link, as the lat/lon are 
		/// evaluated using the street location and side, not a clatt associated with
		/// that link.
		/// </summary>
		PointAddress = 1 << 4,
		/// <summary>
		/// A point of where the nearest link is, but contains label attributes
		/// taken from the feature nearest on a lower zoom level.
		/// </summary>
		LabelTree = 1 << 5,
	}

	/// <summary>
	/// Values are implicit, with Unknown = 0 as the default and USA = 1 onward in declared order,
	/// so inserting a country mid-list changes the number of every country after it.
	/// </summary>
	public enum Country {
		Unknown,
		USA,
		Canada,
		Mexico,
		UK,
		Ireland,
		TrinidadTobago,
		Afghanistan,
		Albania,
		Algeria,
		AmericanSamoa,
		Andorra,
		Angola,
		Anguilla,
		Antarctica,
		AntiguaandBarbuda,
		Argentina,
		Armenia,
		Aruba,
		Australia,
		Austria,
		Azerbaijan,
		Bahamas,
		Bahrain,
		Bangladesh,
		Barbados,
		Belarus,
		Belgium,
		Belize,
		Benin,
		Bermuda,
		Bhutan,
		Bolivia,
		BosniaAndHerzegovina,
		Botswana,
		Brazil,
		BritishVirginIslands,
		Brunei,
		Bulgaria,
		BurkinaFaso,
		Burundi,
		Cambodia,
		Cameroon,
		CapeVerde,
		CaymanIslands,
		CentralAfricanRepublic,
		Chad,
		Chile,
		China,
		Colombia,
		Comoros,
		Congo,
		CongoDR,
		CookIslands,
		CostaRica,
		Croatia,
		Cuba,
		Cyprus,
		CzechRepublic,
		Denmark,
		Djibouti,
		Dominica,
		DominicanRepublic,
		EastTimor,
		Ecuador,
		Egypt,
		ElSalvador,
		EquatorialGuinea,
		Eritrea,
		Estonia,
		Ethiopia,
		ExternalTerritoriesofAustralia,
		FalklandIslands,
		FaroeIslands,
		FijiIslands,
		Finland,
		France,
		FrenchGuiana,
		FrenchPolynesia,
		FrenchSouthernTerritories,
		Gabon,
		Gambia,
		Georgia,
		Germany,
		Ghana,
		Gibraltar,
		Greece,
		Greenland,
		Grenada,
		Guadeloupe,
		Guam,
		Guatemala,
		GuernseyandAlderney,
		Guinea,
		GuineaBissau,
		Guyana,
		Haiti,
		Honduras,
		Hungary,
		Iceland,
		India,
		Indonesia,
		Iran,
		Iraq,
		Israel,
		Italy,
		IvoryCoast,
		Jamaica,
		Japan,
		Jersey,
		Jordan,
		Kazakhstan,
		Kenya,
		Kiribati,
		NorthKorea,
		SouthKorea,
		Kuwait,
		Kyrgyzstan,
		Laos,
		Latvia,
		Lebanon,
		Lesotho,
		Liberia,
		Libya,
		Liechtenstein,
		Lithuania,
		Luxembourg,
		Macedonia,
		Madagascar,
		Malawi,
		Malaysia,
		Maldives,
		Mali,
		Malta,
		MarshallIslands,
		Martinique,
		Mauritania,
		Mauritius,
		Mayotte,
		Micronesia,
		Moldova,
		Monaco,
		Mongolia,
		Montserrat,
		Morocco,
		Mozambique,
		Myanmar,
		Namibia,
		Nauru,
		Nepal,
		Netherlands,
		NetherlandsAntilles,
		NewCaledonia,
		NewZealand,
		Nicaragua,
		Niger,
		Nigeria,
		Niue,
		NorfolkIsland,
		NorthernMarianaIslands,
		Norway,
		Oman,
		Pakistan,
		Palau,
		Palestine,
		Panama,
		PapuaNewGuinea,
		Paraguay,
		Peru,
		Philippines,
		Poland,
		Portugal,
		PuertoRico,
		Qatar,
		Reunion,
		Romania,
		Russia,
		Rwanda,
		SaintHelena,
		SaintKittsandNevis,
		SaintLucia,
		SaintPierreandMiquelon,
		SaintVincentandTheGrenadines,
		Samoa,
		SanMarino,
		SaudiArabia,
		Senegal,
		Serbia,
		Seychelles,
		SierraLeone,
		Singapore,
		Slovakia,
		Slovenia,
		SmallerTerritoriesofChile,
		SmallerTerritoriesofNorway,
		SmallerTerritoriesoftheUK,
		SolomonIslands,
		Somalia,
		SouthAfrica,
		Spain,
		SriLanka,
		Sudan,
		Suriname,
		SvalbardandJanMayen,
		Swaziland,
		Sweden,
		Switzerland,
		Syria,
		SaoTomeandPrincipe,
		Taiwan,
		Tajikistan,
		Tanzania,
		Thailand,
		Togo,
		Tokelau,
		Tonga,
		Tunisia,
		Turkey,
		Turkmenistan,
		TurksandCaicosIslands,
		Tuvalu,
		Uganda,
		Ukraine,
		UnitedArabEmirates,
		UnitedStatesMinorOutlyingIslands,
		Uruguay,
		Uzbekistan,
		Vanuatu,
		VaticanCity,
		Venezuela,
		Vietnam,
		VirginIslandsoftheUnitedStates,
		WallisandFutuna,
		WesternSahara,
		Yemen,
		Zambia,
		Zimbabwe,
		HongKong,
		Macau,
		Montenegro,
		Kosovo,
		SouthSudan,
	}

	[Support.SourceFile("dev.syralor.poirestauranttype.js", "POIRestaurantType", "PoiType.cs")]
	public enum PoiRestaurantType {
		AFRICAN_FOOD,
		AMERICAN_FOOD,
		AUSTRALIAN_FOOD,
		AUSTRIAN_FOOD,
		BALKAN_FOOD,
		BARBECUE_OR_SOUTHERN,
		BELGIAN_FOOD,
		BISTRO,
		BOHEMIAN_FOOD,
		BREWPUB,
		BRITISH_ISLES_FOOD,
		CAJUN_OR_CARIBBEAN_FOOD,
		CALIFORNIAN_FOOD,
		CANADIAN_FOOD,
		CHINESE_FOOD,
		CONTINENTAL_FOOD,
		DUTCH_FOOD,
		EAST_EUROPEAN_FOOD,
		FAST_FOOD,
		FILIPINO_FOOD,
		FRENCH_FOOD,
		GERMAN_FOOD,
		GREEK_FOOD,
		GRILL,
		HAWAIIAN_OR_POLYNESIAN_FOOD,
		HUNGARIAN_FOOD,
		INDIAN_FOOD,
		INDONESIAN_OR_MALAYSIAN_FOOD,
		INTERNATIONAL_FOOD,
		ITALIAN_FOOD,
		JAPANESE_FOOD,
		JEWISH_OR_KOSHER_FOOD,
		KOREAN_FOOD,
		LATIN_AMERICAN_FOOD,
		MALTESE_FOOD,
		MEXICAN_FOOD,
		MIDDLE_EASTERN_FOOD,
		OTHER,
		POLISH_FOOD,
		PORTUGUESE_FOOD,
		RUSSIAN_FOOD,
		SANDWICH,
		SCANDINAVIAN_FOOD,
		SEAFOOD,
		SNACKS_AND_BEVERAGES,
		SOUTH_AMERICAN_FOOD,
		SOUTHEAST_ASIAN_FOOD,
		SOUTHWESTERN_FOOD,
		SPANISH_FOOD,
		STEAK_HOUSE,
		SURINAMESE_FOOD,
		SWISS_FOOD,
		THAI_FOOD,
		TURKISH_FOOD,
		UNKNOWN,
		VEGETARIAN_FOOD,
		VIETNAMESE_FOOD,
		FINNISH_FOOD,
		PIZZA,
		BURGERS,
		CHICKEN,
		ICE_CREAM,
		IRISH_FOOD,
		CAJUN_FOOD,
		CARIBBEAN_FOOD,
		BREAKFAST,
		VEGAN_FOOD,
		MOROCCAN_FOOD,
		ARGENTINEAN_FOOD,
		BRASILIAN_FOOD,
		CHILEAN_FOOD,
		BALTIC_FOOD,
	}
	
	public enum LibraryMode {
		Local,
		GeoStream,
	}

	public delegate void MapChangedEventHandler(object sender, MapChangedEventArgs e);
	public delegate void MapProgress(IMap caller, bool isComplete);

	/// <summary>
	/// Panning = 0 through Perfect = 3, and FastStreets = 4 comes after Perfect, so a comparison
	/// such as quality &gt;= Good is also true for FastStreets.
	/// </summary>
	public enum MapQuality {
		Panning,
		Fast,
		Good,
		Perfect,
		FastStreets,
	};
	
	/// <summary>
	/// LatLontoXY and XYtoLatLon convert in opposite directions between pixel positions and LatLon.
	/// GetMap has a plain overload and one that takes an isAsync flag and a MapProgress delegate
	/// and returns an out done flag.
	/// </summary>
	public interface IMap
	{
		MapPerspective Perspective { get; set; }

		System.Drawing.Image GetMap();		
		System.Drawing.Image GetMap(bool isAsync, MapProgress progressDelegate, out bool done);
		bool Busy {get;}
		void CancelAsync();
		void LatLontoXY(out int x, out int y, LatLon loc);
		LatLon XYtoLatLon(int x, int y);
		BoundingBox XYtoBoundingBox(int x1, int y1, int x2, int y2);
		BoundingBox GetBoundingBox();
		double Heading { get; set; }
		bool RenderLabels { get; set; }
		LatLon Center { get; set; }
		System.Drawing.Size Size { get; set; }
		bool Projected { get; set; }
		bool Contains(LatLon aPoint);
		void ZoomToBoundingBox(BoundingBox abox, int buffer);
		double Zoom { get; set; }
		double PixelSizeMiles { get; }
		double PixelSizeMeters { get; }
		int DisplayScale { get; }
		double MapScale { get; }
		bool SetProperty(string name, object prop_value);
		IMapRenderer Renderer {get; set;}
		bool Satellite {get;set;}
		string SatelliteLayerName {get;set;}
		MapQuality MapQuality {get;set;}
		MapStyle Style { get; set; }
		string StyleName { get; set; }
		double MinZoom { get; set; }
		double MaxZoom { get; set; }
	}
	
	public interface IMapRenderer
	{
		void Render(System.Drawing.Graphics graphics, RenderContext rc);
		RenderMode RequiredRendermodes { get; }
	}

	[Unobfuscated]
	public interface IRegionSearcher
	{
		[Unobfuscated]
		RegionSearchResult GetRegions(int level, string searchstring);
		RegionSearchResult GetRegions(int level);
	}

	/// <summary>
	/// The callback is a parameterless Action, so it carries no results; they are read through
	/// GrabResults. The constraint lets each result element be tested with
	/// ISearchResult.MatchesQuery.
	/// </summary>
	[Unobfuscated]
	internal interface IAsyncSearchable<ResultElementT>
		where ResultElementT : ISearchResult
	{
		bool CanSearchEmptyString { get; }
		void BeginSearch(string query, Action callback);
		Result<ResultElementT> GrabResults();
		void AbortSearch();
		/// <summary>
		/// Obsolete here has no true argument, so using SearchDelay gives a compiler warning, not
		/// an error.
		/// </summary>
		[Obsolete("DrillDownGeocoder now starts a search immediately, as it can be terminated, rather than delaying its start")]
		int SearchDelay { get; set; }
	}

	public interface ISearchResult
	{
		bool MatchesQuery(string query);
	}
	/// <summary>
	/// HitTest returns an IMapMouseHandler for pixel (x, y) on the given map, so a handler can
	/// return itself or a different handler.
	/// </summary>
	public interface IMapMouseHandler {
		IMapMouseHandler HitTest(int x, int y, IMap aMap);
		MapMouseEventsHandler MapMouseEventsHandler { get; }
	}
	
	/// <summary>
	/// Holds one float per address part; all ten fields are 0 in a default struct.
	/// </summary>
	[JSONSerializable]
	public struct ConfidenceScores {
		[Serialize]
		public float Number;
		[Serialize]
		public float TypeBefore;
		[Serialize]
		public float Prefix;
		[Serialize]
		public float Name;
		[Serialize]
		public float Suffix;
		[Serialize]
		public float TypeAfter;
		[Serialize]
		public float City;
		[Serialize]
		public float Region;
		[Serialize]
		public float Postcode;
		[Serialize]
		public float Subregion;
	}

	
	/// <summary>
	/// C# structs use sequential layout by default, so the order of these fields fixes the memory
	/// layout; reordering or inserting a field moves every field after it.
	/// </summary>
	[Unobfuscated]
	[MakeNativeStruct("map_query_t_gen.h", "map_query_t", pack = 8, cName = "map_query_t")]
	internal struct MapQuery {
		public Rectangle query;
		public LatLon mapSize;
		public LatLon topleft;
		public LatLon topright;
		public LatLon bottomleft;
		public LatLon bottomright;
		public LatLon center;
		public LatLon topcenter;
		public LatLon bottomcenter;
		public LatLon leftcenter;
		public LatLon rightcenter;
		public double rel_proj_x;
		public double rel_proj_y;
		public double phi1;
		public double lambda0;
		public double cos_phi1;
		public double sin_phi1;
		public double easting;
		public double radius;
		public double northing;
		public double SemiMinorAxis;
		public double ScaleMultiplier;
		public double rotation;
		public IntPtr context;
		public double CosRotation;
		public double SinRotation;
		public int projected;
		public int pack;
		public int recenter_x;
		public int recenter_y;
		public int retryNegatives;
		/// <summary>
		/// An enum with the default int underlying type, so it takes 4 bytes like the int fields
		/// around it.
		/// </summary>
		public MapPerspective perspective;
		public double perspectiveAngle;
		public double perspectiveShift;
		public int bigR;
	}
	
	[MakeNativeStruct("linkExtraData.h", "LinkExtraData")]
	[JSONSerializable]
	public struct LinkExtraData {
		[Serialize] public TrafficSignalLocation TrafficSignal;
	}

	/// <summary>
	/// The fields take 2 + 2 + 4 + 4 + 4 = 16 bytes at offsets 0, 2, 4, 8 and 12, so each field
	/// already sits on its natural alignment and packing to 1 adds no padding.
	/// </summary>
	[MakeNativeStruct("majorStreet_gen.h", "major_street", pack = 1)]
	internal struct MajorStreet {
		public ushort flags;
		public ushort country;
		public uint map_name_offs;
		public uint hwy_name_offs;
		public uint num_points;
	}
	
	[MakeNativeEnum("logset_gen.h", "LogSet", "Log")]
	[Flags]
	internal enum DebugLogSet
	{
		None = 0,

		Other = 1 << 0,
		GeoCoder = 1 << 1,
		MemoryUsage = 1 << 2,
		Metrics = 1 << 3,
		Counter = 1 << 4,
		Route = 1 << 5,
		
		Renderers = 1 << 6,
		Allocators = 1 << 7,
		
		GeoStream = 1 << 8,
		Transactional = 1 << 9,
		Navigation = 1 << 10,
		Mapping = 1 << 11,
		
		/// <summary>
		/// 0xffff covers bits 0 to 15, so AllCommon includes Other through Mapping (bits 0 to 11)
		/// and four unnamed bits, but no detail flag from bit 16 up.
		/// </summary>
		AllCommon = 0xffff,

		RouteDetail = 1<<16, 
		Confidence = 1<<17,
		GeoStreamDebug = 1<<18,
		Projection = 1<<19,
		Directions = 1<<20,
		GeoCoderDetail = 1<<21,
		Repository = 1<<22,

		Interop = 1 << 28,
		LinkClassifier = 1 << 29,
		/// <summary>
		/// 0x0fffffff covers bits 0 to 27, so it includes every common and detail flag but not
		/// Interop (1 &lt;&lt; 28 = 0x10000000) or LinkClassifier (1 &lt;&lt; 29).
		/// </summary>
		AllInsane = 0x0fffffff
	}
}
