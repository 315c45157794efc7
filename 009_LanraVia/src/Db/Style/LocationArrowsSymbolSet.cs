/*
 * Five arrow symbols offered only for GPS devices. Every entry has code 0, so the code does not
 * tell them apart; each resource string begins with the set's arrow64_ prefix.
 */
using System.Collections.Generic;

namespace LanraVia.Db.Style
{
  public class LocationArrowsSymbolSet : SymbolSet
  {
    public override string Name { get; } = "Location Arrows";
    public override string ResourceId { get; } = "arrow64_";
    public override EnumsConsts.eDatatypes SuitableForDatatypes { get; } = EnumsConsts.eDatatypes.GpsDevice;
    public override List<Symbol> Symbols { get; } = new List<Symbol>()
    {
      new Symbol(0, "Arrow Black White", "arrow64_black_white" ),
      new Symbol(0, "Arrow Orange", "arrow64_orange" ),
      new Symbol(0, "Arrow Red White ", "arrow64_red_white" ),
      new Symbol(0, "Tip Orange", "arrow64_tip_orange" ),
      new Symbol(0, "Tip Red White", "arrow64_tip_red_white" ),
    };
  }
}
