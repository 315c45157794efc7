using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.Internal
{
    public partial class TableBasedConfidenceProfile
    {
        /// <summary>
        /// Builds the table from CSV lines: the key, then one weight per ConfidencePart.
        /// </summary>
        internal TableBasedConfidenceProfile(string[] lines)
            : this(lines.ConvertAll(parseLine))
        {
        }
    }
}
