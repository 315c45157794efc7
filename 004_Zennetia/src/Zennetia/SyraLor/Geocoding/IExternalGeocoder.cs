/*
 * Contract for an outside geocoding service. It exposes a dictionary of string arguments and
 * geocodes either one free-text address or separate city, region and postcode fields within a
 * country, returning an array of candidate addresses.
 */
using System.Collections.Generic;
using System.Web;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internationalization;

namespace Zennetia.SyraLor.Geocoding
{
    [Unobfuscated]
    internal interface IExternalGeocoder
    {
        [Unobfuscated]
        Dictionary<string, string> Arguments { get; }

        [Unobfuscated]
        GeocodeAddress[] Geocode(string address, Country cntry);

        [Unobfuscated]
        GeocodeAddress[] Geocode(string address, string city, string region, string postalCode, Country country);
    }
}
