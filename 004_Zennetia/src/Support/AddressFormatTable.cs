/*
 * Holds one format string per address format type for a single culture. The constructor seeds six
 * types with empty strings, so the indexer can read any of them before a format is assigned. The
 * setter replaces those entries or adds new ones, and reading a type that was never seeded or set
 * throws KeyNotFoundException.
 */
using Zennetia.SyraLor.Addresses;

namespace Support
{
    internal class AddressFormatTable
    {
        private System.Collections.Generic.Dictionary<AddressFormatType, string> _formats;
        private string _cultureName;

        public AddressFormatTable(string culture)
        {
            // Set only here, through the private setter, so the culture stays fixed for the
            // table's lifetime.
            CultureName = culture;
            _formats = new System.Collections.Generic.Dictionary<AddressFormatType, string>(){{AddressFormatType.ShortLine, string.Empty}, {AddressFormatType.ShortLineWithCity, string.Empty}, {AddressFormatType.LongLine, string.Empty}, {AddressFormatType.LongLineWithCountry, string.Empty}, {AddressFormatType.Lines, string.Empty}, {AddressFormatType.LinesWithCountry, string.Empty}};
        }

        /// <summary>
        /// Name of the culture this formatter uses.
        /// </summary>
        public string CultureName
        {
            get
            {
                return _cultureName;
            }
            private set
            {
                _cultureName = value;
            }
        }

        public string this[AddressFormatType type]
        {
            get
            {
                // Seeded types return an empty string until a format is assigned, never null.
                return _formats[type];
            }
            set
            {
                _formats[type] = value;
            }
        }
    }
}
