/*
 * Holds one geocoding search result as a JSON-serializable record. The constructor gives fields
 * sentinel or empty values, so unset numbers can be recognised and the arrays and CustomData start
 * non-null. SetLink copies identity from a street link, and SetNameFromOtherFields fills Name from
 * the most specific field that holds data.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Geocoding
{
    [JSONSerializable]
    public class LocationSearchSuggestion : ISearchSuggestion
    {
        /// <summary>
        /// Constructor defaults that mark StreetNumber and RegionLevel as not set.
        /// </summary>
        public const int InvalidStreetNumber = -1;
        public const int InvalidRegionLevel = -999;

        public LocationSearchSuggestion()
        {
            Location = LatLon.Empty;
            BoundingBox = null;
            Confidence = 0;

            StreetNumber = InvalidStreetNumber;
            StreetName = null;

            RegionLevel = InvalidRegionLevel;
            // Empty arrays rather than null, though setters may still assign null, which
            // SetNameFromOtherFields checks for.
            Regions = new string[0];
            Subregions = new string[0];

            PostCode = null;
            Country = Country.Unknown;

            LinkId = 0;
            Vendor = null;

            DisplayText = string.Empty;

            Name = null;

            PoiTypes = new PoiType[0];

            CustomData = new Dictionary<string, object>();
        }

        /// <summary>
        /// The constructor does not set ResultType, so it starts at the enum's default value.
        /// Unlike most members, ResultType, Confidence and DisplayText lack OptionalMember.
        /// </summary>
        [Serialize]
        public LocationSearch.ResultType ResultType { get; set; }

        [Serialize, OptionalMember]
        public LatLon Location { get; set; }

        [Serialize, OptionalMember]
        public BoundingBox BoundingBox { get; set; }

        [Serialize]
        public double Confidence { get; set; }

        [Serialize, OptionalMember]
        public string Name { get; set; }

        [Serialize, OptionalMember]
        public Int32 StreetNumber { get; set; }

        [Serialize, OptionalMember]
        public string StreetName { get; set; }

        [Serialize, OptionalMember]
        public Int32 RegionLevel { get; set; }

        [Serialize, OptionalMember]
        public string[] Regions { get; set; }
        [Serialize, OptionalMember]
        public string[] Subregions { get; set; }

        [Serialize, OptionalMember]
        public string PostCode { get; set; }

        [Serialize, OptionalMember]
        public Country Country { get; set; }

        [Serialize, OptionalMember]
        public UInt64 LinkId { get; set; }
        [Serialize, OptionalMember]
        public string Vendor { get; set; }

        [Serialize, OptionalMember]
        public PoiType[] PoiTypes { get; set; }
        
        [Serialize]
        public string DisplayText { get; set; }

        [Serialize, OptionalMember]
        public IAddressData Address { get; set; }

        [Serialize, OptionalMember]
        public Dictionary<string, object> CustomData { get; set; }

        /// <summary>
        /// Returns the display string for this location.
        /// </summary>
        public override string ToString()
        {
            // DisplayText starts as an empty string, so this returns empty rather than null unless
            // a setter assigns null.
            return DisplayText;
        }

        internal void SetLink(StreetLink link)
        {
            // A null link leaves LinkId and Vendor unchanged, which is 0 and null right after
            // construction.
            if(link != null)
            {
                LinkId = link.LinkId;
                Vendor = link.Vendor;
            }
        }

        internal void SetNameFromOtherFields()
        {
            // Precedence runs: post code for post-code results, even when PostCode is null; then a
            // non-empty street name; then the first subregion; then the first region; then the
            // country's name. For example, an empty StreetName with two subregions gives the first
            // subregion.
            if(ResultType == LocationSearch.ResultType.PostCode)
            {
                Name = PostCode;
                return;
            }

            if(!string.IsNullOrEmpty(StreetName))
            {
                Name = StreetName;
                return;
            }

            if(!ArrayUtils.IsNullOrEmpty(Subregions))
            {
                Name = Subregions[0];
                return;
            }

            if(!ArrayUtils.IsNullOrEmpty(Regions))
            {
                Name = Regions[0];
                return;
            }

            Name = Zennetia.SyraLor.CountryToString.ToString(Country);
        }
    }
}
