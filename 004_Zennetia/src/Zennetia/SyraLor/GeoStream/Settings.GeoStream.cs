using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Internationalization;

namespace Zennetia.SyraLor
{
    public static partial class Settings
    {
        /// <summary>
        /// The cultures the server has messages for: one per language file (lang.xml) found in the
        /// folders under the data directory.
        /// </summary>
        public static GBCulture[] GetAvailableCultures()
        {
            var cultures = new List<GBCulture>();
            foreach (KeyValuePair<string, string> culture in DirectoryMessagesBundle.GetAvailableCultures(GetApplicationDataDirectory(), "lang.xml"))
            {
                cultures.Add(new GBCulture { Name = culture.Key, Description = culture.Value });
            }
            return cultures.ToArray();
        }

        /// <summary>The names of the GeoStream renderers the loaded assemblies hold.</summary>
        public static string[] GetGeoStreamRenderers()
        {
            var names = new List<string>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (Type type in types)
                {
                    if (type != null && !type.IsAbstract && typeof(GeoStreamRenderer).IsAssignableFrom(type))
                    {
                        names.Add(type.FullName);
                    }
                }
            }
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }
    }
}

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>A culture the server has messages for: its name (such as "en-GB") and description.</summary>
    [Zennetia.SyraLor.Internal.JSONSerializable]
    public class GBCulture
    {
        [Zennetia.SyraLor.Internal.Serialize]
        public string Name { get; set; }

        [Zennetia.SyraLor.Internal.Serialize]
        public string Description { get; set; }
    }

    /// <summary>
    /// Lets browser pages of other sites call the JSON handlers: a request that names its origin
    /// gets that origin back as allowed, with credentials.
    /// </summary>
    internal static class CrossOriginHandler
    {
        internal static void SetAllowCrossSiteRequestOrigin(System.Web.HttpContext context)
        {
            string origin = context.Request.Headers["Origin"];
            if (!string.IsNullOrEmpty(origin))
            {
                context.Response.AppendHeader("Access-Control-Allow-Origin", origin);
                context.Response.AppendHeader("Access-Control-Allow-Credentials", "true");
            }
        }
    }
}
