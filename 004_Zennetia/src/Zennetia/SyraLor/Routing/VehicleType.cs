using System;

namespace Zennetia.SyraLor.Routing
{

  ///<summary>Vehicle Types.</summary>
  [Flags]
  public enum VehicleType
  {
    /// <summary>
    /// Zero matches any vehicle, yet HasFlag(Default) is always true, so test it by equality.
    /// </summary>
    Default = 0,///<summary>Match any.</summary>
    Auto = 1<<0,///<summary>Match 'Auto'.</summary>
    Bus = 1<<1,///<summary>Match 'Buss'.</summary>
    Taxi = 1<<2,///<summary>Match 'Taxi'.</summary>
    CarPool = 1<<3,///<summary>Match 'Car Pool'.</summary>
    Pedestrian = 1<<4,///<summary>Match 'Pedestrian'.</summary> 
    /// <summary>
    /// Bits 5 to 7 are unused, which keeps Emergency and the truck bits equal to those in
    /// ConstrainedVehicle.
    /// </summary>
    Emergency = 1<<8,///<summary>Match 'Emergency'.</summary>
    StraightTruck = 1<<9,///<summary>Match 'Straight Truck'.</summary>
    TractorSemiTrailer = 1<<10,///<summary>Match 'Tractor Semi Trailer'.</summary>
    StandardDouble = 1<<11,///<summary>Match 'Standard Double'.</summary>
    IntermediateDouble = 1<<12,///<summary>Match 'Intermediate Double'.</summary>
    LongDouble = 1<<13,///<summary>Match 'Long Double'.</summary>
    Triple = 1<<14,///<summary>Match 'Triple'.</summary>
    OtherLCV = 1<<15,///<summary>Match 'Other LCV'.</summary>
    /// <summary>
    /// Unknown is outside All and AllButEmergency.
    /// </summary>
    Unknown = 1<<16,///<summary>Match 'Unknown'.</summary>
    Truck = StraightTruck | TractorSemiTrailer | StandardDouble | Triple | LongDouble | IntermediateDouble | OtherLCV,///<summary>Match 'Truck'.</summary>
    /// <summary>
    /// Pedestrian and Unknown are left out of All.
    /// </summary>
    All=Auto|Bus|Taxi|CarPool|Truck|Emergency, ///<summary>Match all vehicles except pedestrians.</summary>
    AllButEmergency = Truck|Auto|Bus|Taxi|CarPool ///<summary>Match all vehicles except emergency vehicles.</summary>
  }
}
