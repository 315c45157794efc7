using System.Collections.Generic;
using Zennetia.SyraLor.Addresses;

namespace Support
{
    /// <summary>
    /// The layout of one address format: the fields on a single line, and the fields of each line
    /// of the multi-line form. Entries are the "{n}" placeholders of the fields' FormatIndex,
    /// together with the literal separators between them.
    /// </summary>
    internal class FormatDefinition
    {
        public List<string> LongLineFormat = new List<string>();
        public List<List<string>> MultiLineFormat = new List<List<string>>();
    }

    /// <summary>
    /// Ties an address field to the name it is known by in the format files and to its position
    /// in the format arguments.
    /// </summary>
    internal class AddressFieldInfo
    {
        public readonly AddressField AddressField;
        public readonly string FieldName;
        public readonly int FormatIndex;

        public AddressFieldInfo(AddressField addressField, string fieldName, int formatIndex)
        {
            AddressField = addressField;
            FieldName = fieldName;
            FormatIndex = formatIndex;
        }
    }
}
