/*
 * Network helpers for the machine's own address: fetching the public IP and its country code
 * through HelperWeb, and checking a dotted IPv4 text. Failures come back as text in the same
 * string result instead of as exceptions.
 */
using System;
using System.Threading.Tasks;

namespace LanraVia {
    public class HelperIP
    {
        public static async Task<string> MyPublicIp()
        {
            try
            {
                var ret = await HelperWeb.DownloadAsyncResult("https://ipinfo.io/ip", HelperWeb.eWhat.text);
                // An ok answer is passed through HelperX.Filter_digit. Otherwise the download's
                // error message is returned in its place.
                if (ret.IsOk)
                {
                    return HelperX.Filter_digit(ret.ResultAsString);
                }
                return ret.ErrorMessage;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public static bool IsValidIp(string strIP)
        {
            string[] ipAddressArray = strIP.Split('.');

            if (ipAddressArray.Length != 4)
                return false;
            byte tempForParsing;

            return Byte.TryParse(ipAddressArray[0], out tempForParsing)
                && Byte.TryParse(ipAddressArray[1], out tempForParsing)
                && Byte.TryParse(ipAddressArray[2], out tempForParsing)
                && Byte.TryParse(ipAddressArray[3], out tempForParsing);

        }


        public class IpToLocationAnswer
        {
            public string ip { get; set; }
            public string country_code { get; set; }
            public string country_name { get; set; }
            public string region_code { get; set; }
            public string region_name { get; set; }
            public string city { get; set; }
            public string zip_code { get; set; }
            public string time_zone { get; set; }
            public decimal latitude { get; set; }
            public decimal longitude { get; set; }
            public int metro_code { get; set; }
        }

        public static async Task<string> IpToLocation(string ip)
        {
            try
            {
                var ret = await HelperWeb.DownloadAsyncResult($"http://freegeoip.net/json/{ip}", HelperWeb.eWhat.text);

                // Only country_code of the deserialised answer is used. A failed download yields
                // "--", and an exception yields its message.
                if (ret.IsOk)
                {
                    IpToLocationAnswer r = HelperX.DeserialiseJsonString<IpToLocationAnswer>(ret.ResultAsString);
                    return r.country_code;
                }

                return "--";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
