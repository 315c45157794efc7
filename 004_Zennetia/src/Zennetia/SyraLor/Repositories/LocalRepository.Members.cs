using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.Repositories
{
    /// <summary>
    /// The names under which the geocoders ask a local repository for a country's data.
    /// </summary>
    public abstract partial class LocalRepository
    {
        /// <summary>
        /// The region lookups the autocomplete geocoder may search in the country.
        /// </summary>
        internal RegionLookup[] GetAcceptableSubregions(Country country)
        {
            return GetCountryBlocks(country);
        }

        /// <summary>Adds the country's address files (drill-down stores) to the list.</summary>
        internal void GetActiveDatasetsInCountry(List<DrillDownGeoCoder2> dataSets, Country country)
        {
            AppendCountryEntries(dataSets, country);
        }

        internal bool HasLocalDataInCountry(Country country)
        {
            return IsCountryAvailable(country);
        }

        internal IGeoCoder GetParser(Country country)
        {
            return GetGeoCoder(country);
        }

        /// <summary>
        /// Whether the country writes the street number before the street ("12 Main St") or
        /// after it ("Hauptstrasse 12"), as the country's map data says under "Address
        /// Convention"; Unknown when no file of the country says.
        /// </summary>
        internal AddressConvention GetCountryConvention(Country country)
        {
            foreach (var repository in GetRepositoriesForCountry(country))
            {
                var value = repository.GetCountryMetadata(country, "Address Convention");
                AddressConvention convention;
                if (value != null && EnumHelper<Enum>.TryParse(value, out convention))
                    return convention;
            }
            return AddressConvention.Unknown;
        }
    }
}
