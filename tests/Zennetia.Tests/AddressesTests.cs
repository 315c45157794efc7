using System.Linq;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;

namespace Zennetia.Tests
{
    public class AddressesTests
    {
        private static StructuredAddressData Address(Country country, string number, string street, string city, string state, string postcode)
        {
            return new StructuredAddressData
            {
                StreetNumber = number, StreetNames = new[] { street }, City = city, State = state, PostCode = postcode, Country = country
            };
        }

        [Fact]
        public void AddressIsFormattedForItsCountryAndReadBackFromJson()
        {
            var formatter = AddressFormatter.Default;
            var us = Address(Country.USA, "12", "Main St", "Springfield", "IL", "62701");
            Assert.Equal("12 Main St, Springfield, IL 62701", formatter.GetLongLineForm(us, null));
            Assert.Equal("12 Main St, Springfield, IL 62701, USA", formatter.GetLongLineFormWithCountry(us, null));
            // Lines whose fields are all empty (unit/building, suburb) are left out.
            Assert.Equal(new[] { "12 Main St", "Springfield IL 62701" }, formatter.GetLines(us, null).ToArray());

            var back = new StructuredAddressData();
            back.FromJSON(new JSONObject(us.ToJSON().ToString()));
            Assert.Equal(Country.USA, back.Country);
            Assert.Equal(formatter.GetLongLineForm(us, null), formatter.GetLongLineForm(back, null));

            // The one-line form parses back into the fields the geocoder searches by.
            StreetAddressMatch[] matches;
            GeoCoderIntDesktop.Instance.Prepare(formatter.GetLongLineForm(us, null), out matches, Country.USA, false, null);
            var parsed = matches.Single();
            Assert.Equal(new object[] { 12, "Main St", "Springfield", "IL", "62701" }, new object[] { parsed.number, parsed.name, parsed.city, parsed.region, parsed.postcode });
            Assert.Equal("Illinois", GeoCoderInt.LengthenState(parsed.region, Country.USA));
        }

        [Fact]
        public void CultureChoosesTheFormatAndUnknownCulturesFallBackToUs()
        {
            var formatter = AddressFormatter.Default;
            var de = Address(Country.Germany, "5", "Hauptstrasse", "Berlin", null, "10115");
            Assert.Equal("Hauptstrasse 5, 10115 Berlin", formatter.GetLongLineForm(de, null));
            // Parsed back, the number follows the street and the postcode leads the city.
            StreetAddressMatch[] matches;
            GeoCoderIntDesktop.Instance.Prepare(formatter.GetLongLineForm(de, null), out matches, Country.Germany, false, null);
            Assert.Equal(new object[] { 5, "Hauptstrasse", "Berlin", "10115" }, new object[] { matches[0].number, matches[0].name, matches[0].city, matches[0].postcode });
            Assert.Equal("5 Hauptstrasse, Berlin, 10115", formatter.GetLongLineForm(de, "xx-XX"));
            Assert.Equal("Deutschland", formatter.GetCountryString(Country.Germany, "de-DE"));
            Assert.Equal("Germany", formatter.GetCountryString(Country.Germany, "en-US"));
        }

        [Fact]
        public void AddressWithoutStreetGetsTheSameLinesEachTime()
        {
            // No street, no city: the county, missing from the format, goes before the state on each call.
            var formatter = new AddressFormatter();
            var address = new StructuredAddressData { County = "Cook", State = "IL", PostCode = "60601", Country = Country.USA };
            Assert.Equal(new[] { "Cook IL 60601" }, formatter.GetLines(address, null).ToArray());
            Assert.Equal(new[] { "Cook IL 60601" }, formatter.GetLines(address, null).ToArray());
        }
    }
}
