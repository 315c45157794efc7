using System;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Util;

namespace Support
{
    /// <summary>
    /// Abstract with only static members, so it is never instantiated; every call goes through the
    /// repository passed in.
    /// </summary>
    abstract class GeocoderClient
    {
        #region Public API

        #region One-line Forward Geocoding

        /// <summary>
        /// Executes a one line geocode operation that translates a supplied intersection,address or place into a 
        /// latitude and longitude coordinate pair. The service automatically detects the input type.
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="args">
        /// A <see cref="OneLineGeoCodeArgs"/> that contains the location to geocode.
        /// You may also specify the country of the location to assist with disambiguation
        /// in the event an ambiguous location is supplied.
        /// </param>
        /// <returns>A fully filled-in Address class.</returns>
        /// <example>
        /// The following code example shows the steps required to perform geocode:<br/>
        /// <code language="C#">
        /// var repository = new GeoStreamRepository("username", "password");
        /// var args = new OneLineGeoCodeArgs("100 Example Street, Springfield");
        /// GeocodeAddress[] results = GeocoderClient.GeoCode(repository, args);
        /// Console.WriteLine("{0},{1}", results[0].Lat, results[0].Lon);
        /// </code>
        /// </example>
        /// <exception cref="ZennetiaGeoCodeException">
        /// Thrown if there was problem communicating with the service or if the 
        /// submitted expedite geocode request was invalid.</exception>
        /// <include file='Docs/CommonExceptions.xml' path='exceptions/exception[@name="GeoCode" or @name="UserError" or @name="UI" or @name="AI" or @name="AE" or @name="BT" or @name="III" or @name="III2"]'/>
        /// <include file='Docs/CommonExceptions.xml' path='exceptions/exception[@name="AuthToken"]'/>
        public static GeocodeAddress[] GeoCode(GeoStreamRepository repository, OneLineGeoCodeArgs args)
        {
            // Array.CopyTo casts each element to GeocodeAddress and throws if any element is
            // another type; null elements copy as null. A null service result throws here at
            // geocodes.Length, unlike the overloads that use ToGeocodeAddressArray.
            var geocodes = (object[])repository.Invoke("Geocoder.ashx", "GeoCode", args);
            var converted = new GeocodeAddress[geocodes.Length];
            geocodes.CopyTo(converted, 0);
            return converted;
        }

        /// <summary>
        /// Executes a geocode operation that translates a supplied intersection,address or place into a 
        /// latitude and longitude coordinate pair.
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="args">
        /// A <see cref="StructuredGeoCodeArgs"/> that contains the location to geocode.
        /// You may also specify the country of the location to assist with disambiguation
        /// in the event an ambiguous location is supplied.
        /// </param>
        /// <returns>A fully filled-in Address class.</returns>
        /// <exception cref="ZennetiaGeoCodeException">
        /// Thrown if there was problem communicating with the service or if the 
        /// submitted expedite geocode request was invalid.</exception>
        /// <include file='Docs/CommonExceptions.xml' path='exceptions/exception[@name="GeoCode" or @name="UserError" or @name="UI" or @name="AI" or @name="AE" or @name="BT" or @name="III" or @name="III2"]'/>
        /// <include file='Docs/CommonExceptions.xml' path='exceptions/exception[@name="AuthToken"]'/>
        public static GeocodeAddress[] GeoCode(GeoStreamRepository repository, StructuredGeoCodeArgs args)
        {
            // Same remote operation name as the one-line overload; only the type of args tells the
            // two requests apart. A null result throws here rather than giving an empty array.
            var geocodes = (object[])repository.Invoke("Geocoder.ashx", "GeoCode", args);
            var converted = new GeocodeAddress[geocodes.Length];
            geocodes.CopyTo(converted, 0);
            return converted;
        }

        public static GeocodeAddress[] GeoCode(GeoStreamRepository repository, ExtendedStructuredGeoCodeArgs args)
        {
            // Goes through ToGeocodeAddressArray, so a null or empty service result comes back as
            // an empty array, never null.
            var geocodes = (object[])repository.Invoke("Geocoder.ashx", "GeoCode", args);
            return ToGeocodeAddressArray(geocodes);
        }

        /// <summary>
        /// Sends all requests in one MultiInvoke call. Result i belongs to args[i], so the response
        /// order must match the order of args.
        /// </summary>
        internal static GeocodeAddress[][] GeoCodeBatch(GeoStreamRepository repository, StructuredGeoCodeArgs[] args)
        {
            // A direct cast: it throws if MultiInvoke returns anything other than a JSONResponse
            // array.
            var jsonResponses = (JSONResponse[])repository.InvokeMany("Geocoder.ashx", "GeoCode", args);
            var result = new GeocodeAddress[jsonResponses.Length][];

            for (int i = 0; i < jsonResponses.Length; i++)
                result[i] = ToGeocodeAddressArray((object[])jsonResponses[i].result);
            return result;
        }
        #endregion

        #region Classic multi param Forward Geocoding

        /// <summary>
        /// Requests a geocoding operation that translates a street route type and a city
        /// into a latitude and longitude coordinate pair.
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="route">
        /// A <strong>String</strong> that contains the name of the street to geocode.
        /// </param>
        /// <param name="type">
        /// A <strong>String</strong> that contains the type of street to geocode, such as
        /// AV, RD, or ST.
        /// </param>
        /// <param name="city">
        /// A <strong>String</strong> that contains the name of the city that contains the street to
        /// geocode.
        /// </param>
        /// <param name="prevRoute">
        /// A <strong>String</strong> that identifies the street that precedes the street to geocode.
        /// </param>
        /// <param name="country">
        /// A <strong>Country</strong> that identifies the country in which to look for the street.
        /// If <strong>Country.UNKNOWN</strong>, Mapmarker will search the entire database
        /// for the street name.
        /// </param>
        /// <returns>A fully filled-in Address class.</returns>
        /// <exception cref="ZennetiaGeoCodeException">
        /// Thrown if there was problem communicating with the service or if the 
        /// submitted geocode request was invalid.</exception>
        /// <include file='Docs/CommonExceptions.xml' path='exceptions/exception[@name="GeoCode"]'/>
        [Obsolete("Please use Zennetia.SyraLor.GeoCoder")]
        public static GeocodeAddress[] GeoCode(GeoStreamRepository repository, string route, string type,
                                               string prevRoute, string city, Country country)
        {
            // Arguments are sent by position, so their order must match the remote GeoCodeExtended
            // operation. In this signature prevRoute comes before city.
            var geocodes = (object[]) repository.Invoke("Geocoder.ashx", "GeoCodeExtended", route, type, prevRoute, city, country);
            var converted = new GeocodeAddress[geocodes.Length];
            geocodes.CopyTo(converted, 0);
            return converted;
        }

        [Obsolete("Please use Zennetia.SyraLor.GeoCoder")]
        public static GeocodeAddress[] GeoCode(GeoStreamRepository repository, string route, string type,
                                               string prevRoute, string city, Country country, int maxResults)
        {
            // Passing maxResults selects a different remote operation ("GeoCodeExtendedTruncate"),
            // not an extra option on the same one.
            var geocodes = (object[])repository.Invoke("Geocoder.ashx", "GeoCodeExtendedTruncate", route, type, prevRoute, city, country, maxResults);
            var converted = new GeocodeAddress[geocodes.Length];
            geocodes.CopyTo(converted, 0);
            return converted;
        }

        [Obsolete("Please use Zennetia.SyraLor.GeoCoder")]
        public static GeocodeAddress[] GeoCode(GeoStreamRepository repository, string address, Country country)
        {
            // A null service result throws at geocodes.Length.
            var geocodes = (object[])repository.Invoke("Geocoder.ashx", "GeoCode", address, country);
            var converted = new GeocodeAddress[geocodes.Length];
            geocodes.CopyTo(converted, 0);
            return converted;
        }

        /// <summary>
        /// The mode is sent as a third positional argument to the same "GeoCode" operation as the
        /// two-argument overload.
        /// </summary>
        internal static GeocodeAddress[] GeoCode(GeoStreamRepository repository, string address, Country country, ExternalGeoCodeMode mode)
        {
            var geocodes = (object[]) repository.Invoke("Geocoder.ashx", "GeoCode", address, country, mode);
            return ToGeocodeAddressArray(geocodes);
        }

        internal static GeocodeAddress[] GeoCode(GeoStreamRepository repository, int houseNumber, string directional, string roadName, string city,
                                                 string state, string zip, string route, string type, string prevRoute,
                                                 Country country, int maxResults)
        {
            // Eleven positional arguments. Reordering them here, or in the signature, silently
            // sends values into the wrong fields.
            var geocodes =
                (object[]) repository.Invoke("Geocoder.ashx", "StructuredGeoCode", houseNumber, directional,
                                               roadName, city, state, zip, route, type, prevRoute, country, maxResults);
            return ToGeocodeAddressArray(geocodes);
        }

        /// <summary>
        /// The only conversion path that turns a null or empty service result into an empty array.
        /// Elements must all be GeocodeAddress or null, or CopyTo throws.
        /// </summary>
        static GeocodeAddress[] ToGeocodeAddressArray(object[] geocodes)
        {
            if (geocodes != null && geocodes.Length > 0)
            {
                var converted = new GeocodeAddress[geocodes.Length];
                geocodes.CopyTo(converted, 0);
                return converted;
            }
            return new GeocodeAddress[0];
        }
        #endregion

        #region Classic multi param Forward Geocoding

        [Obsolete("Please use Zennetia.SyraLor.GeoCoder")]
        public static GeocodeAddress[] GeoCode(GeoStreamRepository repository, string address, Country country, int maxResults)
        {
            // Passing maxResults selects the "GeoCodeTruncate" operation rather than "GeoCode".
            var geocodes = (object[]) repository.Invoke("Geocoder.ashx", "GeoCodeTruncate", address, country, maxResults);
            var converted = new GeocodeAddress[geocodes.Length];
            geocodes.CopyTo(converted, 0);
            return converted;
        }

        #endregion

        #region Reverse Geocoding

        /// <summary>
        /// Executes a reverse geocode operation that translates a latitude and longitude coordinate pair
        /// into a complete address.
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="location">
        /// A latitude/longitude coordinate pair identifying the point to reverse geocode.
        /// </param>
        /// <returns>A fully filled-in Address class.</returns>
        /// <example>
        /// The following code example shows the steps required to perform geocode:<br/>
        /// <code language="C#">
        /// var repository = new GeoStreamRepository("username", "password");
        /// var lat = -32.7611029; var lon = 151.7017999;
        /// var address = GeocoderClient.ReverseGeoCodeAddress(repository, new LatLon(lat, lon));
        /// Console.WriteLine(address);
        /// </code>
        /// </example>
        /// <exception cref="ZennetiaGeoCodeException">
        /// Thrown if there was problem communicating with the service or if the 
        /// submitted geocode request was invalid.</exception>
        /// <include file='Docs/CommonExceptions.xml' path='exceptions/exception[@name="ReverseGeoCode" or @name="UserError" or @name="NoRightOfWay" or @name="AI" or @name="III" or @name="III2"]'/>
        /// <include file='Docs/CommonExceptions.xml' path='exceptions/exception[@name="AuthToken"]'/>
        internal static Address ReverseGeoCodeAddress(GeoStreamRepository repository, LatLon location)
        {
            // "as" gives null when the response is missing or of another type, so callers must
            // handle null instead of catching a cast exception.
            var response = repository.Invoke("Geocoder.ashx", "ReverseGeoCode", location);
            return response as Address;
        }

        internal static GeoCodeFull ReverseGeoCodeFull(GeoStreamRepository repository, ReverseGeoCodeArgs args)
        {
            // As with the address lookup, a response of another type comes back as null, not an
            // exception.
            var response = repository.Invoke("Geocoder.ashx", "ReverseGeoCodeFull", args);
            return response as GeoCodeFull;
        }

        internal static GeoCodeFull[] ReverseGeoCodeFullBatch(GeoStreamRepository repository, ReverseGeoCodeArgs[] args)
        {
            var jsonResponses = (JSONResponse[]) repository.InvokeMany("Geocoder.ashx", "ReverseGeoCodeFull", args);
            // Unlike the single call, each result is cast directly, so one result of the wrong
            // type throws for the whole batch. A null result stays null in its slot. The order
            // follows args.
            return ArrayUtils.ConvertAll<JSONResponse, GeoCodeFull>(jsonResponses, r => (GeoCodeFull) r.result);
        }

        internal static LogicalStreetLink ReverseGeoCodeLink(GeoStreamRepository repository, ReverseGeoCodeArgs args)
        {
            // This uses a different operation name from the method name: "ReverseGeoCodeToLink". A
            // response of another type comes back as null.
            var response = repository.Invoke("Geocoder.ashx", "ReverseGeoCodeToLink", args);
            return response as LogicalStreetLink;
        }
        #endregion

        #endregion
    }
}
