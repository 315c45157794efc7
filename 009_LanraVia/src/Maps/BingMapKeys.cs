/*
 * Holds public string constants for a map application ID and two keys.
 */
namespace LanraVia.Maps
{
    public class BingMapKeys
    {
        public const string ApplicationID = "YOUR_APPLICATION_ID";

        public const string APIKEY = "YOUR_API_KEY";

        public const string BINGKEY = "YOUR_BING_MAPS_KEY";

    }
}
