/*
 * Names the OSM filled variant and selects resources containing "square.big.".
 */
namespace LanraVia.Db.Style
{
  internal class OsmSquareBigSymbolSet : OsmSymbolSet
  {
    public override string Name { get; } = "OSM filled";
    public override string ResourceId { get; } = "square.big.";
  }
}
