/*
 * Lists the kinds of condition a ConditionBlock can hold, ranging from access, day and
 * vehicle-type conditions to dimension, axle, trailer, weight and load limits.
 */
namespace Zennetia.SyraLor.Routing
{
  public enum ConstraintBlockType
  {
    /// <summary>
    /// Every member takes an implicit value in sequence, starting with None at 0. Inserting or
    /// reordering entries renumbers all later members, and ConditionBlock stores this type as its
    /// block kind.
    /// </summary>
    None, DateMod, Restricted, MultiLink, KeyAccess, 
    VehicleType, DayMask,
    GrossWeight_kg, WeightPerAxle_kg, TandemAxleWeight_kg, TridemAxleWeight_kg, UnladenWeight_kg, 
    Length_cm, ExtremeAxleLength_cm, TrailerLength_cm, TractorLength_cm, KingpinToLastAxle_cm, KingpinToMiddleOfLastTandem_cm, KingpinToEnd_cm, 
    Width_cm, Height_cm, 
    NumberOfAxles, NumberOfAxlesOnTrailers, NumberOfWheels, NumberOfTrailers,
    ATrainConverter, BTrainConverter, CTrainConverter,
    Hazmat_1_kg, Hazmat_2_kg, Hazmat_3_kg, Hazmat_4_kg, Hazmat_5_kg, Hazmat_6_kg, Hazmat_7_kg, Hazmat_8_kg, Hazmat_9_kg, Hazmat_I_kg,
    Hazmat_kg, 
    GoodsHarmfulToWater_kg, Agriculture_kg, Coal_kg, BuildingMaterial_kg, SanitaryWaste_kg, SandOrGravel_kg, Commodity_kg, NaturalResource_kg,
    NumberOfAxlesUpTo, PreferredRoute, NumberOfAxlesOnTrailersGTE, TrailerLengthLTE_cm, CustomRoutingAccessKey, NumberOfTrailersMax
  }
}
