using System;
using System.Web;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Server side interface for Internet BlackBox Geocoding
    /// </summary>
    public class JSONGeocoder : JSONHandler
    {
        // Timeout for this service
        private const int fiveSeconds = 5 * 1000;

        /// <summary>
        /// Blank constructor.
        /// </summary>
        public JSONGeocoder() : base()
        {
        }
        
        #region Server side methods

        #region Finding matches a single one line address
        /// <summary>Geocodes a Freeform address.</summary>
        /// <param name="address">One line address</param>
        /// <param name="country">Country Code of the country where the address is. Used to improve performance</param>
        /// <returns>Array of GeocodeAddress, representing the best candidates of locations of that address</returns>
        [JsonRpcMethod("GeoCode", false)]
        [MaximumExpectedProcessingTime(fiveSeconds)]
        public GeocodeAddress[] GeoCode(string address, string country)
        {
            // Case-insensitive parse of the country name; an unknown value throws
            // ArgumentException before any geocoding or counting happens.
            Country GEOCountry = (Country)Enum.Parse(typeof(Country), country, true);
            return GeoCode(new OneLineGeoCodeArgs() { OneLineAddress = address, Country = GEOCountry });
        }

        /// <summary>Geocodes a Freeform address.</summary>
        /// <param name="mode">Whether to use internal or external geocoder or an external fallback</param>
        /// <param name="address">One line address</param>
        /// <param name="country">Country Code of the country where the address is. Used to improve performance</param>
        /// <returns>Array of GeocodeAddress, representing the best candidates of locations of that address</returns>
        [JsonRpcMethod("GeoCode", false)]
        [MaximumExpectedProcessingTime(fiveSeconds)]
        public GeocodeAddress[] GeoCode(string address, string country, ExternalGeoCodeMode mode)
        {
            Country GEOCountry = (Country)Enum.Parse(typeof(Country), country, true);
            var args = new OneLineGeoCodeArgs() { OneLineAddress = address, Country = GEOCountry };
            // EXTERNALONLY disables the internal geocoder, EXTERNALFALLBACK keeps both as the args
            // defaults, and any other mode disables the external one.
            switch (mode)
            {
                case ExternalGeoCodeMode.EXTERNALONLY:
                    args.UseInternalGeocoder = false;
                    break;

                case ExternalGeoCodeMode.EXTERNALFALLBACK:
                    break;

                default:
                    args.UseExternalGeocoder = false;
                    break;
            }
            return GeoCode(args);
        }

        /// <summary>Geocodes a Freeform address.</summary>        
        /// <param name="address">One line address</param>
        /// <param name="country">Country Code of the country where the address is. Used to improve performance</param>
        /// <param name="maxResults">The maximum number of results to return.</param>
        /// <returns>Array of GeocodeAddress, representing the best candidates of locations of that address</returns>
        [JsonRpcMethod("GeoCodeTruncate", false)]
        [MaximumExpectedProcessingTime(fiveSeconds)]
        public GeocodeAddress[] GeoCode(string address, string country, int maxResults)
        {
            Country GEOCountry = (Country)Enum.Parse(typeof(Country), country, true);
            // The truncating form always uses only the internal geocoder.
            return GeoCode(new OneLineGeoCodeArgs() { OneLineAddress = address, Country = GEOCountry, MaxResults = maxResults, UseExternalGeocoder = false });
        }

        /// <summary>
        /// Geocodes a Freeform address.
        /// </summary>
        /// <param name="args">The arguments for address.</param>
        /// <returns>Array of GeocodeAddress, representing the best candidates of locations of that address</returns>
        [JsonRpcMethod("GeoCode", false)]
        [MaximumExpectedProcessingTime(fiveSeconds)]
        public GeocodeAddress[] GeoCode(OneLineGeoCodeArgs args)
        {
            // The per-user count is recorded before the lookup, so it counts attempts, while the
            // global statistic below is bumped only if GeoCode returns without throwing.
            if (user != null)
                user.GeoCodeDone(args.Country);

            GeocodeAddress[] results = GeoCoder.GeoCode(args);
            GeoStreamStatistics.IncrementGeocodes();
            return results;
        }
        #endregion

        #region Finding matches a one line address or a structured address

        /// <summary>Geocodes a structured address.</summary>
        /// <param name="args">The structured address to geocode.</param>
        /// <returns>Array of GeocodeAddress, representing the best candidates of locations of that address</returns>
        [JsonRpcMethod("GeoCode", false)]
        [MaximumExpectedProcessingTime(fiveSeconds)]
        public GeocodeAddress[] GeoCode(StructuredGeoCodeArgs args)
        {
            if (user != null)
                user.GeoCodeDone(args.Country);

            GeocodeAddress[] results = GeoCoder.GeoCode(args);
            GeoStreamStatistics.IncrementGeocodes();
            return results;
        }

        /// <summary>Geocodes a structured address.</summary>
        /// <param name="args">The structured address to geocode.</param>
        /// <returns>Array of GeocodeAddress, representing the best candidates of locations of that address</returns>
        [JsonRpcMethod("GeoCode", false)]
        [MaximumExpectedProcessingTime(fiveSeconds)]
        public GeocodeAddress[] GeoCode(ExtendedStructuredGeoCodeArgs args)
        {
            if (user != null)
                user.GeoCodeDone(args.Country);

            GeocodeAddress[] results = GeoCoder.GeoCode(args);
            GeoStreamStatistics.IncrementGeocodes();
            return results;
        }

        /// <summary>Geocodes a structured address.</summary>
        /// <param name="address">The Number and Street (Number + StreetName + StreetType)</param>
        /// <param name="city">City</param>
        /// <param name="region">Region (State or Province)</param>
        /// <param name="postalcode">PostalCode</param>
        /// <param name="country">Country Code of the country where the address is. Used to improve performance</param>
        /// <returns>Array of GeocodeAddress, representing the best candidates of locations of that address</returns>
        [JsonRpcMethod("GeoCodeExtended", false)]
        [MaximumExpectedProcessingTime(fiveSeconds)]
        public GeocodeAddress[] GeoCode(string address, string city, string region, string postalcode, string country)
        {
            Country GEOCountry = (Country)Enum.Parse(typeof(Country), country, true);
            // Unlike the one-line forms, this leaves the external geocoder setting at the args
            // default.
            return GeoCode(new StructuredGeoCodeArgs()
            {
                Address = address,
                City = city,
                Region = region,
                PostalCode = postalcode,
                Country = GEOCountry
            });
        }

        /// <summary>Geocodes a structured address.</summary>        
        /// <param name="address">The Number and Street (Number + StreetName + StreetType)</param>
        /// <param name="city">City</param>
        /// <param name="region">Region (State or Province)</param>
        /// <param name="postalcode">PostalCode</param>
        /// <param name="country">Country Code of the country where the address is. Used to improve performance</param>
        /// <param name="maxResults">The maximum number of candidates to return.</param>
        /// <returns>Array of GeocodeAddress, representing the best candidates of locations of that address</returns>
        [JsonRpcMethod("GeoCodeExtendedTruncate", false)]
        [MaximumExpectedProcessingTime(fiveSeconds)]
        public GeocodeAddress[] GeoCode(string address, string city, string region, string postalcode, string country, int maxResults)
        {
            Country GEOCountry = (Country)Enum.Parse(typeof(Country), country, true);
            return GeoCode(new StructuredGeoCodeArgs()
            {
                Address = address,
                City = city,
                Region = region,
                PostalCode = postalcode,
                Country = GEOCountry,
                MaxResults = maxResults
            });
        }

        /// <summary>
        /// Maps separate street parts to the extended structured args; country is parsed the same
        /// case-insensitive way as the other forms.
        /// </summary>
        [JsonRpcMethod("StructuredGeoCode", false)]
        [MaximumExpectedProcessingTime(fiveSeconds)]
        public GeocodeAddress[] StructuredGeoCode(int number, string prefix, string typeBefore, string name, string typeAfter, string suffix, 
            string city, string region, string postalCode, string country, int maxResults)
        {
            Country GEOCountry = (Country)Enum.Parse(typeof(Country), country, true);
            return GeoCode(new ExtendedStructuredGeoCodeArgs()
            {
                Number = number,
                Prefix = prefix,
                StreetTypeBefore = typeBefore,
                Name = name,
                StreetTypeAfter = typeAfter,
                Suffix = suffix,
                City = city,
                Region = region,
                PostalCode = postalCode,
                Country = GEOCountry,
                MaxResults = maxResults
            });
        }
        #endregion
        
        /// <summary>Performs reverse geocoding. Finds and returns the closest named location to a location.</summary>
        /// <param name="location">The position of the point</param>
        /// <returns>The closest named position to a given location</returns>
        [JsonRpcMethod("ReverseGeoCode", true)]
        [MaximumExpectedProcessingTime(int.MaxValue)]
        public Address ReverseGeoCode(LatLon location)
        {
            // Reverse lookups count the user only after a non-null result, since the country comes
            // from that result; the global statistic counts every call that returns.
            Address result = GeoCoder.ReverseGeoCode(location);
            if (user != null && result != null)
                user.ReverseGeoCodeDone(result.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return result;
        }

        /// <summary>Performs reverse geocoding. Finds and returns the closest named location to a location.</summary>
        /// <param name="location">The position of the point</param>
        /// <param name="units">unit in which to calculate the distance</param>
        /// <returns>The closest named address to a given location</returns>
        /// <remarks>Use version which accepts ReverseGeoCodeArgs as an argument in favour of this one.</remarks>
        [System.Obsolete("Calculate distance in client code")]
        [MaximumExpectedProcessingTime(int.MaxValue)]
        [JsonRpcMethod("ReverseGeoCodeWithDistance", true)]
        public object[] ReverseGeoCode(LatLon location, string units)
        {
            // Case-insensitive; an unknown unit name throws before the lookup.
            DistanceUnit DUnits = (DistanceUnit)Enum.Parse(typeof(DistanceUnit), units, true);
    
            double distance = 0;
            GeoCodeFull full = GeoCoder.ReverseGeoCodeFull(location);
            // Distance is measured from the input point to the result's intersection, in the
            // requested unit.
            if (full != null)
                distance = full.Intersection.DistanceTo(location, DUnits);

            if (user != null && full != null)
                user.ReverseGeoCodeDone(full.Address.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return new object[] { full != null ? full.Address : null, distance };
        }        

        /// <summary>
        /// Performs Reverse Geocoding using a Vector.
        /// Returns an Address based on the location, Heading and last address specified in the Vector.
        /// </summary>
        /// <param name="location">The Vector.</param>
        /// <param name="lastLocation">Not used.</param>
        /// <param name="lastAddress">The last known Address.</param>
        /// <returns>The Address for the specified Vector.</returns>
        /// <remarks>Use version which accepts ReverseGeoCodeArgs as an argument.</remarks>
        [System.Obsolete]        
        [MaximumExpectedProcessingTime(int.MaxValue)]
        [JsonRpcMethod("ReverseGeoCodeVector", true)]
        public Address ReverseGeoCode(Vector location, Vector lastLocation, Address lastAddress)
        {

            // Only the vector's position and heading are used; lastLocation is ignored and
            // lastAddress supplies previous street names, so lastAddress must not be null.
            GeoCodeFull result = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(location.Location)
            {
                Heading = location.Heading,
                LastNames = lastAddress.Names
            });

            if (user != null && result != null)
                user.ReverseGeoCodeDone(result.Address.Country);

            GeoStreamStatistics.IncrementReverseGeocodes();

            return result != null ? result.Address : null;
        }
        
        /// <summary>Performs reverse geocoding. Finds and returns the closest named location to a location.</summary>
        /// <param name="location">The position of the point</param>
        /// <returns>If Intersection is non-null,the closest named address to a given location</returns>
        /// <remarks>Use version which accepts ReverseGeoCodeArgs as an argument.</remarks>
        [System.Obsolete("RGCFull calls now use a struct for the parameters")]
        [JsonRpcMethod("ReverseGeoCodeFull", true)]
        [MaximumExpectedProcessingTime(int.MaxValue)]
        public GeoCodeFull ReverseGeoCodeFull(LatLon location)
        {
            GeoCodeFull fullResult = GeoCoder.ReverseGeoCodeFull(location);
            if (user != null && fullResult != null)
                user.ReverseGeoCodeDone(fullResult.Address.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return fullResult;
        }

        /// <summary>Find the closest intersection to a given point considering a given heading.</summary>
        /// <param name="args">A structure containing all the parameters needed by the reverse geocodor.</param>
        /// <returns>If Intersection is non-null,the closest intersection to a given point</returns>
        [MaximumExpectedProcessingTime(int.MaxValue)]
        [JsonRpcMethod("ReverseGeoCodeFull", true)]
        public GeoCodeFull ReverseGeoCodeFull(ReverseGeoCodeArgs args)
        {
            // The args form carries every reverse lookup option, and the older overloads below
            // each build one of these args.
            GeoCodeFull fullResult = GeoCoder.ReverseGeoCodeFull(args);
            if (user != null && fullResult != null)
                user.ReverseGeoCodeDone(fullResult.Address.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return fullResult;
        }

        /// <summary>
        /// Performs reverse geocoding. Finds and returns the link the closest named location relates to.
        /// </summary>
        /// <param name="args">Search parameters.</param>
        /// <returns>If Intersection is non-null,the closest named address to a given location</returns>
        [JsonRpcMethod("ReverseGeoCodeToLink", true)]
        [MaximumExpectedProcessingTime(int.MaxValue)]
        public LogicalStreetLink ReverseGeoCodeToLink(ReverseGeoCodeArgs args)
        {
            // Returns the street link the nearest named location lies on, counted against the
            // link's country.
            LogicalStreetLink result = GeoCoder.ReverseGeoCodeToLink(args);
            if (user != null && result != null)
                user.ReverseGeoCodeDone(result.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return result;
        }
        
        /// <summary>Find the closest intersection to a given point considering a given street travel heading.</summary>
        /// <param name="location">The point around which we want to search for intersections.</param>
        /// <param name="heading">A direction where to search for the intersection.</param>
        /// <returns>If Intersection is non-null,the closest intersection to a given point</returns>
        /// <remarks>Use version which accepts ReverseGeoCodeArgs as an argument.</remarks>
        [System.Obsolete("RGCFull calls now use a struct for the parameters")]
        [MaximumExpectedProcessingTime(int.MaxValue)]
        [JsonRpcMethod("ReverseGeoCodeFullHeading", true)]
        public GeoCodeFull ReverseGeoCodeFull(LatLon location, double heading)
        {
            GeoCodeFull fullResult = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(location) { Heading = heading });
            if (user != null && fullResult != null)
                user.ReverseGeoCodeDone(fullResult.Address.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return fullResult;
        }

        /// <summary>Find the closest intersection to a given point considering an array of last previous known street names.</summary>
        /// <param name="location">The point around which we want to search for intersections.</param>
        /// <param name="lastNames">An array of previous known street names.</param>
        /// <returns>If Intersection is non-null,the closest intersection to a given point</returns>
        /// <remarks>Use version which accepts ReverseGeoCodeArgs as an argument.</remarks>
        [System.Obsolete("RGCFull calls now use a struct for the parameters")]
        [MaximumExpectedProcessingTime(int.MaxValue)]
        [JsonRpcMethod("ReverseGeoCodeFullExtended", true)]
        public GeoCodeFull ReverseGeoCodeFull(LatLon location, string[] lastNames)
        {
            GeoCodeFull fullResult = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(location) { LastNames = lastNames });
            if (user != null && fullResult != null)
                user.ReverseGeoCodeDone(fullResult.Address.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return fullResult;
        }

        /// <summary>Find the closest intersection to a given point considering a max distance search and an array of last previous known street names.</summary>
        /// <param name="location">The point around which we want to search for intersections.</param>
        /// <param name="lastNames">An array of previous known street names.</param>
        /// <param name="maxDist">How far can the intersection be from the point specified. In meters.</param>
        /// <returns>If Intersection is non-null,the closest intersection to a given point</returns>
        /// <remarks>Use version which accepts ReverseGeoCodeArgs as an argument.</remarks>
        [System.Obsolete("RGCFull calls now use a struct for the parameters")]
        [MaximumExpectedProcessingTime(int.MaxValue)]
        [JsonRpcMethod("ReverseGeoCodeFullExtended2", true)]
        public GeoCodeFull ReverseGeoCodeFull(LatLon location, string[] lastNames, double maxDist)
        {
            GeoCodeFull fullResult = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(location) { LastNames = lastNames, MaxDistance = maxDist });
            if (user != null && fullResult != null)
                user.ReverseGeoCodeDone(fullResult.Address.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return fullResult;
        }

        /// <summary>Find the closest intersection to a given point considering a max distance search and an array of last previous known street names.</summary>
        /// <param name="location">The point around which we want to search for intersections.</param>
        /// <param name="lastNames">An array of previous known street names.</param>
        /// <param name="globalFallback">Whether to use a global fallback rather than a per-country one.</param>
        /// <param name="maxDist">How far can the intersection be from the point specified. In meters.</param>
        /// <returns>If Intersection is non-null,the closest intersection to a given point</returns>
        /// <remarks>Use version which accepts ReverseGeoCodeArgs as an argument.</remarks>
        [JsonRpcMethod("ReverseGeoCodeFullExtended3", true)]
        [MaximumExpectedProcessingTime(int.MaxValue)]
        [System.Obsolete("RGCFull calls now use a struct for the parameters")]
        public GeoCodeFull ReverseGeoCodeFull(LatLon location, string[] lastNames, double maxDist, bool globalFallback)
        {
            GeoCodeFull fullResult = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(location) { LastNames = lastNames, MaxDistance = maxDist, Global = globalFallback });
            if (user != null && fullResult != null)
                user.ReverseGeoCodeDone(fullResult.Address.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return fullResult;
        }

        /// <summary>Find the closest intersection to a given point considering a max distance search and an array of last previous known street names.</summary>
        /// <param name="location">The point around which we want to search for intersections.</param>
        /// <param name="lastNames">An array of previous known street names.</param>
        /// <param name="globalFallback">Whether to use a global fallback rather than a per-country one.</param>
        /// <param name="maxDist">How far can the intersection be from the point specified. In meters.</param>
        /// <param name="mode">Reverse Geocode Mode, search radius increments.</param>
        /// <returns>If Intersection is non-null,the closest intersection to a given point</returns>
        /// <remarks>Use version which accepts ReverseGeoCodeArgs as an argument.</remarks>
        [JsonRpcMethod("ReverseGeoCodeFullExtended4", true)]
        [MaximumExpectedProcessingTime(int.MaxValue)]
        [System.Obsolete("RGCFull calls now use a struct for the parameters")]
        public GeoCodeFull ReverseGeoCodeFull(LatLon location, string[] lastNames, double maxDist, bool globalFallback, ReverseGeoCodeMode mode)
        {
            GeoCodeFull fullResult = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(location) { LastNames = lastNames, MaxDistance = maxDist, Global = globalFallback, Mode = mode });
            if (user != null && fullResult != null)
                user.ReverseGeoCodeDone(fullResult.Address.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return fullResult;
        }

        /// <summary>Find the closest intersection to a given point considering a request heading, a close cross street override, a global fallback option and request accuracy mode.</summary>
        /// <param name="location">The point around which we want to search for intersections.</param>
        /// <param name="lastNames">An array of previous known street names.</param>
        /// <param name="maxDist">How far can the intersection be from the point specified. In meters.</param>
        /// <param name="heading">A direction where to search for the intersection.</param>
        /// <param name="globalFallback">Whether to use a global fallback rather than a per-country one.</param>
        /// <param name="mode">How accurate do the results need to be. Less accurate results return faster.</param>
        /// <param name="crossStreetDist">Distance away from a road a cross street can be.</param>
        /// <returns>If Intersection is non-null,the closest intersection to a given point</returns>
        /// <remarks>Use version which accepts ReverseGeoCodeArgs as an argument.</remarks>
        [MaximumExpectedProcessingTime(int.MaxValue)]
        [JsonRpcMethod("ReverseGeoCodeFullExtended7", true)]
        [System.Obsolete("RGCFull calls now use a struct for the parameters")]
        public GeoCodeFull ReverseGeoCodeFull(LatLon location, string[] lastNames, double maxDist, double heading, bool globalFallback, ReverseGeoCodeMode mode, double crossStreetDist)
        {
            // Sets every option except the ones ReverseGeoCodeArgs receives by default, so this
            // overload covers all the others.
            GeoCodeFull fullResult = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(location) { LastNames = lastNames, MaxDistance = maxDist, Heading = heading, Global = globalFallback, Mode = mode, CrossStreetDist = crossStreetDist });
            if (user != null && fullResult != null)
                user.ReverseGeoCodeDone(fullResult.Address.Country);
            GeoStreamStatistics.IncrementReverseGeocodes();
            return fullResult;
        }
        
        #endregion
    }
}
