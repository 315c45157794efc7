using System.Net;
using System.Text.RegularExpressions;

namespace Zennetia.SyraLor.GeoStream.CDOLT
{
    /// <summary>Checks of the custom data administration: client address masks and layer names.</summary>
    public static class DrillDownAdapters
    {
        /// <summary>An address range from the CustomDataMasks file, written "address/bits".</summary>
        public class IpRange
        {
            private readonly Support.IpRange range;

            private IpRange(Support.IpRange range)
            {
                this.range = range;
            }

            public static IpRange Parse(string text)
            {
                return new IpRange(Support.IpRange.Parse(text));
            }

            public bool Contains(IPAddress ip)
            {
                return range.Contains(ip);
            }
        }

        /// <summary>Layer names become file names, so only letters, digits, '_' and '-' are allowed, up to 64.</summary>
        public static class NameValidator
        {
            private static readonly Regex Valid = new Regex("^[A-Za-z0-9_-]{1,64}$");

            public static bool TryValidateName(string name, out string reason)
            {
                if (string.IsNullOrEmpty(name))
                {
                    reason = "The layer name is empty";
                    return false;
                }
                if (!Valid.IsMatch(name))
                {
                    reason = "Layer names may hold only letters, digits, '_' and '-', at most 64 of them";
                    return false;
                }
                reason = null;
                return true;
            }
        }
    }
}
