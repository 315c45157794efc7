/*
 * Describes a free-text place search request and its results. A request carries the query text,
 * the countries to search, a location hint, a timeout and a cap on results. Each suggestion
 * returns a name, a confidence, a location and bounding box, a street number, region and subregion
 * names, a postcode, a country and the address data.
 */
using System;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.Geocoding
{
    public interface ISearchArgs
    {
        string Query { get; set; }
        Country[] Countries { get; set; }
        LatLon LocationHint { get; set; }
        TimeSpan Timeout { get; set; }
        int ResultsLimit { get; set; }
    }

    public interface ISearchSuggestion
    {
        string Name { get; }
        double Confidence { get; }
        LatLon Location { get; }
        BoundingBox BoundingBox { get; }
        int StreetNumber { get; }
        string[] Regions { get; }
        string[] Subregions { get; }
        string PostCode { get; }
        Country Country { get; }
        IAddressData Address { get; }
        string ToString();
    }
}
