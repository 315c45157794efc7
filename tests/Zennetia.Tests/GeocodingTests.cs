using System;
using System.IO;
using System.Reflection;
using Support;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;
using Exports = SyraLor.StandIn.Exports;

namespace Zennetia.Tests
{
    // The engine stand-in holds the registered map data for the process: the classes that register it run one at a time.
    [Collection("map data")]
    public class GeocodingTests
    {
        [Fact]
        public void AutocompleteQuerySplitsNumberStreetAndRegionsByTheCountrysConvention()
        {
            var uk = new Support.AutocompleteQuery("12 High  Street, Leeds,, UK", AddressConvention.StreetNumFirst);
            Assert.Equal(12, uk.StreetNumber);
            Assert.Equal("high street", uk.PrimaryQuery);
            Assert.Equal(new[] { "leeds", "uk" }, uk.PrimarySuggestion.Words);
            Assert.False(uk.IsSimpleQuery);

            var de = new Support.AutocompleteQuery("Hauptstraße 5", AddressConvention.StreetNumLast);
            Assert.Equal(5, de.StreetNumber);
            Assert.Equal("hauptstraße", de.PrimaryQuery);

            // Hangul syllables decompose into several letters each; the whole name is kept.
            var kr = new Support.AutocompleteQuery("세종대로 175", AddressConvention.StreetNumLast);
            Assert.Equal("세종대로", kr.PrimaryQuery);

            // Splitting at the cursor moves the text after it into every candidate's words.
            var split = uk.SplitAt(8);
            Assert.Equal("street", split.PrimarySuggestion.Words[0]);
            Assert.Equal("high", split.PrimaryQuery);
        }

        /// <summary>A new map file holding just these streets.</summary>
        internal static SimpleRepository Map(params Exports.MapStreet[] streets)
        {
            GbInit.Initialize();
            string map = Path.GetTempFileName();
            Exports.ClearRoadLinks();
            foreach (var street in streets)
            {
                street.File = map;
                Exports.AddStreet(street);
            }
            return new SimpleRepository(map);
        }

        /// <summary>Main St, Springfield IL 62701: numbers 1 (west end) to 99 (east end), about 1 km.</summary>
        internal static SimpleRepository MainStreetMap()
        {
            return Map(new Exports.MapStreet { Name = "Main St", City = "Springfield", State = "IL", Postcode = "62701", Country = Country.USA,
                First = 1, Last = 99, Points = new[] { new LatLon(39.80, -89.650), new LatLon(39.80, -89.6383) } });
        }

        // Behind the one-line geocoder's licence check: its choice of map files, then the geocode of the text.
        static GeocodeAddress[] GeoCodeOneLine(string text)
        {
            var files = LocalGeoCoder.Instance.GetDatasetIds(Country.USA);
            return (GeocodeAddress[])typeof(LocalGeoCoder).GetMethod("GeoCodeString", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(LocalGeoCoder.Instance,
                new object[] { text, Country.USA, 0, files, null, new GeocodeSearchCallback(GeoCoderIntDesktop.SearchDatabase), new GeocodeContext().CreateCancelFlag() });
        }

        [Fact]
        public void OneLineAddressIsGeocodedToItsPointOnTheStreetAndAPointToItsNearestAddress()
        {
            using (var map = MainStreetMap())
            using (new WithRepository(map))
            {
                var found = Assert.Single(GeoCodeOneLine("50 Main St, Springfield, IL 62701"));
                Assert.Equal("Main St", found.Street);
                Assert.Equal("62701", found.PostalCode);
                Assert.Equal(50, found.Number);
                Assert.True(found.Location.DistanceTo(new LatLon(39.80, -89.64415), DistanceUnit.METERS) < 1);

                // Behind the reverse geocoder's licence check: 20 m north of number 75.
                var address = GBMarshalHelper.ReverseGeocode(new LatLon(39.8002, -89.6412));
                Assert.Equal(new object[] { 75, "Main St", "Springfield", "IL", "62701", Country.USA },
                    new object[] { address.Number, address.Names[0], address.City, address.Region, address.PostalCode, address.Country });
            }
        }

        [Fact]
        public void NothingMatchesANumberOffTheStreetOrACountryTheMapLacks()
        {
            using (var map = MainStreetMap())
            using (new WithRepository(map))
            {
                Assert.Empty(GeoCodeOneLine("150 Main St, Springfield, IL 62701"));
                Assert.Throws<CountryUnavailableException>(() => LocalGeoCoder.Instance.GetDatasetIds(Country.Canada));
            }
        }
    }
}
