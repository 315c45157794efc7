/*
 * Draws road links colored by where their speed limit comes from: none, estimated or posted. The
 * style is either a file named in the layer params or a built-in one, made by prepending a
 * generated color define block to an embedded resource. When rendering, UpdateLinkCategories is
 * passed to the map's link renderer as a callback. It writes each link's speed-limit source into
 * the link's category byte, using the same number that keys the colors in the define block.
 * CacheId ties cached output to the style file's timestamp or to the opacity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Text;

namespace Zennetia.SyraLor.GeoStream
{
    using Server;
    using Exceptions;
    using Routing;
    using Traffic;
    using Util;
    
    public class SpeedLimitSourceRenderer : GeoStreamRenderer
    {
        private readonly MapStyle mapStyle;
        private readonly string mapStyleFile;
        private readonly int opacity;
        
        public SpeedLimitSourceRenderer(RendererLayer config)
        {
            this.opacity = config.Opacity;
            IDictionary<string, string> paramDict;

            // Params must be in key=value;key=value form; only StyleFile is read here.
            if (TryParseParams(config.Params, out paramDict))
            {
                if (paramDict.TryGetValue("StyleFile", out mapStyleFile))
                {
                    // A style that fails to load is logged and leaves mapStyle null, so the
                    // built-in style is used below.
                    try { mapStyle = MapStyle.Create(mapStyleFile); }
                    catch (Exception ex) { GeoStreamSettings.GeoStreamLog.LogException(ex); }
                }
            }
            else
                GeoStreamSettings.GeoStreamLog.Warn("SpeedLimitSourceRenderer failed to parse params: {0}. Should be in key=value;key=value form.", config.Params);
            
            if (mapStyle == null)
            {
                // Cleared so that CacheId falls back to the opacity rather than to a file that did
                // not load.
                mapStyleFile = String.Empty;
                mapStyle = CreateMapStyle(config.Opacity);
            }
        }
        
        public SpeedLimitSourceRenderer(int opacity)
        {
            this.opacity = opacity;
            mapStyle = CreateMapStyle(opacity);
        }
        
        #region StaticStuff
        
        static IDictionary<SpeedLimitSource, Color> colorMap =
            new Dictionary<SpeedLimitSource, Color> {
            { SpeedLimitSource.None, Color.Red },
            { SpeedLimitSource.Estimated, Color.CadetBlue },
            { SpeedLimitSource.Posted, Color.Green }
            };
        
        static MapStyle CreateMapStyle(int opacity)
        {
            // Opacity is a percentage scaled to 0–255 and truncated: 50 gives 127.5, which is
            // stored as 127.
            Int32 alpha255 = (Int32)(255d * opacity / 100d);
            Stream src = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zennetia.SyraLor.MapStyle.MDL.SpeedLimitSource.cam");
            return MapStyle.Create(AddDefinesToStreamAsUTF8(DefinesString(alpha255), src));
        }

        static string DefinesString(int alpha255)
        {
            return "#define $(speedLimitSource)\n["
                + String.Join(",\n", ArrayUtils.ConvertAll<KeyValuePair<SpeedLimitSource, Color>, String>(colorMap,
                                                                                                           delegate(KeyValuePair<SpeedLimitSource, Color> keyVal) {
                                                                                                               // Doubled braces are literal braces in
                                                                                                               // String.Format; at opacity 100, Posted becomes an
                                                                                                               // entry with the enum's integer and the color 0,
                                                                                                               // 128, 0, 255.
                                                                                                               return String.Format("{{source:{0}, color:({1}, {2}, {3}, {4})}}",
                                                                                                                                    (int)keyVal.Key,
                                                                                                                                    keyVal.Value.R,
                                                                                                                                    keyVal.Value.G,
                                                                                                                                    keyVal.Value.B,
                                                                                                                                    alpha255);
                                                                                                           }))
                + "]\n#end\n";
        }
        
        /// <summary>
        /// The define block is placed ahead of the resource bytes. The source is read by its
        /// Length, so it must be seekable, and the result is rewound so that MapStyle.Create reads
        /// from the start.
        /// </summary>
        static Stream AddDefinesToStreamAsUTF8(String preCamFileDefines, Stream src)
        {
            byte[] preBytes = UTF8Encoding.UTF8.GetBytes(preCamFileDefines);
            byte[] srcBytes = new byte[src.Length];
            src.Read(srcBytes, 0, srcBytes.Length);
            
            MemoryStream ms = new MemoryStream(preBytes.Length + srcBytes.Length);
            ms.Write(preBytes, 0, preBytes.Length);
            ms.Write(srcBytes, 0, srcBytes.Length);
            ms.Seek(0, SeekOrigin.Begin);
            
            return ms;
        }
        
        unsafe internal void UpdateLinkCategories(IntPtr vd, int count)
        {
            // vd must point to at least count consecutive LinkInfo structs, which are updated in
            // place.
            LinkInfo* v = (LinkInfo*) vd.ToPointer();
            for (int i = 0; i < count; ++i) {
                LinkInfo* ptr = &v[i];
                
                SpeedLimitSource type = (new RouteFlag((int)ptr->offset.file, ptr->routeFlagsPtr, ptr->routeFlags)).SpeedLimitSource;
                // The stored byte is the enum's integer, the same number DefinesString writes as
                // the source key, so the style can match each link to a color.
                ptr->category = (byte)type;
            }
        }
        #endregion

        public override void Render(Graphics graphics, RenderContext rc)
        {
            if (Repositories.Repository.InGeoStreamMode)
                throw new NotImplementedException("To use the SpeedLimitSourceRenderer in GeoStream mode request it as a layer");
            
            // For maps of any other type, nothing is drawn.
            var vista = rc.Map as Support.ArrowDrawer;
            if (vista != null) {
                    vista.RenderLinkAreaRenderer(graphics,
                                                 UpdateLinkCategories,
                                                 IntPtr.Zero,
                                                 mapStyle,
                                                 false);
                }
        }

        #region IRenderer Members
        public override RenderMode RequiredRendermodes { get { return RenderMode.PreLabelling; } }
        /// <summary>
        /// MaxValue passes the one-minute minimum checked by ValidateSettings.
        /// </summary>
        public override TimeSpan ExpiresAfter { get { return TimeSpan.MaxValue; } }
        
        public override string CacheId
        {
            get {
                // Example: with no style file and opacity 50, the segment is "50" and the result
                // is base.CacheId followed by "_50". Characters invalid in file names, such as
                // path separators in a style path, become underscores.
                string segment = File.Exists(mapStyleFile) ? mapStyleFile + File.GetLastWriteTime(mapStyleFile).Ticks
                    : opacity.ToString();
                
                var invalidChars = Path.GetInvalidFileNameChars();
                foreach (char c in invalidChars)
                    segment = segment.Replace(c.ToString(), "_");
                
                return base.CacheId + "_" + segment;
            }
        }
        #endregion
    }
}
