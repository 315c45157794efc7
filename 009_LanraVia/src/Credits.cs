using System.Text;

namespace LanraVia
{
    public class Credits
    {
        /// <summary>
        /// Each AppendLine adds the platform newline, so the returned string ends with one. The
        /// indented lines belong to the entry above them.
        /// </summary>
        public static string CreditList() {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("Additional credits and copyrights:");
            sb.AppendLine("- Eto C# UI-SDK");
            sb.AppendLine("      © 2011-2018 Jordan Sample. All Rights Reserved");
            sb.AppendLine("      © 2012-2013 Robin Example. All Rights Reserved");
            sb.AppendLine("- Itinero routing © Casey Placeholder https://www.itinero.tech");
            sb.AppendLine("- Graphopper routing, © Graphopper GmbH https://www.graphhopper.com");
            sb.AppendLine("- Mapdata © OpenStreetMaps https://www.openstreetmap.org");
            sb.AppendLine("- Geocoding © Nominatim https://nominatim.openstreetmap.org");
            sb.AppendLine("- Weather © OpenWeatherMap https://openweathermap.org");
            return sb.ToString();
        }

    }
}
