using System;

namespace LanraVia.Geo
{
    /// <summary>
    /// The OSM surface values a track point can carry. A point stores the value as a one-byte
    /// index into this list (0 means no surface), so the order must not change.
    /// </summary>
    public static class TagsSurface
    {
        static readonly string[] _names =
        {
            null,
            "paved", "asphalt", "concrete", "concrete:plates", "concrete:lanes", "paving_stones", "sett",
            "cobblestone", "unhewn_cobblestone", "metal", "wood",
            "unpaved", "compacted", "fine_gravel", "gravel", "pebblestone", "ground", "dirt", "earth",
            "grass", "grass_paver", "mud", "sand", "rock", "ice", "snow", "salt",
        };

        // The first unpaved index; below it the surfaces are paved.
        const int FIRST_UNPAVED = 12;

        public static string GetName(byte index)
        {
            return index < _names.Length ? _names[index] : null;
        }

        /// <summary>0 for no surface or a value not in the list.</summary>
        public static byte GetIndex(string surface)
        {
            if (string.IsNullOrEmpty(surface))
                return 0;
            int i = Array.IndexOf(_names, surface.ToLowerInvariant());
            return i > 0 ? (byte)i : (byte)0;
        }

        /// <summary>
        /// An ARGB color for segment coloring: grey for paved, brown for unpaved, green for grass,
        /// sand yellow for sand, light blue for ice and snow, and light grey when unknown.
        /// </summary>
        public static uint GetColor(string surface)
        {
            int i = GetIndex(surface);
            if (i == 0) return 0xFFC0C0C0;
            var name = _names[i];
            if (i < FIRST_UNPAVED) return 0xFF505050;
            if (name == "grass" || name == "grass_paver") return 0xFF3C9A3C;
            if (name == "sand") return 0xFFE0C070;
            if (name == "ice" || name == "snow") return 0xFFA0D0FF;
            return 0xFF8B5A2B;
        }
    }
}
