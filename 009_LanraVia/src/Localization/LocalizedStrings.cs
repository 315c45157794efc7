using System;

namespace LanraVia.Localization
{
    /// <summary>Texts for enum values and the list of cultures the app is translated to.</summary>
    public static class LocalizedStrings
    {
        /// <summary>Culture names, the default language first.</summary>
        public static readonly string[] AllSupportedCultures = { "en", "de" };

        /// <summary>
        /// The resource text "{EnumType}_{Value}" when AppResources has one, else the value's name
        /// with its underscores as spaces.
        /// </summary>
        public static string LocalizeEnum(this Enum value)
        {
            var text = AppResources.ResourceManager.GetString(value.GetType().Name + "_" + value, AppResources.Culture);
            return string.IsNullOrEmpty(text) ? value.ToString().Replace('_', ' ') : text;
        }
    }
}
