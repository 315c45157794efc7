/*
 * Lists the symbol image files found anywhere under a folder as a symbol set and caches that list
 * until it is refreshed. The constructor keeps the folder as given and uses its full path as the
 * set's name. Symbols scans the folder tree once for each symbol file extension, sorts the paths,
 * and turns each path into a Symbol. The Symbol's name is the file name without its extension, and
 * its path is converted with Rootfolder.ToQvmPath.
 */
using LanraVia.Db.Style;
using LanraVia.Files;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LanraVia.Db.Style
{
    public class FolderSymbolSet : SymbolSet
    {
        string _name;
        string _folder;
        List<Symbol> _symbols;

        public override EnumsConsts.eDatatypes SuitableForDatatypes { get; } = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.RouteWP | EnumsConsts.eDatatypes.DrawingEntity;

        public FolderSymbolSet(string folder) // real folder (not text file)
        {
            _folder = folder;
            _name = Path.GetFullPath(folder);
        }

        public override bool HasOptions => true;

        public override string Name => _name;

        public override string ResourceId { get; }

        public override void Refresh()
        {
            // Clearing the cache and then reading Symbols rescans the folder right away, so a
            // missing folder throws here rather than on a later read.
            _symbols = null;
            var x = Symbols;
        }

        public override List<Symbol> Symbols
        {
            get
            {
                if (_symbols == null)
                {
                    var list = new List<string>();

                    foreach (var ext in Filetypes.DialogExtensions(Subtype.Symbol))
                    {
                        var filenames = Directory.GetFiles(_folder, "*" + ext, SearchOption.AllDirectories);
                        list.AddRange(filenames);
                    }

                    // Sorting the full paths groups files by subfolder and puts them in the same
                    // order on every scan.
                    list.Sort();

                    _symbols = list.Select(f => new Symbol(0, Path.GetFileNameWithoutExtension(f), Rootfolder.ToQvmPath(f), "", "")).ToList();
                }

                return _symbols;
            }
        }
    }
}
