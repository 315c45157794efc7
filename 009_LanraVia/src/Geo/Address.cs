using LanraVia.Db;

namespace LanraVia.Geo
{
    /// <summary>A postal address as the geocoders return it. Default is the one-line form.</summary>
    public class Address
    {
        public string Default { get; set; } = "";
        public string Road { get; set; }
        public string HouseNumber { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }

        /// <summary>Names the mark after the address, keeping its old name in the info.</summary>
        public void ApplyToMark(IMark mark)
        {
            if (mark == null || string.IsNullOrEmpty(Default))
                return;
            if (mark is Waypoint wp && !string.IsNullOrEmpty(wp.Name))
                wp.Info = string.IsNullOrEmpty(wp.Info) ? wp.Name : wp.Name + "\n" + wp.Info;
            mark.Name = Default;
        }

        public override string ToString()
        {
            return Default;
        }
    }
}
