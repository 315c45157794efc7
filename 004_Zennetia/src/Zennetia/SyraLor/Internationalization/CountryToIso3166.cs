using System;
using System.Collections.Generic;
using Zennetia.SyraLor;

namespace Support
{
    /// <summary>
    /// The ISO 3166-1 alpha-2 code of a country ("US", "GB", "DE"). Territories without a code of
    /// their own (the smaller territories of Australia, Chile, Norway and the UK) take their
    /// country's; Kosovo takes the user-assigned "XK".
    /// </summary>
    internal static class CountryToIso3166
    {
        /// <summary>
        /// A key listed twice makes Add throw while the type initializes, after which every call to
        /// ToString fails with TypeInitializationException. Several keys share one code (Australia
        /// and its external territories both give "AU"), so the table cannot be reversed into a
        /// code-to-country map without losing entries.
        /// </summary>
        private static readonly Dictionary<Country, string> codes = new Dictionary<Country, string>
        {
            { Country.USA, "US" }, { Country.Canada, "CA" }, { Country.Mexico, "MX" }, { Country.UK, "GB" },
            { Country.Ireland, "IE" }, { Country.TrinidadTobago, "TT" }, { Country.Afghanistan, "AF" },
            { Country.Albania, "AL" }, { Country.Algeria, "DZ" }, { Country.AmericanSamoa, "AS" },
            { Country.Andorra, "AD" }, { Country.Angola, "AO" }, { Country.Anguilla, "AI" },
            { Country.Antarctica, "AQ" }, { Country.AntiguaandBarbuda, "AG" }, { Country.Argentina, "AR" },
            { Country.Armenia, "AM" }, { Country.Aruba, "AW" }, { Country.Australia, "AU" },
            { Country.Austria, "AT" }, { Country.Azerbaijan, "AZ" }, { Country.Bahamas, "BS" },
            { Country.Bahrain, "BH" }, { Country.Bangladesh, "BD" }, { Country.Barbados, "BB" },
            { Country.Belarus, "BY" }, { Country.Belgium, "BE" }, { Country.Belize, "BZ" }, { Country.Benin, "BJ" },
            { Country.Bermuda, "BM" }, { Country.Bhutan, "BT" }, { Country.Bolivia, "BO" },
            { Country.BosniaAndHerzegovina, "BA" }, { Country.Botswana, "BW" }, { Country.Brazil, "BR" },
            { Country.BritishVirginIslands, "VG" }, { Country.Brunei, "BN" }, { Country.Bulgaria, "BG" },
            { Country.BurkinaFaso, "BF" }, { Country.Burundi, "BI" }, { Country.Cambodia, "KH" },
            { Country.Cameroon, "CM" }, { Country.CapeVerde, "CV" }, { Country.CaymanIslands, "KY" },
            { Country.CentralAfricanRepublic, "CF" }, { Country.Chad, "TD" }, { Country.Chile, "CL" },
            { Country.China, "CN" }, { Country.Colombia, "CO" }, { Country.Comoros, "KM" }, { Country.Congo, "CG" },
            { Country.CongoDR, "CD" }, { Country.CookIslands, "CK" }, { Country.CostaRica, "CR" },
            { Country.Croatia, "HR" }, { Country.Cuba, "CU" }, { Country.Cyprus, "CY" },
            { Country.CzechRepublic, "CZ" }, { Country.Denmark, "DK" }, { Country.Djibouti, "DJ" },
            { Country.Dominica, "DM" }, { Country.DominicanRepublic, "DO" }, { Country.EastTimor, "TL" },
            { Country.Ecuador, "EC" }, { Country.Egypt, "EG" }, { Country.ElSalvador, "SV" },
            { Country.EquatorialGuinea, "GQ" }, { Country.Eritrea, "ER" }, { Country.Estonia, "EE" },
            { Country.Ethiopia, "ET" }, { Country.ExternalTerritoriesofAustralia, "AU" },
            { Country.FalklandIslands, "FK" }, { Country.FaroeIslands, "FO" }, { Country.FijiIslands, "FJ" },
            { Country.Finland, "FI" }, { Country.France, "FR" }, { Country.FrenchGuiana, "GF" },
            { Country.FrenchPolynesia, "PF" }, { Country.FrenchSouthernTerritories, "TF" }, { Country.Gabon, "GA" },
            { Country.Gambia, "GM" }, { Country.Georgia, "GE" }, { Country.Germany, "DE" }, { Country.Ghana, "GH" },
            { Country.Gibraltar, "GI" }, { Country.Greece, "GR" }, { Country.Greenland, "GL" },
            { Country.Grenada, "GD" }, { Country.Guadeloupe, "GP" }, { Country.Guam, "GU" },
            { Country.Guatemala, "GT" }, { Country.GuernseyandAlderney, "GG" }, { Country.Guinea, "GN" },
            { Country.GuineaBissau, "GW" }, { Country.Guyana, "GY" }, { Country.Haiti, "HT" },
            { Country.Honduras, "HN" }, { Country.Hungary, "HU" }, { Country.Iceland, "IS" },
            { Country.India, "IN" }, { Country.Indonesia, "ID" }, { Country.Iran, "IR" }, { Country.Iraq, "IQ" },
            { Country.Israel, "IL" }, { Country.Italy, "IT" }, { Country.IvoryCoast, "CI" },
            { Country.Jamaica, "JM" }, { Country.Japan, "JP" }, { Country.Jersey, "JE" }, { Country.Jordan, "JO" },
            { Country.Kazakhstan, "KZ" }, { Country.Kenya, "KE" }, { Country.Kiribati, "KI" },
            { Country.NorthKorea, "KP" }, { Country.SouthKorea, "KR" }, { Country.Kuwait, "KW" },
            { Country.Kyrgyzstan, "KG" }, { Country.Laos, "LA" }, { Country.Latvia, "LV" },
            { Country.Lebanon, "LB" }, { Country.Lesotho, "LS" }, { Country.Liberia, "LR" }, { Country.Libya, "LY" },
            { Country.Liechtenstein, "LI" }, { Country.Lithuania, "LT" }, { Country.Luxembourg, "LU" },
            { Country.Macedonia, "MK" }, { Country.Madagascar, "MG" }, { Country.Malawi, "MW" },
            { Country.Malaysia, "MY" }, { Country.Maldives, "MV" }, { Country.Mali, "ML" }, { Country.Malta, "MT" },
            { Country.MarshallIslands, "MH" }, { Country.Martinique, "MQ" }, { Country.Mauritania, "MR" },
            { Country.Mauritius, "MU" }, { Country.Mayotte, "YT" }, { Country.Micronesia, "FM" },
            { Country.Moldova, "MD" }, { Country.Monaco, "MC" }, { Country.Mongolia, "MN" },
            { Country.Montserrat, "MS" }, { Country.Morocco, "MA" }, { Country.Mozambique, "MZ" },
            { Country.Myanmar, "MM" }, { Country.Namibia, "NA" }, { Country.Nauru, "NR" }, { Country.Nepal, "NP" },
            { Country.Netherlands, "NL" }, { Country.NetherlandsAntilles, "AN" }, { Country.NewCaledonia, "NC" },
            { Country.NewZealand, "NZ" }, { Country.Nicaragua, "NI" }, { Country.Niger, "NE" },
            { Country.Nigeria, "NG" }, { Country.Niue, "NU" }, { Country.NorfolkIsland, "NF" },
            { Country.NorthernMarianaIslands, "MP" }, { Country.Norway, "NO" }, { Country.Oman, "OM" },
            { Country.Pakistan, "PK" }, { Country.Palau, "PW" }, { Country.Palestine, "PS" },
            { Country.Panama, "PA" }, { Country.PapuaNewGuinea, "PG" }, { Country.Paraguay, "PY" },
            { Country.Peru, "PE" }, { Country.Philippines, "PH" }, { Country.Poland, "PL" },
            { Country.Portugal, "PT" }, { Country.PuertoRico, "PR" }, { Country.Qatar, "QA" },
            { Country.Reunion, "RE" }, { Country.Romania, "RO" }, { Country.Russia, "RU" }, { Country.Rwanda, "RW" },
            { Country.SaintHelena, "SH" }, { Country.SaintKittsandNevis, "KN" }, { Country.SaintLucia, "LC" },
            { Country.SaintPierreandMiquelon, "PM" }, { Country.SaintVincentandTheGrenadines, "VC" },
            { Country.Samoa, "WS" }, { Country.SanMarino, "SM" }, { Country.SaudiArabia, "SA" },
            { Country.Senegal, "SN" }, { Country.Serbia, "RS" }, { Country.Seychelles, "SC" },
            { Country.SierraLeone, "SL" }, { Country.Singapore, "SG" }, { Country.Slovakia, "SK" },
            { Country.Slovenia, "SI" }, { Country.SmallerTerritoriesofChile, "CL" },
            { Country.SmallerTerritoriesofNorway, "NO" }, { Country.SmallerTerritoriesoftheUK, "GB" },
            { Country.SolomonIslands, "SB" }, { Country.Somalia, "SO" }, { Country.SouthAfrica, "ZA" },
            { Country.Spain, "ES" }, { Country.SriLanka, "LK" }, { Country.Sudan, "SD" }, { Country.Suriname, "SR" },
            { Country.SvalbardandJanMayen, "SJ" }, { Country.Swaziland, "SZ" }, { Country.Sweden, "SE" },
            { Country.Switzerland, "CH" }, { Country.Syria, "SY" }, { Country.SaoTomeandPrincipe, "ST" },
            { Country.Taiwan, "TW" }, { Country.Tajikistan, "TJ" }, { Country.Tanzania, "TZ" },
            { Country.Thailand, "TH" }, { Country.Togo, "TG" }, { Country.Tokelau, "TK" }, { Country.Tonga, "TO" },
            { Country.Tunisia, "TN" }, { Country.Turkey, "TR" }, { Country.Turkmenistan, "TM" },
            { Country.TurksandCaicosIslands, "TC" }, { Country.Tuvalu, "TV" }, { Country.Uganda, "UG" },
            { Country.Ukraine, "UA" }, { Country.UnitedArabEmirates, "AE" },
            { Country.UnitedStatesMinorOutlyingIslands, "UM" }, { Country.Uruguay, "UY" },
            { Country.Uzbekistan, "UZ" }, { Country.Vanuatu, "VU" }, { Country.VaticanCity, "VA" },
            { Country.Venezuela, "VE" }, { Country.Vietnam, "VN" }, { Country.VirginIslandsoftheUnitedStates, "VI" },
            { Country.WallisandFutuna, "WF" }, { Country.WesternSahara, "EH" }, { Country.Yemen, "YE" },
            { Country.Zambia, "ZM" }, { Country.Zimbabwe, "ZW" }, { Country.HongKong, "HK" },
            { Country.Macau, "MO" }, { Country.Montenegro, "ME" }, { Country.Kosovo, "XK" },
            { Country.SouthSudan, "SS" },
        };

        /// <summary>Throws NotSupportedException for Country.Unknown, which has no code.</summary>
        internal static string ToString(Country country)
        {
            // Any Country value with no entry here throws, not only Unknown, so a new Country
            // member needs a line in the table before it can be converted.
            string code;
            if (!codes.TryGetValue(country, out code))
                throw new NotSupportedException("No ISO 3166 code for country " + country);
            // The code is always two upper-case letters, taken as written in the table with no
            // change of case or check.
            return code;
        }
    }
}
