/*
 * Turns mark styles into bitmaps of a caller-chosen type, with drawing, recoloring, merging and
 * decoding supplied as delegates. GetBitmap builds a cache key for a style. It renders route,
 * track and symbol-less drawing styles directly. For everything else it runs LoadBitmap, which
 * tries embedded resources, inline base64, a renamed resource, files, symbol sets and the render
 * theme in turn before a not-found icon, then recolors the result. Web URL symbols are fetched in
 * the background and the style's Symbol is rewritten to base64, so the image appears on a later
 * call.
 */
using LanraVia.Files;
using LanraVia.Cyterix;
using System;
using LanraVia.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Threading.Tasks;

namespace LanraVia.Db.Style
{
    public class MarkStyleFactory<TBitmap>
    {
        // platform specific
        private ObjectCache<string, TBitmap> _bitmapCache;
        private Func<object, string, int, TBitmap> _loadBitmapFunc;
        private Func<TBitmap, int, int?, TBitmap> _changeColorsFunc;
        private Func<TBitmap, TBitmap, TBitmap> _mergeIconOnImageFunc;
        private Func<RenderThemeEx> _getRenderThemeFunc;
        private Func<IMarkStyle, int, TBitmap> _renderStyleFunc;
        private IFileOperations _fileOperations;
        private string _symbolPath;

        /// <summary>
        /// Resource name lists are read once here, from the assembly of this instance's runtime
        /// type, so lookups only ever see that assembly's resources.
        /// </summary>
        public MarkStyleFactory(Func<object, string, int, TBitmap> loadbitmapfunc, Func<TBitmap, int, int?, TBitmap> changecolorsfunc, Func<TBitmap, TBitmap, TBitmap> mergefunc, Func<IMarkStyle, int, TBitmap> renderstylefunc, Func<RenderThemeEx> getrenderthemefunc, IFileOperations fileoperations, string symbolpath)
        {
            _bitmapCache = new ObjectCache<string, TBitmap>();
            _loadBitmapFunc = loadbitmapfunc;
            _changeColorsFunc = changecolorsfunc;
            _mergeIconOnImageFunc = mergefunc;
            _getRenderThemeFunc = getrenderthemefunc;
            _renderStyleFunc = renderstylefunc;
            _fileOperations = fileoperations;
            _symbolPath = symbolpath;


            _assembly = System.Reflection.IntrospectionExtensions.GetTypeInfo(this.GetType()).Assembly;

            // Names are split by extension so that TryLoadBitmapResource can search PNG resources
            // before SVG ones.
            _resourcesPng = _assembly.GetManifestResourceNames().Where((n) => n.EndsWith(".png")).ToList();
            _resourcesIco = _assembly.GetManifestResourceNames().Where((n) => n.EndsWith(".ico")).ToList();
            _resourcesSvg = _assembly.GetManifestResourceNames().Where((n) => n.EndsWith(".svg")).ToList();
        }

        // loading bitmaps from resource work similar for Win32 and Android
        private List<string> _resourcesPng;
        private List<string> _resourcesIco;
        private List<string> _resourcesSvg;
        private Assembly _assembly;

        /// <summary>
        /// Reads the first PNG resource whose name ContainsCaseInvariant accepts for the symbol.
        /// </summary>
        public byte[] GetBitmapBytesResource(string symbolname)
        {
            return HelperX.ReadImageFromResource(_resourcesPng.Find((r) => r.ContainsCaseInvariant(symbolname)), _assembly);
        }

        public TBitmap GetBitmap(string symbolname, float override_sizepixel = 0)
        {
            // Wraps the bare symbol name in a MarkStyle, so the same cache and loader chain apply.
            return GetBitmap(new MarkStyle(symbolname), override_sizepixel);

        }

        public TBitmap GetBitmap(IMarkStyle style, float override_sizepixel = 0)
        {
            if (style == null)
                return default(TBitmap);

            // An empty symbol is filled in on the passed style itself by SetDefaultStyle, before
            // the cache key is built.
            if (string.IsNullOrEmpty(style.Symbol))
                style.SetDefaultStyle();
            else if (style.Symbol.IsWebUrl())
            {
                // The download is not awaited: this call returns the default bitmap, and once the
                // task has rewritten style.Symbol to base64, a later call with the same style
                // loads it through TryLoadBitmap64.
                Task.Run(async () =>
                {
                    await LoadWebIconAsBase64(style);
                });
                return default(TBitmap);
            }
            var datatype = DbHelper.Datatype(style as IMark);

            // Combines the style's string form, the requested size and the datatype; with an
            // override of 0 for a waypoint style, the key ends in "_0_Waypoint", and the same
            // style at another size gets its own entry.
            string cachekey = style.GetStyleToString() + "_" + override_sizepixel.ToString() + "_" + datatype.ToString();

            if (!_bitmapCache.ContainsKey(cachekey))
            {
                TBitmap bitmap;

                // Routes, tracks and drawing entities without a symbol are drawn by
                // _renderStyleFunc at the override size or 16 pixels, and this branch does no
                // recoloring.
                if (datatype == EnumsConsts.eDatatypes.Route || datatype == EnumsConsts.eDatatypes.Track || (datatype == EnumsConsts.eDatatypes.DrawingEntity && string.IsNullOrEmpty(style.Symbol)))
                { // no icon given --> render symbol
                    var size = (override_sizepixel > 0 ? override_sizepixel : 16);
                    bitmap = _renderStyleFunc.Invoke(style, (int)size);
                }
                else
                {
                    // A positive override wins, zero converts the style's Size1 with
                    // StyleSizeToSymbolPixel, and a negative override is passed through unchanged.
                    var size = (override_sizepixel > 0 ? override_sizepixel : (override_sizepixel == 0 ? style.Size1.StyleSizeToSymbolPixel() : override_sizepixel));

                    bitmap = LoadBitmap(style, (int)size);

                    // Recoloring is skipped when the style sets UseBitmapColors; otherwise the
                    // inner color becomes 0, and the outer color null, whenever the style does not
                    // render them.
                    if (HelperX.IsFlagNotSet(style.Flagstyle, (int)EnumsConsts.eFlagsStyle.UseBitmapColors)) // not resize flag
                    {
                        int color1 = style.RenderInnerColor() ? style.Color1 : 0;
                        int? color2 = style.RenderOuterColor() ? style.Color2 : null;
                        bitmap = _changeColorsFunc.Invoke(bitmap, color1, color2);
                    }
                }
                // Whatever LoadBitmap produced is stored under the key, so the next request with
                // the same key skips loading.
                _bitmapCache.AddItem(cachekey, bitmap);
            }

            return _bitmapCache[cachekey];
        }

        public TBitmap MergeIconOnImage(TBitmap image, TBitmap icon)
        {
            return _mergeIconOnImageFunc.Invoke(image, icon);
        }

        /// <summary>
        /// Builds "cursor_&lt;name&gt;.ico" and returns a manifest stream for the first ICO
        /// resource ContainsCaseInvariant accepts, or null. The stream is handed to the caller
        /// undisposed.
        /// </summary>
        public Stream GetCursorIconStream(string cursorname)
        {
            const string RESOURCENAME_CURSOR = "cursor_{0}.ico";

            string cursorfullname = string.Format(RESOURCENAME_CURSOR, cursorname);
            string ressource = _resourcesIco.Find((r) => r.ContainsCaseInvariant(cursorfullname));
            if (ressource != null)
                return _assembly.GetManifestResourceStream(ressource);
            return null;
        }

        /// <summary>
        /// The first loader that succeeds wins, so a symbol matching an embedded resource name
        /// never reaches the file, symbol-set or render-theme steps.
        /// </summary>
        private TBitmap LoadBitmap(IMarkStyle style, int size)
        {
            TBitmap icon = default(TBitmap);
            var symbol = style.Symbol ?? "";


            if (TryLoadBitmapResource(symbol, size, out icon)) return icon;
            if (TryLoadBitmap64(symbol, size, out icon)) return icon;
            if (TryFindReplaceIcon(symbol, size, out icon)) return icon;
            if (TryLoadBitmapFile(symbol, size, out icon)) return icon;
            if (TryLoadFromSymbolSets(symbol, size, out icon)) return icon;
            if (TryLoadFromRendertheme(style, size, out icon)) return icon;

            // TryNotFound always reports success: it loads a circle resource for route waypoints
            // and the not-found resource otherwise, and the icon stays default if that resource is
            // missing.
            TryNotFound(style, size, out icon);
            return icon;
        }

        private bool TryNotFound(IMarkStyle style, int size, out TBitmap icon)
        {
            if (style as IMark is RouteWaypoint)
                TryLoadBitmapResource("g16a_circle", size, out icon);
            else
                TryLoadBitmapResource("iconnotfound", size, out icon);
            return true;
        }

        private bool TryLoadBitmapFile(string name, int size, out TBitmap icon)
        {
            icon = default(TBitmap);
            // The symbol is resolved through Rootfolder.ToRealPath before the existence check. The
            // stream is closed as soon as _loadBitmapFunc returns, so the loader must read it
            // fully inside that call.
            var realpath = Rootfolder.ToRealPath(name);
            if (_fileOperations.FileExists(realpath))
            {
                using (var st = _fileOperations.OpenRead(realpath))
                    icon = _loadBitmapFunc.Invoke(st, realpath, size);
            }
            return icon != null;
        }
        private bool TryFindReplaceIcon(string name, int size, out TBitmap icon)
        {
            // Rewrites the name before retrying it as a resource: "g16_flag.gif" becomes
            // "g16a_flag.png", and "x.png.png" loses its last four characters.
            if (name.EndsWith(".gif"))
                name = name.Replace(".gif", ".png");
            else if (name.EndsWith(".png.png"))
                name = name.Substring(0, name.Length - 4);
            if (name.Contains("g16_"))
                name = name.Replace("g16_", "g16a_");

            if (TryLoadBitmapResource(name, size, out icon)) return true;
            return false;
        }

        private bool TryLoadFromSymbolSets(string markstyle_symbol, int size, out TBitmap icon)
        {
            SymbolSet symbolset;
            Symbol symbol;
            // Resolves the mark symbol to a Symbol in the first matching set and loads that
            // symbol's Resource as an embedded resource.
            if (TryFindSymbolSet(markstyle_symbol, out symbolset, out symbol))
            {
                return TryLoadBitmapResource(symbol.Resource, size, out icon);
            }
            else
            {
                icon = default(TBitmap);
                return false;
            }
        }

        private bool TryLoadFromRendertheme(IMarkStyle style, int size, out TBitmap icon)
        {
            icon = default(TBitmap);
            var symbol = style.Symbol;
            if (symbol == null)
                return false;
            // Only symbols containing '=' are treated as render-theme references; a missing theme
            // also ends this step.
            if (!symbol.Contains("="))
                return false;
            var rtheme = _getRenderThemeFunc.Invoke();
            if (rtheme == null)
                return false;

            // Overwrites the style's Symbol with the base64 image and sets bit 1 of Flagstyle on
            // the style itself, so later loads of this style find a base64 symbol.
            style.Symbol = rtheme.MapsforgeLoadImageBase64(symbol);
            style.Flagstyle |= 1;
            return TryLoadBitmap64(style.Symbol, size, out icon);// no resize
        }

        /// <summary>
        /// Searches PNG resources before SVG ones. With no match, a name containing g16_ or g16a_
        /// is retried with g22_ in its place. Exceptions from the stream or the loader are
        /// swallowed and end as false.
        /// </summary>
        private bool TryLoadBitmapResource(string name, int size, out TBitmap icon)
        {
            icon = default(TBitmap);
            try
            {
                var resource_png = _resourcesPng.Find((r) => r.ContainsCaseInvariant(name));
                if (resource_png != null)
                {
                    using (var stream = _assembly.GetManifestResourceStream(resource_png))
                        icon = _loadBitmapFunc.Invoke(stream, "png", size);
                    return icon != null;
                }
                var resource_svg = _resourcesSvg.Find((r) => r.ContainsCaseInvariant(name));
                if (resource_svg != null)
                {
                    using (var stream = _assembly.GetManifestResourceStream(resource_svg))
                        icon = _loadBitmapFunc.Invoke(stream, "svg", size);
                    return icon != null;
                }

                // no resource found, next try...		
                if (name.ContainsCaseInvariant("g16_")) // try g22 resources
                    return TryLoadBitmapResource(name.Replace("g16_", "g22_"), size, out icon);
                else if (name.ContainsCaseInvariant("g16a_")) // try g22 resources
                    return TryLoadBitmapResource(name.Replace("g16a_", "g22_"), size, out icon);
            }
            catch (Exception)
            {
            }
            return icon != null;
        }

        private bool TryLoadBitmap64(string name, int size, out TBitmap icon)
        {
            icon = default(TBitmap);
            try
            {
                if (name.IsBase64())
                {
                    var imgdata = name.ArrayFromBase64String();

                    // Only SVG data gets an explicit format hint; any other image passes an empty
                    // extension, and the loader must detect the format itself.
                    var ext = imgdata.IsSvg() ? "svg" : "";
                    using (var ms = new MemoryStream(imgdata))
                        icon = _loadBitmapFunc.Invoke(ms, ext, size);
                }
            }
            catch (Exception)
            {
            }
            return icon != null;
        }



        /// <summary>
        /// Static, so downloaded icons are shared by every factory instance and kept per URL as
        /// base64.
        /// </summary>
        private static ObjectCache<string, string> _webIconCache = new ObjectCache<string, string>();

        public static async Task LoadWebIconAsBase64(IMarkStyle style)
        {
            try
            {
                string url = style.Symbol;
                // A failed download adds nothing, so the style keeps its URL and the next
                // GetBitmap call starts another download.
                if (!_webIconCache.ContainsKey(url))
                {
                    if (!url.IsWebUrl())
                        return;
                    var result = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.image);
                    if (result.IsOk)
                        _webIconCache.AddItem(url, result.ResultAsBytes.ArrayToBase64String());
                }
                if (_webIconCache.ContainsKey(url))
                {
                    style.Symbol = _webIconCache.GetItem(url);
                }
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged to whoever awaits the task.
                throw;
            }
        }




        private List<SymbolSet> _symbolSets = null;
        public List<SymbolSet> SymbolSets
        {
            get
            {
                // Built on first access. Order matters because TryFindSymbolSet returns the first
                // set that matches, so the folder set at _symbolPath is consulted last.
                if (_symbolSets == null)
                {
                    _symbolSets = new List<SymbolSet> { new StandardSymbolSet(), new GarminSymbolSet(), new OsmSquareBigSymbolSet(), new OsmClassicBigSymbolSet(), new FolderSymbolSet(_symbolPath) };
                }
                return _symbolSets;
            }
        }
        public SymbolSet GarminSymbolSet
        {
            // Looks the set up by Name and returns null if no set carries that name.
            get { return SymbolSets.Find((s) => s.Name == "Garmin"); }

        }

        /// <summary>
        /// Returns "&lt;set&gt;, &lt;symbol&gt;" for a symbol-set match. Otherwise it returns the
        /// input itself when a file exists at exactly that path, without the Rootfolder.ToRealPath
        /// mapping TryLoadBitmapFile uses, or else the input followed by the localized not-found
        /// text. Empty or null input gives an empty string.
        /// </summary>
        public string FindSymbolFullName(string markstyle_symbol)
        {
            if (string.IsNullOrEmpty(markstyle_symbol))
                return "";
            SymbolSet symbolset;
            Symbol symbol;
            if (TryFindSymbolSet(markstyle_symbol, out symbolset, out symbol))
            {
                return symbolset.Name + ", " + symbol.Name;
            }
            if (_fileOperations.FileExists(markstyle_symbol))
                return markstyle_symbol;

            return markstyle_symbol + " " + AppResources.TextNotFound;
        }

        /// <summary>
        /// Both out values are null when the symbol is empty or no set matches.
        /// </summary>
        public bool TryFindSymbolSet(string markstyle_symbol, out SymbolSet symbolset, out Symbol symbol)
        {
            if (!string.IsNullOrEmpty(markstyle_symbol))
                foreach (var set in SymbolSets)
                {
                    var syms = FindInSet(set, markstyle_symbol);
                    if (syms != null)
                    {
                        symbolset = set;
                        symbol = syms;
                        return true;
                    }
                }
            symbolset = null;
            symbol = null;
            return false;
        }

        private Symbol FindInSet(SymbolSet symbolset, string markstyle_symbol)
        {
            // The set's own MatchWithSymbol decides what counts as a match; the first accepted
            // symbol in list order is returned.
            return symbolset.Symbols.Find((s) => symbolset.MatchWithSymbol(s, markstyle_symbol));
        }

    }
}
