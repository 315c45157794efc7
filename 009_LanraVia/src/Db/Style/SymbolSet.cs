/*
 * Base for collections of symbols that translate between a style's symbol string, a symbol id and
 * a display name. Subclasses supply the list and its metadata by overriding the virtual
 * properties.
 */
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LanraVia.Db.Style
{
  public class SymbolSet
  {
    public virtual string ResourceId { get; }

    public virtual string Name { get; }

    public virtual EnumsConsts.eDatatypes SuitableForDatatypes { get; }

    public virtual List<Symbol> Symbols { get; }

    public virtual bool HasOptions { get; }

    public virtual void Refresh() { }



    public short MarkstyleToId(string symbol)
    {
      var s = Symbols.Find(s => s.Resource.EqualCaseInvariant(symbol));
      // A resource that is not in the list maps to the fixed id 36.
      return s == null ? (short)36 : s.Id;
    }


    public string IdToMarkstyle(short id)
    {
      var s = Symbols.Find(s => s.Id == id);
      return s == null ? string.Empty : s.Resource;
    }


    public string MarkstyleToName(string symbol)
    {
      if (string.IsNullOrEmpty(symbol))
        return string.Empty;
      // Uses MatchWithSymbol, so an alternative name, the display name or a file path ending in
      // the resource also match, not only the exact resource. The first matching entry wins.
      var s = Symbols.Find(s => MatchWithSymbol(s, symbol));
      return s == null ? string.Empty : s.Name;
    }


    public string NameToMarkstyle(string name)
    {
      var s = Symbols.Find(s => MatchWithSymbol(s, name));
      return s == null ? string.Empty : s.Resource;
    }

    public IEnumerable<Waypoint> ToWps()
    {
      // Produces one sample waypoint per symbol, named after the symbol and styled with its
      // resource.
      return Symbols.Select(s => new Waypoint() { Name = s.Name, Symbol = s.Resource, Size1 = 100 });
    }

    /// <summary>
    /// Runs the same checks as Symbol.Match_00 but is virtual, so a set can change the rules used
    /// by MarkstyleToName and NameToMarkstyle.
    /// </summary>
    public virtual bool MatchWithSymbol(Symbol symbol, string markstyle_symbol)
    {
      if (string.IsNullOrEmpty(symbol?.Resource) || string.IsNullOrEmpty(markstyle_symbol))
        return false;

      if (symbol.Resource.EqualCaseInvariant(markstyle_symbol))
        return true;
      if (symbol.AltName1.EqualCaseInvariant(markstyle_symbol))
        return true;
      if (symbol.AltName2.EqualCaseInvariant(markstyle_symbol))
        return true;
      if (symbol.Name.EqualCaseInvariant(markstyle_symbol))
        return true;
      if (markstyle_symbol.Contains(symbol.Resource))
      {
        var name = System.IO.Path.GetFileNameWithoutExtension(markstyle_symbol);
        return symbol.Resource.EqualCaseInvariant(name);
      }

      return false;
    }

  }


}
