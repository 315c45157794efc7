/*
 * Holds one process-wide map from each Country to the IExternalGeocoder that serves it, reached
 * through the single Instance. Every method locks the map itself, so threads share one table, and
 * Refresh empties it.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;

namespace Support
{
    internal class GeocoderRegistry : IGeocoderRegistry
    {
        private GeocoderRegistry()
        {
        }

        static readonly GeocoderRegistry instance = new GeocoderRegistry();
        static Dictionary<Country, IExternalGeocoder> geocoderLookup = new Dictionary<Country, IExternalGeocoder>();

        internal static GeocoderRegistry Instance
        {
            get
            {
                return instance;
            }
        }

        public void SetExternalGeocoder(IExternalGeocoder externalGeocoder)
        {
            lock (geocoderLookup)
            {
                // Adds an entry only for countries that have none yet, so a geocoder set earlier
                // with SetCountryGeocoder is kept; call Refresh first to replace all of them.
                foreach (Country countryId in EnumHelper<Enum>.GetAllValues<Country>())
                {
                    if (!geocoderLookup.ContainsKey(countryId))
                        geocoderLookup.Add(countryId, externalGeocoder);
                }
            }
        }

        public void SetCountryGeocoder(IExternalGeocoder externalGeocoder, Country countryId)
        {
            lock (geocoderLookup)
            {
                // Replaces any existing entry for the country, unlike SetExternalGeocoder, which
                // never overwrites.
                if (geocoderLookup.ContainsKey(countryId)) 
                    geocoderLookup.Remove(countryId);

                geocoderLookup.Add(countryId, externalGeocoder);
            }
        }

        public IExternalGeocoder GetCountryGeocoder(Country countryId)
        {
            lock (geocoderLookup)
            {
                // Returns null for a country with no entry, including every country after Refresh.
                return geocoderLookup.ContainsKey(countryId) ? geocoderLookup[countryId] : null;
            }
        }


        public void Refresh()
        {
            lock (geocoderLookup)
            {
                geocoderLookup.Clear();
            }
        }
    }
}
