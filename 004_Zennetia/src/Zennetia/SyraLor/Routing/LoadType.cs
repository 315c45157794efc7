/*
 * Load categories that put a group in the high byte and a subtype in the low byte.
 */
using System;
namespace Zennetia.SyraLor.Routing
{
  [Flags]
  public enum LoadType
  {
    None = 0x00,
    Hazardous = 0x100,
    Agricultural = 0x200,
    BuildingMaterials = 0x300,
    NaturalResource = 0x400,

    AllHazmat = 0x100,
    Hazmat_1 = 0x101,
    Hazmat_2 = 0x102,
    Hazmat_3 = 0x103,
    Hazmat_4 = 0x104,
    Hazmat_5 = 0x105,
    Hazmat_6 = 0x106,
    Hazmat_7 = 0x107,
    Hazmat_8 = 0x108,
    Hazmat_9 = 0x109,
    Hazmat_I = 0x10A,
    SanitaryWaste = 0x10B,
    GoodsHarmfulToWater = 0x10C,

    /// <summary>
    /// For example, Coal is 0x401: the natural-resource group 0x400 plus subtype 1.
    /// </summary>
    Coal = 0x0401,
    Forestry = 0x0402,
    Sand = 0x0403,
    Gravel = 0x0404
  }
}
