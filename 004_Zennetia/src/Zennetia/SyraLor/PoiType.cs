using Support;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Represents the unique type of a poi
    /// </summary>
    [SourceFile("dev.syralor.poitype.js", "POIType", "PoiType.cs")]
    public enum PoiType : int
    {
        /// <summary>
        /// Unused
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// A winery
        /// </summary>
        Winery = 2084,
        /// <summary>
        /// An Atm
        /// </summary>
        ATM = 3578,
        /// <summary>
        /// Train Station
        /// </summary>
        TrainStation = 4013,
        /// <summary>
        /// Commuter Rail Station
        /// </summary>
        CommuterRailStation = 4100,
        /// <summary>
        /// A bus station
        /// </summary>
        BusStation = 4170,
        /// <summary>
        /// Any point or region that is commonly referred to by a name e.g. George Bush, Town or place names
        /// </summary>
        NamedPlace = 4444,
        /// <summary>
        /// FerryTerminal
        /// </summary>
        FerryTerminal = 4482,
        /// <summary>
        /// Marina
        /// </summary>
        Marina = 4493,
        /// <summary>
        /// A public or private sport airport
        /// </summary>
        PublicSportAirport = 4580,
        /// <summary>
        /// An airport
        /// </summary>
        Airport = 4581,
        /// <summary>
        /// Business
        /// </summary>
        Business = 5000,
        /// <summary>
        /// Grocery store
        /// </summary>
        GroceryStore = 5400,
        /// <summary>
        /// Car dealer
        /// </summary>
        CarDealer = 5511,
        /// <summary>
        /// Used car dealer
        /// </summary>
        UsedCarDealer = 5512,
        /// <summary>
        /// A petrol/Fuel/Gas station
        /// </summary>
        PetrolStation = 5540,
        /// <summary>
        /// Motorcycle dealership
        /// </summary>
        MotorcycleDealership = 5571,
        /// <summary>
        /// A restaurant
        /// </summary>
        Restaurant = 5800,
        /// <summary>
        /// Nightlife
        /// </summary>
        Nightlife = 5913,
        /// <summary>
        /// Monument
        /// </summary>
        Monument = 5999,
        /// <summary>
        /// A bank
        /// </summary>
        Bank = 6000,
        /// <summary>
        /// Shopping
        /// </summary>
        Shopping = 6512,
        /// <summary>
        /// Motel
        /// </summary>
        HotelMotel = 7011,
        /// <summary>
        /// Ski resort
        /// </summary>
        SkiResort = 7012,
        /// <summary>
        /// Ski lift
        /// </summary>
        SkiLift = 7014,
        /// <summary>
        /// Tourist information
        /// </summary>
        TouristInformation = 7389,
        /// <summary>
        /// Fire station
        /// </summary>
        FireStation = 7392,
        /// <summary>
        /// Rental car
        /// </summary>
        RentalCar = 7510,
        /// <summary>
        /// Parking lot
        /// </summary>
        ParkingLot = 7520,
        /// <summary>
        /// Parking garage
        /// </summary>
        ParkingGarage = 7521,
        /// <summary>
        /// Park and ride
        /// </summary>
        ParkAndRide = 7522,
        /// <summary>
        /// Car repair
        /// </summary>
        CarRepair = 7538,
        /// <summary>
        /// A cinema
        /// </summary>
        Cinema = 7832,
        /// <summary>
        /// Rest area
        /// </summary>
        RestArea = 7897,
        /// <summary>
        /// Performing arts
        /// </summary>
        PerformingArts = 7929,
        /// <summary>
        /// Bowling center
        /// </summary>
        BowlingCenter = 7933,
        /// <summary>
        /// Sports complex
        /// </summary>
        SportsComplex = 7940,
        /// <summary>
        /// A park
        /// </summary>
        Park = 7947,
        /// <summary>
        /// Casino
        /// </summary>
        Casino = 7985,
        /// <summary>
        /// Convention center
        /// </summary>
        ConventionCenter = 7990,
        /// <summary>
        /// Golf course
        /// </summary>
        GolfCourse = 7992,
        /// <summary>
        /// Community center
        /// </summary>
        CommunityCenter = 7994,
        /// <summary>
        /// Amusement park
        /// </summary>
        AmusementPark = 7996,
        /// <summary>
        /// Sports center
        /// </summary>
        SportsCenter = 7997,
        /// <summary>
        /// Ice skating rink
        /// </summary>
        IceSkatingRink = 7998,
        /// <summary>
        /// A tourist attraction
        /// </summary>
        TouristAttraction = 7999,
        /// <summary>
        /// Hospital
        /// </summary>
        Hospitals = 8060,
        /// <summary>
        /// Higher education
        /// </summary>
        HigherEducation = 8200,
        /// <summary>
        /// Schools
        /// </summary>
        Schools = 8211,
        /// <summary>
        /// Library
        /// </summary>
        Library = 8231,
        /// <summary>
        /// A museum
        /// </summary>
        Museum = 8410,
        /// <summary>
        /// Automobile club
        /// </summary>
        AutomobileClub = 8699,
        /// <summary>
        /// City hall
        /// </summary>
        CityHall = 9121,
        /// <summary>
        /// Court house
        /// </summary>
        CourtHouse = 9211,
        /// <summary>
        /// Police station
        /// </summary>
        PoliceStation = 9221,
        /// <summary>
        /// Government offices
        /// </summary>
        GovernmentOffices = 9525,
        /// <summary>
        /// Bar
        /// </summary>
        Bar = 9532,
        /// <summary>
        /// Specialty
        /// </summary>
        Specialty = 9567,
        /// <summary>
        /// Sporting goods
        /// </summary>
        SportingGoods = 9568,
        /// <summary>
        /// Medical service
        /// </summary>
        MedicalService = 9583,
        /// <summary>
        /// Public restroom
        /// </summary>
        PublicRestroom = 9589,
        /// <summary>
        /// Residential
        /// </summary>
        Residential = 9590,
        /// <summary>
        /// Cemetery
        /// </summary>
        Cemetery = 9591,
        /// <summary>
        /// Transport service
        /// </summary>
        TransportService = 9593,
        /// <summary>
        /// Repair services
        /// </summary>
        RepairServices = 9595,
        /// <summary>
        /// Training center
        /// </summary>
        TrainingCentre = 9596,
        /// <summary>
        /// A weigh station
        /// </summary>
        WeighStation = 9710,
        /// <summary>
        /// Military base
        /// </summary>
        MilitaryBase = 9715,
        /// <summary>
        /// A tollbooth
        /// </summary>
        Tollbooth = 9717,
        /// <summary>
        /// Animal park
        /// </summary>
        AnimalPark = 9718,
        /// <summary>
        /// A named intersection(not officially)
        /// </summary>
        NamedIntersection = 9730,
        /// <summary>
        /// A church
        /// </summary>
        Church = 9992,
        /// <summary>
        /// Business service
        /// </summary>
        BusinessService = 9994,
        /// <summary>
        /// Book store
        /// </summary>
        BookStore = 9995,
        /// <summary>
        /// Coffee shop
        /// </summary>
        CoffeeShop = 9996,
        /// <summary>
        /// A pharmacy
        /// </summary>
        Pharmacy = 9997,
        /// <summary>
        /// A border crossing
        /// </summary>
        BorderCrossing = 9999,
        /// <summary>
        /// British rail
        /// </summary>
        BritishRail = 10001,
        /// <summary>
        /// London underground
        /// </summary>
        LondonUnderground = 10002,
        /// <summary>
        /// Truck stop
        /// </summary>
        TruckStop = 20000,
        /// <summary>
        /// Truck dealer
        /// </summary>
        TruckDealer = 20001,
        /// <summary>
        /// Toll
        /// </summary>
        Toll = 20002,
        /// <summary>
        /// Laundry
        /// </summary>
        Laundry = 20003,
        /// <summary>
        /// Post office
        /// </summary>
        PostOffice = 20005,
        /// <summary>
        /// Entry point
        /// </summary>
        EntryPoint = 20006,
        /// <summary>
        /// Cultural center
        /// </summary>
        CulturalCenter = 20007,
        /// <summary>
        /// Fire aid post
        /// </summary>
        FireAidPost = 20009,
        /// <summary>
        /// Department store
        /// </summary>
        DepartmentStore = 20011,
        /// <summary>
        /// Travel agency
        /// </summary>
        TravelAgency = 20012,
        /// <summary>
        /// Public phone
        /// </summary>
        PublicPhone = 20013,
        /// <summary>
        /// Warehouse
        /// </summary>
        Warehouse = 20014,
        /// <summary>
        /// A zoo
        /// </summary>
        Zoo = 20015,
        /// <summary>
        /// Scenic panorama view
        /// </summary>
        ScenicPanoramaView = 20016,
        /// <summary>
        /// Swimming pool
        /// </summary>
        SwimmingPool = 20017,
        /// <summary>
        /// Transport company
        /// </summary>
        TransportCompany = 20018,
        /// <summary>
        /// Cargo centre
        /// </summary>
        CargoCentre = 20023,
        /// <summary>
        /// Car shipping terminal
        /// </summary>
        CarShippingTerminal = 20024,
        /// <summary>
        /// Airline access
        /// </summary>
        AirlineAccess = 20025,
        /// <summary>
        /// A campground for tents
        /// </summary>
        Campground = 20026,
        /// <summary>
        /// A campground for caravans
        /// </summary>
        CaravanSite = 20027,
        /// <summary>
        /// Coach and lorry parking
        /// </summary>
        CoachandLorryParking = 20028,
        /// <summary>
        /// Customs
        /// </summary>
        Customs = 20029,
        /// <summary>
        /// Embassy
        /// </summary>
        Embassy = 20030,
        /// <summary>
        /// Government office
        /// </summary>
        GovernmentOffice = 20031,
        /// <summary>
        /// Road side diner
        /// </summary>
        RoadSideDiner = 20032,
        /// <summary>
        /// Stadium
        /// </summary>
        Stadium = 20033,
        /// <summary>
        /// Toll plaza
        /// </summary>
        TollPlaza = 20034,
        /// <summary>
        /// City centre
        /// </summary>
        CityCentre = 20035,
        /// <summary>
        /// Kindergarten
        /// </summary>
        Kindergarten = 20036,
        /// <summary>
        /// Emergency Call Station
        /// </summary>
        EmergencyCallStation = 20037,
        /// <summary>
        /// Emergency Medical Service
        /// </summary>
        EmergencyMedicalService = 20038,
        /// <summary>
        /// Fire Brigade
        /// </summary>
        FireBrigade = 20039,
        /// <summary>
        /// Free port
        /// </summary>
        Freeport = 20040,
        /// <summary>
        /// Brunnel(tunnel/bridge/etc)
        /// </summary>
        Brunnel = 20042,
        /// <summary>
        /// Centre Point of Feature
        /// </summary>
        CentrePointofFeature = 20043,
        /// <summary>
        /// Freeway exit access
        /// </summary>
        FreewayExitAccess = 20044,
        /// <summary>
        /// Road node
        /// </summary>
        RoadNode = 20045,
        /// <summary>
        /// Water centre line junction
        /// </summary>
        WaterCentreLineJunction = 20046,
        /// <summary>
        /// Railway node
        /// </summary>
        RailwayNode = 20047,
        /// <summary>
        /// Company
        /// </summary>
        Company = 20048,
        /// <summary>
        /// Hippodrome
        /// </summary>
        Hippodrome = 20051,
        /// <summary>
        /// Beach
        /// </summary>
        Beach = 20052,
        /// <summary>
        /// Drive-through bottle shop
        /// </summary>
        DrivethroughBottleShop = 20053,
        /// <summary>
        /// Restaurant area
        /// </summary>
        RestaurantArea = 20054,
        /// <summary>
        /// Shop
        /// </summary>
        Shop = 20056,
        /// <summary>
        /// Park and recreation
        /// </summary>
        ParkandRecreation = 20057,
        /// <summary>
        /// Court
        /// </summary>
        Court = 20058,
        /// <summary>
        /// Moutain peak
        /// </summary>
        MoutainPeak = 20059,
        /// <summary>
        /// Opera
        /// </summary>
        Opera = 20060,
        /// <summary>
        /// Concert hall
        /// </summary>
        ConcertHall = 20061,
        /// <summary>
        /// Bovag Garage
        /// </summary>
        BovagGarage = 20062,
        /// <summary>
        /// Tennis court
        /// </summary>
        TennisCourt = 20063,
        /// <summary>
        /// Skating rink
        /// </summary>
        SkatingRink = 20064,
        /// <summary>
        /// Water sport facility(surf board rental)
        /// </summary>
        WaterSport = 20065,
        /// <summary>
        /// Music center
        /// </summary>
        MusicCentre = 20066,
        /// <summary>
        /// Doctor
        /// </summary>
        Doctor = 20067,
        /// <summary>
        /// Dentist
        /// </summary>
        Dentist = 20068,
        /// <summary>
        /// Veterinarian
        /// </summary>
        Veterinarian = 20069,
        /// <summary>
        /// Café/Pub
        /// </summary>
        CafePub = 20070,
        /// <summary>
        /// Convention centre
        /// </summary>
        ConventionCentre = 20071,
        /// <summary>
        /// Leisure center
        /// </summary>
        LeisureCenter = 20072,
        /// <summary>
        /// Yacht harbour/Basin
        /// </summary>
        YachtBasin = 20074,
        /// <summary>
        /// Condominium
        /// </summary>
        Condominium = 20075,
        /// <summary>
        /// Comercial Building
        /// </summary>
        CommercialBuilding = 20076,
        /// <summary>
        /// Industrial Building
        /// </summary>
        IndustrialBuilding = 20077,
        /// <summary>
        /// General POI(contains name and others)
        /// </summary>
        GeneralPOI = 20079,
        /// <summary>
        /// Break-down service
        /// </summary>
        BreakDownService = 20080,
        /// <summary>
        /// Vehicle equipment provider(accessories e.g. vehical mats)
        /// </summary>
        VehicleEquipmentProvider = 20081,
        /// <summary>
        /// Industrial area
        /// </summary>
        IndustrialArea = 20082,
        /// <summary>
        /// Industrial harbor area
        /// </summary>
        IndustrialHarborArea = 20083,
        /// <summary>
        /// Entertainment
        /// </summary>
        Entertainment = 20084,
        /// <summary>
        /// Abbey
        /// </summary>
        Abbey = 20085,
        /// <summary>
        /// Art Center
        /// </summary>
        ArtCenter = 20087,
        /// <summary>
        /// Building footprint point
        /// </summary>
        BuildingFootprintPoint = 20088,
        /// <summary>
        /// Castle
        /// </summary>
        Castle = 20089,
        /// <summary>
        /// Factory ground(phillips)
        /// </summary>
        FactoryGroundPhilips = 20092,
        /// <summary>
        /// Fortress
        /// </summary>
        Fortress = 20093,
        /// <summary>
        /// Holiday area
        /// </summary>
        HolidayArea = 20096,
        /// <summary>
        /// Lighthouse
        /// </summary>
        Lighthouse = 20098,
        /// <summary>
        /// National cemetery
        /// </summary>
        NationalCemetery = 20099,
        /// <summary>
        /// Monastery
        /// </summary>
        Monastery = 20100,
        /// <summary>
        /// Natural reserve
        /// </summary>
        NaturalReserve = 20102,
        /// <summary>
        /// Prison
        /// </summary>
        Prison = 20103,
        /// <summary>
        /// Rocks
        /// </summary>
        Rocks = 20105,
        /// <summary>
        /// Sports hall
        /// </summary>
        SportsHall = 20106,
        /// <summary>
        /// State police office
        /// </summary>
        StatePoliceOffice = 20107,
        /// <summary>
        /// Walking area
        /// </summary>
        WalkingArea = 20108,
        /// <summary>
        /// Water mill
        /// </summary>
        WaterMill = 20109,
        /// <summary>
        /// Windmill
        /// </summary>
        Windmill = 20110,
        /// <summary>
        /// Rent a car parking
        /// </summary>
        Rentacarparking = 20112,
        /// <summary>
        /// Car racetrack
        /// </summary>
        CarRacetrack = 20113,
        /// <summary>
        /// Toilet/Public amenities
        /// </summary>
        ToiletPublicAmenities = 20114,
        /// <summary>
        /// Traffic control camera
        /// </summary>
        TrafficControlCameraLocation = 20115,
        /// <summary>
        /// Boat launching ramp
        /// </summary>
        BoatLaunchingRamp = 20116,
        /// <summary>
        /// Mountain pass
        /// </summary>
        MountainPass = 20117,
        /// <summary>
        /// Playground
        /// </summary>
        Playground = 20118,
        /// <summary>
        /// Clubs / Associations
        /// </summary>
        ClubsAssociations = 20119,
        /// <summary>
        /// Professional services
        /// </summary>
        ProfessionalServices = 20120,
        /// <summary>
        /// Retail Outlet
        /// </summary>
        RetailOutlet = 20121,
        /// <summary>
        /// Traffic light
        /// </summary>
        TrafficLight = 20122,
        /// <summary>
        /// Public transport stop
        /// </summary>
        PublicTransportStop = 20123,
        /// <summary>
        /// Auto dealership(Used cars)
        /// </summary>
        AutoDealershipUsedCars = 20124,
        /// <summary>
        /// BAR or PUB
        /// </summary>
        BarorPub = 20125,
        /// <summary>
        /// Clothing store
        /// </summary>
        ClothingStore = 20126,
        /// <summary>
        /// Consumer electronics store
        /// </summary>
        ConsumerElectronicsStore = 20127,
        /// <summary>
        /// Convenience store
        /// </summary>
        ConvenienceStore = 20128,
        /// <summary>
        /// Hamlet
        /// </summary>
        Hamlet = 20129,
        /// <summary>
        /// Highway exit
        /// </summary>
        HighwayExit = 20130,
        /// <summary>
        /// Home improvement/hardware store
        /// </summary>
        HomeImprovementandHardwareStore = 20131,
        /// <summary>
        /// Home specialty store
        /// </summary>
        HomeSpecialtyStore = 20132,
        /// <summary>
        /// Industrial zone
        /// </summary>
        IndustrialZone = 20133,
        /// <summary>
        /// Office supply/Services store
        /// </summary>
        OfficeSupplyServicesStore = 20135,
        /// <summary>
        /// Other accommodation
        /// </summary>
        OtherAccommodation = 20136,
        /// <summary>
        /// Specialty store
        /// </summary>
        SpecialtyStore = 20137,
        /// <summary>
        /// Sporting goods store
        /// </summary>
        SportingGoodsStore = 20138,
        /// <summary>
        /// County council
        /// </summary>
        CountyCouncil = 20139
    }

}
