/*
 * Builds the symbol list lazily from embedded manifest resources whose names contain the
 * subclass's ResourceId, sorted by name. Each name is split on dots: parts 6 and 7 form the
 * display name, and parts 4 to 7 form the resource id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanraVia.Db.Style
{
  internal class OsmSymbolSet : SymbolSet
  {
    public override EnumsConsts.eDatatypes SuitableForDatatypes { get; } = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.RouteWP;
    private List<Symbol> _symbols = new List<Symbol>();
    public override List<Symbol> Symbols
    {
      get
      {
        // If no resource matches, the list stays empty and Create runs again on every access.
        if (_symbols.Count == 0)
        {
          Create();
        }
        return _symbols;
      }
    }
    private void Create()
    {
      var assembly = GetType().GetTypeInfo().Assembly;
      var resources = assembly.GetManifestResourceNames().Where(n => n.Contains(ResourceId)).OrderBy(n => n);
      foreach (var res in resources)
      {
        var parts = res.Split('.');
        // A matching resource name needs at least eight dot-separated parts; a shorter one throws
        // IndexOutOfRangeException.
        var name = parts[6].ToProperCase(true) + " " + parts[7].ToProperCase(true);
        var resourceId = string.Join(".", parts[4], parts[5], parts[6], parts[7]);
        var symbol = new Symbol(0, name, resourceId);
        _symbols.Add(symbol);
      }
    }
  }
}
