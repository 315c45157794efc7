using System;
using System.Globalization;

namespace Zennetia.SyraLor.Traffic
{
    /// <summary>
    /// Common base of every traffic source a Traffic collection can hold: ITrafficSource (by TMC
    /// code), ILinkTrafficSource (by link id), IBatchTrafficSource and the native sources.
    /// </summary>
    public interface IGenericTrafficSource
    {
    }
}

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A TMC location code: EBU country code (one hex digit), location table number, direction
    /// ('+', '-', or 'P', 'N' for the other side) and location number. Its text form is the
    /// country, the table in two digits, the direction and the location in five digits, for
    /// example "105+04321".
    /// </summary>
    public class TmcCode : IEquatable<TmcCode>
    {
        public readonly string Prefix;
        public readonly string CountryCode;
        public readonly string TableId;
        public readonly string Direction;
        public readonly string LocationId;

        public TmcCode(string prefix, string countryCode, string tableId, string direction, string locationId)
        {
            Prefix = prefix ?? string.Empty;
            CountryCode = countryCode;
            TableId = tableId;
            Direction = direction;
            LocationId = locationId;
        }

        /// <summary>Reads the text form written by ToString.</summary>
        public static TmcCode parseTMCData(string code)
        {
            if (code == null || code.Length < 5)
            {
                throw new FormatException(string.Format("Invalid TMC code '{0}'", code));
            }
            return new TmcCode(string.Empty, code.Substring(0, 1), code.Substring(1, 2), code.Substring(3, 1), code.Substring(4));
        }

        public override string ToString()
        {
            return string.Format("{0}{1}{2}{3}", CountryCode, TableId.PadLeft(2, '0'), Direction, LocationId.PadLeft(5, '0'));
        }

        public bool Equals(TmcCode other)
        {
            return other != null && ToString() == other.ToString();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TmcCode);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }

    /// <summary>
    /// Packs a TMC code into the 32-bit form the native traffic tables use: country (4 bits),
    /// table (6 bits), direction (2 bits: '+', '-', 'P', 'N') and location (16 bits).
    /// </summary>
    public static class LinkIdToTMC
    {
        public static uint PackTMC(string code)
        {
            TmcCode tmc = TmcCode.parseTMCData(code);
            uint country = uint.Parse(tmc.CountryCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            uint table = uint.Parse(tmc.TableId, CultureInfo.InvariantCulture);
            uint location = uint.Parse(tmc.LocationId, CultureInfo.InvariantCulture);
            int direction = "+-PN".IndexOf(tmc.Direction[0]);
            if (direction < 0 || table > 63 || location > 0xFFFF)
            {
                throw new FormatException(string.Format("Invalid TMC code '{0}'", code));
            }
            return (country << 24) | (table << 18) | ((uint)direction << 16) | location;
        }

        public static string UnpackTMC(uint packed)
        {
            return string.Format("{0:X}{1:00}{2}{3:00000}", packed >> 24, (packed >> 18) & 63, "+-PN"[(int)((packed >> 16) & 3)], packed & 0xFFFF);
        }
    }
}
