/*
 * Turns a Mapsforge XML render theme into lists of SingleStyle entries for map items.
 * SetRenderTheme deserialises the XML into the rendertheme rule tree, and ComputeDraworders stamps
 * each line and area instruction with a draw order. When a style is requested, GetStyleFromRules
 * tests the style's tag string against the rule tree through CollectAllRenderInstructions,
 * MatchAll and MatchContains. It then turns each matched instruction into a SingleStyle, using the
 * colour, size, dash and image helpers. Results are kept in _renderStyles by style id or in
 * _mapsforgeStyleCache by tag string. On the writing side, the second constructor and Save gather
 * the theme's icons and hand theme and icons to VectorMap.
 */
using LanraVia.Cyterix.Xml.MapsForge;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LanraVia.Cyterix
{
    public class RenderThemeEx
	{
		#region variables and constructors
		/// <summary>
		/// Theme record (name, XML, serialised icons) built by the writing constructor and stored
		/// by Save.
		/// </summary>
		private RenderTheme _renderThemeDb;
      private rendertheme _renderThemeMapsforge;
      /// <summary>
      /// Icon bytes keyed by the src text used in the theme; when this is null, ToImage asks
      /// _readIconFunc instead.
      /// </summary>
      private Dictionary<string, byte[]> _icons;
      private byte[] _defaultImage;
      private Func<string, byte[]> _readIconFunc;
      private List<string> _mapsforgeAllKeys;
      /// <summary>
      /// Styles built by MapsforgeGetStyle, keyed only by the tag string; created on first use and
      /// not cleared by SetRenderTheme.
      /// </summary>
      private Dictionary<string, Style> _mapsforgeStyleCache;
      /// <summary>
      /// Styles keyed by style id; supplied ids start with tags only, and GetStyleRender fills
      /// their SingleStyle lists on demand.
      /// </summary>
      private Dictionary<int, Style> _renderStyles { get; set; }

      private int black = HelperX.Rgb2Color(0, 0, 0);
      private int white = HelperX.Rgb2Color(255, 255, 255);

      /// <summary>
      /// Holds _readIconFunc results by src; it is only consulted when _icons is null.
      /// </summary>
      private ObjectCache<string, byte[]> _imageCache = new ObjectCache<string, byte[]>();


      /// <summary>
      /// The two built-in line styles are registered first, then one tag-only style per supplied
      /// id; an id already present, including the built-in ones, keeps its first entry, so
      /// duplicates are skipped rather than thrown.
      /// </summary>
      public RenderThemeEx(IEnumerable<StyleTags> styletags)
		{
			_renderStyles = new Dictionary<int, Style>();
			AddLineStyle(new StyleTags { Id = Style.STYLEID_BOUNDINGBOX, Tags = "map_boundingbox" }, HelperX.Rgb2Color(0, 255, 0), 1, 0); // 100001 == DIM_STYLEID_BOUNDINGBOX
			AddLineStyle(new StyleTags { Id = Style.STYLEID_SELECTED, Tags = "selected" }, HelperX.Argb2Color(128, 0, 0, 255), 15, Style.DRAWORDER_SELECTED); // 100002 == DIM_STYLEID_SELECTED
			_defaultImage = HelperX.ReadImageFromResource("LanraVia.Cyterix.default_undefined.png");
			foreach (var styletag in styletags)
			{
				if (!_renderStyles.ContainsKey(styletag.Id))
				{
					_renderStyles.Add(styletag.Id, new Style { Tags = styletag });
				}
			}
		}

      public string Name { get; private set; }

      /// <summary>
      /// Draw orders are computed before any style is rebuilt, because GetStyleFromRules copies
      /// each instruction's Draworder into the SingleStyle it creates.
      /// </summary>
      public void SetRenderTheme(RenderTheme rendertheme, Func<string, byte[]> readiconfunc = null)
		{
			if (rendertheme == null)
				return;

			Name = rendertheme.Name;
         _renderThemeMapsforge = HelperX.DeserialiseXmlString<rendertheme>(rendertheme.Xml, out var exc);
			_icons = HelperX.DeserialiseJsonBinary<Dictionary<string, byte[]>>(rendertheme.Icons);
			_readIconFunc = readiconfunc;
			var draworder = 0;
			ComputeDraworders(_renderThemeMapsforge.rule, ref draworder);
			// Clears cached styles except ids from STYLEID_UNKNOWN up to below
			// STYLEID_SIMPLIFIED_FIRST, so the bounding-box (100001) and selection (100002) styles
			// from the constructor survive; cleared styles are rebuilt from the new theme on next
			// request.
			foreach (var ob in _renderStyles)
			{
				if (ob.Key < Style.STYLEID_UNKNOWN || ob.Key >= Style.STYLEID_SIMPLIFIED_FIRST)
				{
					ob.Value.Reset();
				}
			}
			// The background is only replaced when the theme names one; otherwise the previous
			// BackColor stays.
			if (!string.IsNullOrEmpty(_renderThemeMapsforge.mapbackground))
				BackColor = ToIntARGB(_renderThemeMapsforge.mapbackground);
			OverlayRenderAreas = _renderThemeMapsforge.qvrendermode.ContainsCaseInvariant("overlayrenderall");
		}

		public int? BackColor { get; set; }
		public bool OverlayRenderAreas { get; set; }

		/// <summary>
		/// Only Poi items yield an icon; GetStyleRender may fill the node entries first, and the
		/// image of the first POI entry is returned, or null.
		/// </summary>
		public byte[] GetStyleIconPoi(IVectorMapItem item)
		{
			if (item is Poi poi)
			{
				var style = GetStyleRender(item);
				var ss = style.Styles.Where(s => s.IsPoi).FirstOrDefault();
				return ss?.Image;
			}
			return null;
		}

		/// <summary>
		/// Exact lookup by src key; a missing key gives the default pair, whose value is null.
		/// </summary>
		public byte[] GetStyleIconPoi(string iconname)
		{
			var icon_kv = _icons.Where(i => i.Key == iconname);
			if (icon_kv == null)
				return null;
			var icon = icon_kv.FirstOrDefault();
			return icon.Value;
		}

      /// <summary>
      /// Returns a new style with fixed values (red, size 5, draw order 100) whatever keyvalue is.
      /// </summary>
      public SingleStyle GetStyleMapsforge(string keyvalue)
      {
         var style = new SingleStyle
         {
            Color = HelperX.Rgb2Color(255, 0, 0),
            Size = 5f,
            Flagstyle = 0,
            Draworder = 100
         };
         return style;
      }

      /// <summary>
      /// Fills way and node entries for every id-keyed style at once rather than on demand.
      /// </summary>
      private void ReadAllStyles()
      {
         foreach (var style in _renderStyles.Values)
         {
            GetStyleFromRules(style, "way");
            GetStyleFromRules(style, "node");
         }
      }

      /// <summary>
      /// Resolves an item's style and fills it on first use for the item's kind; an id missing from
      /// _renderStyles returns the STYLEID_UNKNOWN entry as it is.
      /// </summary>
      public Style GetStyleRender(IVectorMapItem item)
		{
			if (!_renderStyles.ContainsKey(item.StyleId))
				return _renderStyles[Style.STYLEID_UNKNOWN];

			var style = _renderStyles[item.StyleId];
			// Line and Poi are tested with is, so subtypes count; the Tile branch below needs the
			// exact type.
			if (item is Line _)
			{
				if (!style.HasWayStyles)
				{
					GetStyleFromRules(style, "way");
					// No rule matched, so a thin black dashed fallback at DRAWORDER_LINES*10 is
					// added and the line still draws.
					if (!style.HasWayStyles)
					{
                  style.AddStyle(new SingleStyle
                  {
							Flagstyle = 0,
							Color = black,
							Size = 1f,
							Draworder = Style.DRAWORDER_LINES * 10,
							Dashes = new[] { 1, 1 }
						}, "way");
                  // Set after AddStyle, because AddStyle resets Unknown to false.
                  style.Unknown = true;
					}
				}
			}
         else if (item is Poi _)
         {
            if (!style.HasNodeStyles)
            {
               GetStyleFromRules(style, "node");
               // Fallback POI: the default image as an icon entry plus a caption-style entry
               // (Flagstyle 2).
               if (!style.HasNodeStyles)
               {
                  style.AddStyle(new SingleStyle
                  {
                     Flagstyle = 3,
                     Draworder = Style.DRAWORDER_POIS,
                     Image = _defaultImage,
                     ImageSrc = "defaultimage"
                  }, "node");
                  style.AddStyle(new SingleStyle
                  {
                     Flagstyle = 2,
                     Draworder = 29990,
                     Size = 10f,
                     Color = black
                  }, "node");
                  style.Unknown = true;
               }
            }
         }
         else if (item.GetType() == typeof(Tile))
         {
            // Tile styles come from no rule; one entry with Flagstyle 20 at the lowest draw order
            // is added once.
            if (!style.HasTileStyles)
            {
					style.AddStyle(new SingleStyle
					{
						Flagstyle = 20,
						Draworder = Style.DRAWORDER_TILES,
					}, "tile");
				}
         }
         return style;
      }

      public Style GetStyleRender_old(IVectorMapItem item)
      {
			if (!_renderStyles.ContainsKey(item.StyleId))
			{
				return _renderStyles[Style.STYLEID_UNKNOWN];
			}
			return _renderStyles[item.StyleId];
		}
		#endregion

		/// <summary>
		/// Built once from the current rule tree on first read; SetRenderTheme does not reset it.
		/// </summary>
		public List<string> MapsforgeAllKeys
      {
         get
         {
            if (_mapsforgeAllKeys == null)
            {
               _mapsforgeAllKeys = new List<string>();
               CollectAllKeys(_mapsforgeAllKeys, _renderThemeMapsforge.rule);
            }
            return _mapsforgeAllKeys;
         }
      }

      /// <summary>
      /// Returns null for empty input. The cache key is the tag string alone, so once a style is
      /// built for "way", a later "node" request with the same tags gets that way-built style.
      /// </summary>
      public Style MapsforgeGetStyle(string keyvalues, string way_or_node)
		{
			if (string.IsNullOrEmpty(keyvalues))
				return null;
			if (_mapsforgeStyleCache == null)
				_mapsforgeStyleCache = new Dictionary<string, Style>();
			if (!_mapsforgeStyleCache.ContainsKey(keyvalues))
			{
				var style = new Style { Tags = new StyleTags { Tags = keyvalues } };
				GetStyleFromRules(style, way_or_node);
				_mapsforgeStyleCache.Add(keyvalues, style);
			}
			return _mapsforgeStyleCache[keyvalues];
		}

		/// <summary>
		/// Returns the first POI image for the tags as Base64, or null when there is none or any
		/// step throws.
		/// </summary>
		public string MapsforgeLoadImageBase64(string keyvalues)
		{
			try
			{
				var pois = MapsforgeGetStyle(keyvalues, "node").Styles;
				var poi = pois?.Where(s => s.IsPoi).FirstOrDefault();
				var imgraw = poi?.Image;
				if (imgraw != null)
				{
					return imgraw.ArrayToBase64String();
				}
			}
			catch (Exception)
			{ }

			return null;
		}

      /// <summary>
      /// The tag string is parsed, the matching instructions are collected with their rule's zoom
      /// range, and each instruction type maps to a Flagstyle: 0 line, 11 area outline, 1 area
      /// fill, 3 icon, 4 path text, 2 caption.
      /// </summary>
      private void GetStyleFromRules(Style styles, string way_or_node)
      {
         // For land polygons, line instructions and area strokes are skipped, so only area fills
         // and area images remain.
         var islanpolygon = styles.Tags.Tags.Contains("land-polygons");
         var ris = new List<Tuple<object, byte, byte>>();
         var tagsList = new TagsList(styles.Tags.Tags);
         CollectAllRenderInstructions(ris, way_or_node, tagsList, _renderThemeMapsforge.rule);
         // Lines are lifted per OSM layer, e.g. layer=2 adds 200 to a line's draw order; area draw
         // orders are not shifted.
         var draworder_bylayer = tagsList.GetValueInt("layer") * Style.DRAWORDER_LAYER_OFFSET;
         foreach (var ri in ris)
         {
            var minzoom = (float)ri.Item2;
            var maxzoom = (float)ri.Item3;
            // A zero upper zoom means no limit and becomes 32, so zoom-min 14 with no zoom-max
            // gives the range 14 to 32.
            if (maxzoom == 0)
               maxzoom = 32;
            var instruction = ri.Item1;
            if (instruction.GetType() == typeof(renderthemeRuleLine) && !islanpolygon)
            {
               var inst = instruction as renderthemeRuleLine;
               // An image-textured line takes precedence; a stroke colour is used only when no src
               // is set.
               if (!string.IsNullOrEmpty(inst.src))
               {
						styles.AddStyle(new SingleStyle
						{
							ImageSrc = inst.src,
							Image = ToImage(inst.src),
							Size = ToSize(inst.strokewidth),
							Flagstyle = 0,
							Draworder = inst.Draworder + draworder_bylayer,
							MinZoom = minzoom,
							MaxZoom = maxzoom
						}, way_or_node);
				}
               else if (!string.IsNullOrEmpty(inst.stroke))
               {
						// When the theme name contains easyroutes, grade1 tracks get no dash
						// pattern and draw solid.
						styles.AddStyle(new SingleStyle
						{
							Color = ToIntARGB(inst.stroke),
							Size = ToSize(inst.strokewidth),
							Dashes =Name.ContainsCaseInvariant("easyroutes") && styles.Tags.Tags.ContainsCaseInvariant("highway=track, tracktype=grade1")? null: ToDashes(inst.strokedasharray),
							Linecap = ToLinecap(inst.strokelinecap),
							Flagstyle = 0,
							Draworder = inst.Draworder + draworder_bylayer,
							MinZoom = minzoom,
							MaxZoom = maxzoom
						}, way_or_node);
				}
            }
            else if (instruction.GetType() == typeof(renderthemeRuleLineSymbol))
            {
               var inst = instruction as renderthemeRuleLineSymbol;
					if (!string.IsNullOrEmpty(inst.src))
					{
						// Line symbols get the fixed order DRAWORDER_LINES*3-1, which is 29999,
						// just below the labels band.
						styles.AddStyle(new SingleStyle
						{
							ImageSrc = inst.src,
							Image = ToImage(inst.src),
							Flagstyle = 0,
							Draworder = Style.DRAWORDER_LINES * 3 - 1,
							MinZoom = minzoom,
							MaxZoom = maxzoom
						}, way_or_node);
					}
            }
            else if (instruction.GetType() == typeof(renderthemeRuleArea))
            {
               var inst = instruction as renderthemeRuleArea;
               // Area outlines use the stroke colour at the area's own draw order, without the
               // layer offset.
               if (inst.stroke != null && !islanpolygon)
               {
						styles.AddStyle(new SingleStyle
						{
							Color = ToIntARGB(inst.stroke),
							Size = ToSize(inst.strokewidth),
							Flagstyle = 11,
							Draworder = inst.Draworder,
							MinZoom = minzoom,
							MaxZoom = maxzoom
						}, way_or_node);
				}
               // A fill colour wins over src, so an area that has both draws only the fill.
               if (inst.fill != null)
               {
						styles.AddStyle(new SingleStyle
						{
							Color = ToIntARGB(inst.fill),
							Size = 1f,
							Flagstyle = 1,
							Draworder = inst.Draworder,
							MinZoom = minzoom,
							MaxZoom = maxzoom
						}, way_or_node);
				}
               else if (!string.IsNullOrEmpty(inst.src))
               {
						styles.AddStyle(new SingleStyle
						{
							ImageSrc = inst.src,
							Image = ToImage(inst.src),
							Size = 1f,
							Flagstyle = 1,
							Draworder = inst.Draworder,
							MinZoom = minzoom,
							MaxZoom = maxzoom
						}, way_or_node);
				}
            }
            else if (instruction.GetType() == typeof(renderthemeRuleSymbol))
            {
               var inst = instruction as renderthemeRuleSymbol;
               if (!string.IsNullOrEmpty(inst.src))
               {
                  var src = inst.src;
						// The placeholder icon_tag_value takes the icon file name from the item's
						// own icon tag.
						if (src == "icon_tag_value")
							src = tagsList.GetValueString("icon");
						// Icon size is the larger of the symbol's height and width.
						styles.AddStyle(new SingleStyle
						{
							ImageSrc = src,
							Image = ToImage(src),
							Size = (float)Math.Max(inst.symbolheight, inst.symbolwidth),
							Flagstyle = 3,
							Draworder = Style.DRAWORDER_POIS,
							MinZoom = minzoom,
							MaxZoom = maxzoom
						}, way_or_node);
					}
            }
            else if (instruction.GetType() == typeof(renderthemeRulePathText))
            {
               var inst = instruction as renderthemeRulePathText;
					// A path text with no fill and a 0.9 #3a3836 stroke becomes a #3a3836 fill
					// with a white halo; the change is written into the shared instruction, so
					// later calls see a fill and skip this branch.
					if (inst.fill == null && inst.stroke == "#3a3836" && (float)inst.strokewidth == .9f)
					{
						// exception
						inst.fill = "#3a3836";
						inst.stroke = "#ffffff";
					}
					styles.AddStyle(new SingleStyle
					{
						Size = (float)inst.fontsize,
						Color = ToIntARGB(inst.fill),
						Bold = inst.fontstyle == "bold",
						Size2 = (float)inst.strokewidth,
						Color2 = ToIntARGB(inst.stroke),
						Flagstyle = 4,
						Draworder = Style.DRAWORDER_LABELS,
						MinZoom = minzoom,
						MaxZoom = maxzoom,
						K = inst.k
					}, way_or_node);
				}
            else if (instruction is renderthemeRuleCaption[])
            {
               var insts = instruction as renderthemeRuleCaption[];
               foreach (var inst in insts)
               {
						var style = new SingleStyle
						{
							ImageSrc = inst.src,
							Image = ToImage(inst.src),
							Dy = (int)inst.dy,
							Size = (float)inst.fontsize,
							Color = ToIntARGB(inst.fill),
							Bold = inst.fontstyle == "bold",
							Size2 = (float)inst.strokewidth,
							Color2 = ToIntARGB(inst.stroke),
							Flagstyle = 2,
							MinZoom = minzoom,
							MaxZoom = maxzoom,
							K = inst.k
						};
						// Captions with an icon draw as shields at 35000, while text captions go
						// below the labels band by their font size: size 12 gives 29988, so bigger
						// text gets a lower order.
						style.Draworder = style.Image == null ? Style.DRAWORDER_LABELS - (int) inst.fontsize : Style.DRAWORDER_SHIELDS;
						styles.AddStyle(style, way_or_node);
					}
            }
         }
         // Runs after all entries are added, because FixQvWp only acts when exactly one entry
         // exists.
         styles.FixQvWp();
      }

      /// <summary>
      /// Gathers each distinct key named in the rule tree, depth first; a pipe list such as
      /// amenity|shop adds each key once, and the wildcard * is skipped.
      /// </summary>
      private void CollectAllKeys(List<string> keys, renderthemeRule[] rules)
      {
         foreach (var rule in rules)
         {
            if (!string.IsNullOrEmpty(rule.k) && (rule.k != "*"))
            {
               var ms = rule.k.Split('|');
               foreach (var m in ms)
               {
                  if (!keys.Contains(m))
                     keys.Add(m);
               }
            }
            if (rule.rule != null)
               CollectAllKeys(keys, rule.rule);
         }
      }

		/// <summary>
		/// Walks the rule tree depth first and appends each instruction of a matching rule with
		/// that rule's zoom range. Child rules are visited only when the parent matches, and rules
		/// with closed=yes add nothing and hide their children. Any exception ends the walk,
		/// keeping what was gathered so far.
		/// </summary>
		private void CollectAllRenderInstructions(List<Tuple<object, byte, byte>> ris, string e, TagsList tagslist, renderthemeRule[] rules)
		{
			try
			{
				foreach (var rule in rules)
				{
					if (MatchAll(rule, e, tagslist))
					{
						if (string.IsNullOrEmpty(rule.closed) || rule.closed != "yes")
						{ // With closed = "no" I test a way (closed way/area)
							if (rule.line != null)
							{
								foreach (var l in rule.line)
									ris.Add(Tuple.Create<object, byte, byte>(l, rule.zoommin, rule.zoommax));
							}

							if (rule.area != null)
							{
								foreach (var a in rule.area)
									ris.Add(Tuple.Create<object, byte, byte>(a, rule.zoommin, rule.zoommax));
							}

							if (rule.pathText != null)
								ris.Add(Tuple.Create<object, byte, byte>(rule.pathText, rule.zoommin, rule.zoommax));

							if (rule.caption != null)
								ris.Add(Tuple.Create<object, byte, byte>(rule.caption, rule.zoommin, rule.zoommax));

							if (rule.symbol != null)
								ris.Add(Tuple.Create<object, byte, byte>(rule.symbol, rule.zoommin, rule.zoommax));

							if (rule.lineSymbol != null)
								ris.Add(Tuple.Create<object, byte, byte>(rule.lineSymbol, rule.zoommin, rule.zoommax));

							// This is not supported by mapsforge (28.3.2019)
							// Bus stops have both tags: qvprefsobject=bikestation and amenity=bus_stop
							// If the renderrule for qvprefsobject is not switched off all bus stops will render as bike stations
							// Only for renderthememapsforge.xml
							if (rule.k.StartsWith("qv")) // all rules with qvprefsob*,qvwp etc
								return;

							if (rule.rule != null)
								CollectAllRenderInstructions(ris, e, tagslist, rule.rule);

						}
					}
				}
			}
			catch (Exception)
			{
			}
		}


		/// <summary>
		/// A rule matches when its element is any or equals the requested kind, and at least one
		/// tag pair satisfies both its key and value patterns.
		/// </summary>
		private bool MatchAll(renderthemeRule rule, string e, TagsList tagslist)
		{
			if (rule.e != "any" && rule.e != e)
				return false;
			// A value pattern containing ~ also matches when the rule's key is absent from the
			// tags.
			if (rule.v.Contains("~"))
			{
				if (!tagslist.AllKeyValues.Contains(rule.k))
					return true;
			}
			for (var tl_idx = 0; tl_idx < tagslist.Count; tl_idx++)
			{
				var n_matches = MatchContains(rule.k, tagslist.K[tl_idx]) && MatchContains(rule.v, tagslist.V[tl_idx]);
				if (n_matches)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Patterns: * matches anything; !a|b matches values other than a and b; a trailing * is a
		/// prefix test, so motorway* matches motorway_link; otherwise the pipe list is an exact
		/// match on any alternative.
		/// </summary>
		private bool MatchContains(string values, string v)
		{
			if (values == "*")
				return true;
			if (values.StartsWith("!"))
			{
				var ms_n = values.Substring(1).Split('|');
				// The "!" is dropped first, so "!a|b" excludes both a and b.
				var contains_n = ms_n.Contains(v);
				return !contains_n;
			}
			if (values.EndsWith("*"))
			{
				// Replace removes every *, not only the trailing one.
				return v.StartsWith(values.Replace("*", ""));
			}
			var ms = values.Split('|');  // for delimited tags (highway=ddd|fff) either of them
			return ms.Contains(v);
		}

		/// <summary>
		/// A string of 8 or more characters counts as ARGB; shorter ones get full alpha, so #ff0000
		/// gives 0xFFFF0000. Null or empty gives 0, which is fully transparent.
		/// </summary>
		private int ToIntARGB(string hex)
		{
			if (string.IsNullOrEmpty(hex))
				return 0;
			var v = Convert.ToInt32(hex.Replace("#", ""), 16);
			if (hex.Length >= 8)
				return v; // argb
						  // else rgb
			return v | (255 << 24);
		}

		/// <summary>
		/// A missing or unknown linecap falls back to round (1).
		/// </summary>
		private int ToLinecap(string linecap)
		{
			switch (linecap)
			{
				case "square": return 2;
				case "round": return 1;
				case "butt": return 0;
				default: break;
			}
			return 1;
		}

		/// <summary>
		/// An entry that fails to parse or is 0 becomes 1. An odd count returns null, so 15,10
		/// gives [15,10] while 3,2,1 gives no dashes.
		/// </summary>
		private int[] ToDashes(string dashes)
		{
			if (!string.IsNullOrEmpty(dashes))
			{
				var ms = dashes.Split(',');
				var ms_int = new int[ms.Length];
				for (int i = 0; i < ms.Length; i++)
				{
					int.TryParse(ms[i], out ms_int[i]);
					if (ms_int[i] == 0) ms_int[i] = 1;
				}
				if (ms_int.Length % 2 == 1)
					return null;
				return ms_int;
			}
			return null;
		}

		/// <summary>
		/// Theme widths are scaled by 2.8 with a floor of 0.1, so 0.5 becomes 1.4 and 0 becomes
		/// 0.1.
		/// </summary>
		private float ToSize(decimal size)
		{
			var linesize = (float)size * 2.8f;
			if (linesize < 0.1f)
				linesize = 0.1f;
			return linesize;
		}

		/// <summary>
		/// Returns null for empty src and for any src containing shield. Otherwise it returns the
		/// icon from _icons, or, when _icons is null, the result of _readIconFunc through
		/// _imageCache, falling back to the default image. If _icons exists but lacks src, the
		/// default image is used without calling _readIconFunc.
		/// </summary>
		private byte[] ToImage(string src)
		{
			byte[] img = null;
			if (!string.IsNullOrEmpty(src))
			{
				if (src.Contains("shield"))
				{
					// skip shield symbols for now
					return null;
				}

            if (_icons != null && _icons.ContainsKey(src))
            {
               img = _icons[src];
            }
            else if (_icons == null && _readIconFunc != null)
            {
               if (!_imageCache.ContainsKey(src))
               {
                  img = _readIconFunc(src);
                  _imageCache.AddItem(src, img);
               }
					img = _imageCache.GetItem(src);
            }
            if (img == null)
            {
               img = _defaultImage;
            }
			}
			return img;
		}

		/// <summary>
		/// Numbers line and area instructions in one depth-first pass with a shared counter, so
		/// document order decides stacking. A line then an area get 10001 and 1002, which keeps
		/// areas under lines while the counter stays below 9000.
		/// </summary>
		private void ComputeDraworders(renderthemeRule[] rules, ref int draworder)
		{
			foreach (var rule in rules)
			{
				if (rule.line != null)
				{
					foreach (var l in rule.line)
					{
						draworder += 1;
						l.Draworder = Style.DRAWORDER_LINES + draworder;
					}
				}
				if (rule.area != null)
				{
					foreach (var a in rule.area)
					{
						draworder += 1;
						a.Draworder = Style.DRAWORDER_AREAS + draworder;
					}
				}
				if (rule.rule != null)
					ComputeDraworders(rule.rule, ref draworder);
			}
		}
		#region vector_map_util

		/// <summary>
		/// Builds a one-entry way style; Dictionary.Add throws if the id exists, so the constructor
		/// runs this before adding supplied tags.
		/// </summary>
		private void AddLineStyle(StyleTags styletag, int color, int size, int draworder)
		{
			var style = new Style { Tags = styletag };
			style.AddStyle(new SingleStyle
			{
				Color = color,
				Size = size,
				Flagstyle = 0,
				Draworder = draworder
			}, "way");
			_renderStyles.Add(styletag.Id, style);
		}
		#endregion

		/// <summary>
		/// Plain substring checks for the root element name, not XML validation.
		/// </summary>
		public static bool IsValidRendertheme(string file_content_xml) { return file_content_xml.ContainsCaseInvariant("<rendertheme"); }
		public static bool IsValidTagmapping(string file_content_xml) { return file_content_xml.ContainsCaseInvariant("<tag-mapping"); }

		#region writing db

		/// <summary>
		/// Writing side: the theme record, named after the file, is only created when the content
		/// contains &lt;rendertheme, and Save reads that record.
		/// </summary>
		public RenderThemeEx(string file, string file_content_xml, Func<string, byte[]> readiconfunc)
		{
			_icons = new Dictionary<string, byte[]>();
			_readIconFunc = readiconfunc;
			if (IsValidRendertheme(file_content_xml))
			{
				_renderThemeDb = new RenderTheme
				{
					Name = Path.GetFileNameWithoutExtension(file),
					Xml = file_content_xml,
					Icons = null
				};
			}
		}

		/// <summary>
		/// Parses the stored XML and rethrows its parse exception, gathers icons from every rule
		/// into _icons, serialises them into the record and hands the record to the map.
		/// </summary>
		public void Save(VectorMap vecmap)
		{
			try
			{
				_renderThemeMapsforge = HelperX.DeserialiseXmlString<rendertheme>(_renderThemeDb.Xml, out var exc);
				if (exc != null) throw exc;
				CollectAllIcons(_renderThemeMapsforge.rule);
				var t = _icons.Count;
				_renderThemeDb.Icons = HelperX.SerialiseJsonBinary(_icons);
				vecmap.AddRenderTheme(_renderThemeDb);
				var c = HelperX.DeserialiseJsonBinary<Dictionary<string, byte[]>>(_renderThemeDb.Icons);
				t = c.Count;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Visits every rule depth first and passes each line, area, symbol, caption and
		/// line-symbol src to AddIcon; path texts carry no icon.
		/// </summary>
		private void CollectAllIcons(renderthemeRule[] rules)
		{
			foreach (var rule in rules)
			{
				if (rule.line != null)
				{
					foreach (var l in rule.line)
					{
						AddIcon(l.src);
					}
				}
				if (rule.area != null)
				{
					foreach (var a in rule.area)
					{
						AddIcon(a.src);
					}
				}
				if (rule.symbol != null)
				{
					AddIcon(rule.symbol.src);
				}
				if (rule.caption != null)
				{
					foreach (var caption in rule.caption)
					{
						AddIcon(caption.src);
					}
				}
				if (rule.lineSymbol != null)
				{
					AddIcon(rule.lineSymbol.src);
				}
				if (rule.rule != null)
					CollectAllIcons(rule.rule);
			}
		}

		/// <summary>
		/// Icon bytes are stored under the full src, but the file is read by its last segment after
		/// / or :, so file:icons/bus.svg reads bus.svg. A null read is not stored, so a later call
		/// for that src tries again.
		/// </summary>
		public void AddIcon(string src)
		{
			if (!string.IsNullOrEmpty(src))
			{
				if (!_icons.ContainsKey(src))
				{
					var pl = src.LastIndexOf('/') + 1;
					var pa = src.LastIndexOf(':') + 1;
					var name = src.Substring(Math.Max(pl, pa));
					var ibyte = _readIconFunc(name);
					if (ibyte != null)
						_icons.Add(src, ibyte);
				}
			}
		}

		#endregion
	}
}
