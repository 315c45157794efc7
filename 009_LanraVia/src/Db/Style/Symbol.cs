/*
 * Describes one symbol by a short id, a trimmed display name, a resource key and two optional
 * alternative names. A static matcher tests a style string against these.
 */
using System;
using System.Linq;

namespace LanraVia.Db.Style
{
  public class Symbol
  {
    /// <summary>
    /// Tries the resource, both alternative names and the display name in turn. Failing those, a
    /// path such as "icons/g16a_bank.png" matches the resource g16a_bank by its file name without
    /// extension; that Contains pre-check is case-sensitive.
    /// </summary>
    public static bool Match_00(Symbol symbol, string markstyle_symbol)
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



    public short Id { get; set; }
    public string Name { get; set; }
    public string Resource { get; set; }
    public string AltName1 { get; set; }
    public string AltName2 { get; set; }

    public Symbol(short id, string name, string resource = "", string alternativenme1 = "", string alternativenme2 = "")
    {
      Id = id; ;
      Name = name.Trim();
      Resource = resource;
      AltName1 = alternativenme1;
      AltName2 = alternativenme2;
    }
  }
}
