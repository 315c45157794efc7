/*
 * Names the OSM classic variant and selects resources containing "classic.big.".
 */
namespace LanraVia.Db.Style
{
  internal class OsmClassicBigSymbolSet : OsmSymbolSet
  {
    public override string Name { get; } = "OSM classic";
    public override string ResourceId { get; } = "classic.big.";
  }
}
