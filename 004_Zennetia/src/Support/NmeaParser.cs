/*
 * Reads NMEA GPS sentences. ParseSentence rejects any sentence whose XOR checksum fails, splits it
 * on commas and classifies it by the three letters after "$" and the two-character talker id. RMC
 * sentences go to the caller's delegate. GGA sentences set the satellite count, and GSA sentences
 * set the fix mode and dilution values, on the GpsQuality passed by ref. Public helpers turn
 * ddmm.mmmm coordinates, time/date fields and A/V letters into typed values for that delegate.
 */
namespace Support
{
    using System;
    using System.Globalization;
    using System.Text;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Diagnostics;
    using Zennetia.SyraLor.Navigation;

    internal class NmeaParser
    {
        /// <summary>
        /// Receives the full comma-split field array of an RMC sentence; its bool result is not
        /// read by ParseSentence.
        /// </summary>
        public delegate bool SentenceHandler(string[] nmea);

        public enum ValidityStatus
        {
            Valid = 0,
            Invalid = 1,
        }

        /// <summary>
        /// Minimum field counts after splitting on commas: GGA reads index 7, and GSA reads up to
        /// index 17, which needs 18 fields.
        /// </summary>
        private const int e_Min_GGA_length = 13;
        private const int e_Min_GSA_length = 18;

        // parses an nmea format gps sentence 
        public static void ParseSentence(string nmeaGpsSentence, SentenceHandler parsePosition,
            ref GpsQuality newQuality)
        {
            if (!IsValidChecksum(nmeaGpsSentence))
                return;
            
            // The "*hh" checksum stays attached to the last field, which is why parse_GSA splits
            // it off.
            var components = nmeaGpsSentence.Split(',');
            var nextNmeaType = validateAndReadNmeaType(components[0]);
            // DetailLevel.High marks an unrecognised sentence type and has no case here, so such
            // sentences are silently ignored.
            switch(nextNmeaType)
            {
            
                case DetailLevel.Lowest:
                    parsePosition(components);
                    break;
                case DetailLevel.Low:
                    parse_GGA(components, ref newQuality);
                    break;
                case DetailLevel.Medium:
                    parse_GSA(components, ref newQuality);
                    break;
                case DetailLevel.Highest:
                    Log.Warn("invalid NMEA sentence");
                    break;
            }

        }

        public static bool IsSentenceOfType(string nmea, DetailLevel type)
        {
            if(!nmea.StartsWith("$") || nmea.Length <= 6)
            {
                Log.Warn("invalid NMEA sentence");
                return false;
            }
            // Characters 3–5 follow "$" and the talker id, so "$GPGGA" yields "GGA".
            var valueType = nmea.Substring(3, 3);
            switch(type)
            {
                case DetailLevel.Low:
                    return valueType == "GGA";
                case DetailLevel.Lowest:
                    return valueType == "RMC";
                case DetailLevel.Medium:
                    return valueType == "GSA";
            }
            return false;
        }

        public static bool IsValidChecksum(string nmeaGpsSentence)
        {
            // must start with an $ and be at least 5 chars long
            if (nmeaGpsSentence.Length < 5)
                return false;

            // Check if it's actually is valid by reading the XOR checksum
            if (nmeaGpsSentence[0] != '$')
                return false;

            // Lines starting with "$Revision" are rejected before any checksum work.
            if (nmeaGpsSentence.StartsWith("$Revision"))
                return false;

            try
            {
                // read expected checksum
                var expectedChecksum = int.Parse(nmeaGpsSentence.Substring(nmeaGpsSentence.Length - 2),
                    NumberStyles.HexNumber);
                // read characters that should be run through XOR
                var values = Encoding.ASCII.GetBytes(nmeaGpsSentence.Substring(1, nmeaGpsSentence.Length - 4));


                // check the provided checksum matches the calculated checksum
                byte checksum = 0;
                for (int i = 0; i < values.Length; i++)
                {
                    // For "AB" the result is 0x41 ^ 0x42 = 0x03, so "$AB*03" passes.
                    checksum ^= values[i];
                }

                return checksum == expectedChecksum;
            }
            catch (FormatException)
            {
                return false;
            }

        }

        private static DetailLevel validateAndReadNmeaType(string location)
        {
            // Strings shorter than six characters or without "$" are classified as invalid, which
            // ParseSentence logs.
            if (location.Length < 6 || !location.StartsWith("$"))
                return DetailLevel.Highest;

            var valueType = location.Substring(3, 3);
            switch (valueType)
            {
                case "RMC":
                    return DetailLevel.Lowest;
                case "GGA":
                    return DetailLevel.Low;
                case "GSA":
                    return DetailLevel.Medium;
                default:
                    return DetailLevel.High;
            }
        }

        public static LatLon ParseCoordinates(string latitudeString, string latDirection, string longitudeString, string lonDirection)
        {
            return new LatLon(parseLatitude(latitudeString, latDirection), parseLongitude(longitudeString, lonDirection));
        }

        private static double parseLongitude(string latitudeString, string latNorthDirection)
        {
            //should be in format yymm.mmmm where mmmm.mmmm is minutes decimel
            var rawValue = double.Parse(latitudeString, NumberFormatInfo.InvariantInfo);
            // Whole degrees are the integer part of raw/100, and the remainder is minutes:
            // 4807.038 gives 48 + 7.038/60 ≈ 48.1173.
            double result = (int) (rawValue/100.0);
            result += (rawValue - result*100)/60.0;
            // adjust for the fact that longitudes are negative for west
            if (latNorthDirection == "W")
                return -result;
            return result;


        }

        private static double parseLatitude(string latitudeString, string latNorthDirection)
        {
            //should be in format yymm.mmmm where mmmm.mmmm is minutes decimel
            var rawValue = double.Parse(latitudeString, NumberFormatInfo.InvariantInfo);
            double result = (int) (rawValue/100.0);
            result += (rawValue - result*100)/60.0;
            // adjust for the fact that latitudes are negative for south
            if (latNorthDirection == "S")
                return -result;
            return result;
        }

        // the utc look to be provided in the minmute decemal format of DDMMYY and HHMMSS.SS
        public static DateTime ParseTimestamp(string utcTime, string dMy)
        {
            try
            {
                // A time without a fraction gets a "." after six characters, so "022222" becomes
                // "022222." and is later padded to "022222.000".
                if (utcTime.IndexOf(".") < 0)
                    utcTime = utcTime.Substring(0, 6) + "." + utcTime.Substring(6);
                // PadRight(10) fills the three fraction digits that "fff" requires, e.g.
                // "123519.00" becomes "123519.000". Longer strings are not trimmed, so they fail
                // to parse.
                var dateTime = DateTime.ParseExact(dMy + " " + utcTime.PadRight(10, '0'), "ddMMyy HHmmss.fff", null,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                return dateTime;
            }
            catch
            {
                // Any failure, including a time shorter than six characters, returns the current
                // UTC time, so a bad timestamp cannot be told apart from a good one.
                return DateTime.UtcNow;
            }
        }

        public static ValidityStatus ParseValidity(string letter)
        {
            switch (letter)
            {
                case "A":
                    return ValidityStatus.Valid;
                case "V":
                default:
                    // Only "A" counts as valid; "V", null and every other string fall through to
                    // Invalid.
                    return ValidityStatus.Invalid;
            }
        }

        private static bool parse_GSA(string[] results, ref GpsQuality gpsQuality)
        {
            var parsedPosition = false;
            if (results.Length < e_Min_GSA_length) Log.Warn("Invalid NMEA GPS sentence");
            else
            {
                // Field 2 is the fix mode; anything other than "2" or "3" is treated as no fix.
                switch (results[2])
                {
                    case "3":
                        // The mode is set before the optional fields are parsed, so it stays set
                        // even if parsing below fails, but without the Mode indicator flag.
                        gpsQuality.Mode = GpsFixType.FixType3d;
                        break;
                    case "2":
                        gpsQuality.Mode = GpsFixType.FixType2d;
                        break;
                    default:
                        gpsQuality.Mode = GpsFixType.FixNone;
                        break;
                }
                // These fields are optional, hence the try - catch
                try
                {
                    // PadLeft(1, '0') turns an empty optional field into "0", so a missing
                    // dilution value becomes 0.
                    gpsQuality.pdop = double.Parse(results[15].PadLeft(1, '0'), NumberFormatInfo.InvariantInfo);
                    gpsQuality.hdop = double.Parse(results[16].PadLeft(1, '0'), NumberFormatInfo.InvariantInfo);
                    // The last dilution field can carry the "*hh" checksum, so only the part
                    // before "*" is parsed.
                    gpsQuality.vdop = double.Parse(results[17].Split('*')[0].PadLeft(1, '0'),
                        NumberFormatInfo.InvariantInfo);
                    // The indicator flags are set only after all three values parse, so a partial
                    // failure leaves none of these flags raised.
                    gpsQuality.indicators |= GpsQualityIndicators.Mode | GpsQualityIndicators.hdop |
                                             GpsQualityIndicators.pdop | GpsQualityIndicators.vdop;

                    // we were able to parse at least something useful from the sentence
                    parsedPosition = true;
                }
                catch (Exception e)
                {
                    // A parse failure is logged and the method returns false; values assigned
                    // before the failure remain on gpsQuality.
                    Log.LogException(e, "parsing NMEA GSA sentence");
                }
            }

            return parsedPosition;
            //$GPGSA,A,2,03,13,19,22,12,28,17,50,06,42,,,2.5,1.1,2.2,3*32
        }

        private static bool parse_GGA(string[] results, ref GpsQuality gpsQuality)
        {
            if (results.Length < e_Min_GGA_length) Log.Warn("Invalid NMEA GGA sentence");
            else
            {
                // Field 7 is the satellite count; an empty field reads as 0, and a non-numeric one
                // throws out of int.Parse uncaught.
                gpsQuality.NumSats = int.Parse(results[7].PadLeft(1, '0'));
                gpsQuality.indicators |= GpsQualityIndicators.NumSats;
            }

            // Returns true whether or not the sentence was long enough to read.
            return true;
            //$GPGGA,022222,5967.3695,N,01125.2428,E,2,11,0.9,1.9,M,39.6,M,0000,0000*79
        }
    }
}
