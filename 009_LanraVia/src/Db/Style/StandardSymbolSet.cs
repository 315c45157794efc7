/*
 * Fixed symbol set offered for waypoints and route waypoints, listing each symbol's display name
 * and resource. Every entry has Id 0. As a result, MarkstyleToId returns 0 for any symbol found by
 * resource, and IdToMarkstyle(0) returns the first entry's resource, g16a_airport.
 */
using System.Collections.Generic;

namespace LanraVia.Db.Style
{
  class StandardSymbolSet : SymbolSet
  {
    public override string Name { get; } = "Standard";

    public override string ResourceId { get; } = "g16a_";
    public override EnumsConsts.eDatatypes SuitableForDatatypes { get; } = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.RouteWP;

    /// <summary>
    /// Names are padded here but trimmed by the Symbol constructor, so "Airport       " is stored
    /// as "Airport". Order matters for lookups: Arrow64 reuses g16a_arrow2, so
    /// MarkstyleToName("g16a_arrow2") finds Arrow2 first, and Arrow64 is matched only by its own
    /// name.
    /// </summary>
    public override List<Symbol> Symbols { get; } = new List<Symbol>()
    {
      { new Symbol(0, "Airport       ",  "g16a_airport") },
      { new Symbol(0, "Anchor        ",  "g16a_anchor") },
      { new Symbol(0, "Arrow2        ",  "g16a_arrow2") },
      { new Symbol(0, "Arrow64       ",  "g16a_arrow2") },
      { new Symbol(0, "Bank          ",  "g16a_bank") },
      { new Symbol(0, "Bar           ",  "g16a_bar") },
      { new Symbol(0, "Beach         ",  "g16a_beach") },
      { new Symbol(0, "Bridge        ",  "g16a_bridge") },
      { new Symbol(0, "Building      ",  "g16a_building") },
      { new Symbol(0, "Campground    ",  "g16a_campground") },
      { new Symbol(0, "Cemetery      ",  "g16a_cemetery") },
      { new Symbol(0, "Church        ",  "g16a_church") },
      { new Symbol(0, "Circle        ",  "g16a_circle") },
      { new Symbol(0, "Fishingarea   ",  "g16a_fishingarea") },
      { new Symbol(0, "Flag          ",  "g16a_flag") },
      { new Symbol(0, "Fuel          ",  "g16a_fuel") },
      { new Symbol(0, "Geocache      ",  "g16a_geocache") },
      { new Symbol(0, "Geocachefound ",  "g16a_geocachefound") },
      { new Symbol(0, "Lodging       ",  "g16a_lodging") },
      { new Symbol(0, "Movietheater  ",  "g16a_movietheater") },
      { new Symbol(0, "Parking       ",  "g16a_parking") },
      { new Symbol(0, "Residence     ",  "g16a_residence") },
      { new Symbol(0, "Restaurant    ",  "g16a_restaurant") },
      { new Symbol(0, "Shipwreck     ",  "g16a_shipwreck") },
      { new Symbol(0, "Shopping      ",  "g16a_shopping") },
      { new Symbol(0, "Skull         ",  "g16a_skull") },
      { new Symbol(0, "Square        ",  "g16a_square") },
      { new Symbol(0, "Stadium       ",  "g16a_stadium") },
      { new Symbol(0, "Tower         ",  "g16a_tower") },
      { new Symbol(0, "Tunnel        ",  "g16a_tunnel") },
      { new Symbol(0, "Zoo           ",  "g16a_zoo") },
      { new Symbol(0, "Default Way",    "osm16_way") },
      { new Symbol(0, "Default Node",   "osm16_node") },
      { new Symbol(0, "TF Hotel",       "TF_Icon_22px") },
      { new Symbol(0, "Flag, green" ,   "fahne_gruen") },
      { new Symbol(0, "Flag, blue",     "fahne_blau") },
      { new Symbol(0, "Flag, dest",     "fahne_ziel") }
    };
  }
}
