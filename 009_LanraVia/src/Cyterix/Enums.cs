/*
 * Shared vocabulary for vector-map rendering and point-of-interest grouping. It holds a contract
 * for labelled, styled map items, a sequential POI group enum, an older bit-flag version of the
 * same groups, and a text alignment choice. The `System` import supplies the `[Flags]` attribute
 * used on the older enum.
 */
using System;

namespace LanraVia.Cyterix
{
    /// <summary>
    /// Flags is a bit sum of the render options listed below. For example, shield text plus bold is
    /// 2 + 0x10 = 0x12.
    /// </summary>
    public interface IVectorMapItem
    {
        long Id { get; set; }
        string Label { get; set; }
        //Renderitem flags: mo_Shieldtext = 2, mo_Halotext = 4, mo_Italic = 8,mo_Bold = 0x10, mo_HasBitmap = 0x20
        int Flags { get; set; }
        int StyleId { get; set; }
    }

    /// <summary>
    /// Members take consecutive values from 0, so None is 0, All is 1, AllOthers is 2 and Camping
    /// is 3. In PoiGroup_old, Camping is 1 &lt;&lt; 2 = 4, so a stored number of one enum cannot
    /// simply be cast to the other.
    /// </summary>
    public enum PoiGroup
    {
        None,
        All,
        AllOthers,
        Camping,
        Accommodation,
        EatingDrinking,
        Health,
        Money,
        PublicTransport,
        Shopping,
        Toilet,
        Parking,
        Police,
        E_Charging,
        Natural,
        Amenity,
        Leisure,
        Tourism,
        Historic,
        Religion,
        Military,
        Petrol,
        Places,
        Activity,
        Attraction,
        CivilInfrastructure,
        CommercialIndustrial,
        RoadMarker,
        ScenicRoutes,
        FoodDrink,
        AutoServices,
        EmergencyServices,
        Entertainment,
        Lodging,
        LandMark,
        TouristInformation,
        LodgingInfrastructure,
        ProtectedAreas,
        Services,
        SpecialistServices,
    }

    /// <summary>
    /// Several names share one value: AutoServices and EmergencyServices equal FoodDrink,
    /// Entertainment equals AllOthers, TouristInformation equals Camping, and LodgingInfrastructure
    /// equals Accommodation. HasFlag and ToString cannot tell these names apart. Lodging and None
    /// are both 0, so HasFlag with either returns true for every value.
    /// </summary>
    [Flags]
    public enum PoiGroup_old
    {
        None = 0,
        All = 1 << 30,
        AllOthers = 1 << 31,
        Camping = 1 << 2,
        Accommodation = 1 << 3,
        EatingDrinking = 1 << 4,
        Health = 1 << 5,
        Money = 1 << 6,
        PublicTransport = 1 << 7,
        Shopping = 1 << 8,
        Toilet = 1 << 9,
        Parking = 1 << 10,
        Police = 1 << 11,
        E_Charging = 1 << 12,
        Natural = 1 << 13,
        Amenity = 1 << 14,
        Leisure = 1 << 15,
        Tourism = 1 << 16,
        Historic = 1 << 17,
        Religion = 1 << 18,
        Military = 1 << 20,
        Petrol = 1 << 21,
        Places = 1 << 22,
        Activity = 1 << 23,
        CivilInfrastructure = 1 << 24,
        CommercialIndustrial = 1 << 25,
        RoadMarker = 1 << 26,
        ScenicRoutes = 1 << 27,
        FoodDrink = 1 << 28,
        AutoServices = 1 << 28, // alt FoodDrink
        EmergencyServices = 1 << 28, // alt FoodDrink
        Entertainment = unchecked(1 << 31), //opt AllOhters

        Lodging = 0, // Unbenutzt alle Items belegt
        LandMark = 1 << 1, //USED in: Camping
        TouristInformation = 1 << 2, //USED in: Camping
        LodgingInfrastructure = 1 << 3, //USED in: Camping
    }

    /// <summary>
    /// Center is the first member, so it is the value of an unassigned TextAlign field.
    /// </summary>
    public enum TextAlign { Center, Left, Right }

}
