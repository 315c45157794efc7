using System;

namespace Zennetia.SyraLor.Routing
{
  /// <summary>
  /// Bitwise flags indicating the permitted and expected actors on a segment. Works like the mask in the VehicleType enum, except that flags match across access path types (Auto->Driveway) and across vehicle hierarchies (no gross weight & brakes on a truck's Auto access path).
  /// </summary>
  [Flags()]
  public enum ConstrainedVehicle
  {
    /// <summary>
    /// Zero matches no actor. Bit 0x0020 is skipped and ThruTraff takes 0x0040, so values here do
    /// not line up with VehicleType past Pedestrian.
    /// </summary>
    None,
    Auto = 0x0001,
    Bus = 0x0002,
    Taxi = 0x0004,
    CarPool = 0x0008,
    Pedestrian = 0x0010,
    ThruTraff = 0x0040,
    Emergency = 0x0100,
    StraightTruck = 0x0200,
    TractorSemiTrailer = 0x0400,
    StandardDouble = 0x0800,
    IntermediateDouble = 0x1000,
    LongDouble = 0x2000,
    Triple = 0x4000,
    OtherLCV = 0x8000,
    /// <summary>
    /// Trailer is not part of Truck, so a Truck mask never matches a trailer-only flag.
    /// </summary>
    Trailer = 0x10000,
    /// <summary>
    ///  Convenience value matching the mask in VehicleType.Truck.
    /// </summary>
    Truck = StraightTruck | TractorSemiTrailer | StandardDouble | IntermediateDouble | LongDouble | Triple | OtherLCV,
    };
}
