using Xunit;
using Zennetia.SyraLor.Addresses;

namespace Zennetia.Tests
{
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

            // Splitting at the cursor moves the text after it into every candidate's words.
            var split = uk.SplitAt(8);
            Assert.Equal("street", split.PrimarySuggestion.Words[0]);
            Assert.Equal("high", split.PrimaryQuery);
        }
    }
}
