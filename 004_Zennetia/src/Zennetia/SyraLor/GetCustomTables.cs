using System.Collections.Generic;
using Support;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Results for get_custom_tables request.
    /// </summary>
    public class CustomTable
    {

        /// <summary>
        /// Name of the table.
        /// </summary> 
        public string Name;
        /// <summary>
        /// Type of table object.
        /// </summary> 
        public string Type;
        /// <summary>
        /// Collection of table indicies.
        /// </summary> 
        public Dictionary<string, CustomIndex> Indices;
        /// <summary>
        /// Collection of custom table columns.
        /// </summary> 
        public CustomColumn[] Columns;
    }

    /// <summary>
    /// Describes a custom table index.
    /// </summary>
    public partial class CustomIndex
    {
        /// <summary>
        /// Name of the index.
        /// </summary> 
        public string Name;
        /// <summary>
        /// Table name.
        /// </summary> 
        public string TableName;
        /// <summary>
        /// Index type.
        /// </summary> 
        public string Type;
        /// <summary>
        /// Column which relates to the index.
        /// </summary> 
        public string Column;
        

        /// <summary>
        /// Transforms run in the order they were added, and each one receives the previous one's
        /// output.
        /// </summary>
        List<RegexReplacer> corrections = new List<RegexReplacer>();
        internal void AddTransform(RegexReplacer whitelistCorrection)
        {
            corrections.Add(whitelistCorrection);
        }

        /// <summary>
        /// With no transforms added, the input is returned unchanged.
        /// </summary>
        internal string ApplyTransforms(string whitelist)
        {
            foreach (var correction in corrections)
                whitelist = correction.ApplyTo(whitelist);
            return whitelist;
        }
    }

    /// <summary>
    /// Results for get_custom_tables request.
    /// </summary>
    public class CustomColumn
    {
        /// <summary>
        /// Name of the column.
        /// </summary> 
        public string Name;

        /// <summary>
        /// Column data type.
        /// </summary> 
        public string Type;
    }
}
