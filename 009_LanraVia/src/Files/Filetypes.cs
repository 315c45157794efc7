using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanraVia.Db;
using EnumsConsts = LanraVia.Db.EnumsConsts;

namespace LanraVia.Files
{
    public static partial class Filetypes
    {

        /// <summary>
        /// Returns file extensions xor dialog to open for a Subtype eg. Filetypes.Map should open .qmp,.qmu,.masked.cyterix file, not .qrh
        /// </summary>
        /// <param name="subtype"></param>
        /// <returns>Search string: eg. ".qmp;.gmu"</returns>
        public static string[] DialogExtensions(Subtype subtype)
        {
            // Like GetFiletypes, every flag of subtype must be set on an entry, and duplicated
            // extensions are returned more than once.
            return (from Filetype f in All where f.Subtypes.HasFlag(subtype) select f.Extension).ToArray();
        }





        /// <summary>
        /// Checks if Extension is existing and the file has matching content from All
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public static bool MatchContent(string[] files, List<EnumsConsts.eDatatypes> requiredcontent)
        {
            try
            {
                // An empty array gives false. A null array passes this check and fails in the
                // loop, and the catch below turns that into false.
                if (files != null && (files.Length == 0))
                {
                    return false;
                }
                foreach (var file in files)
                {
                    // A name containing a line break is treated as dropped text rather than a file
                    // path, and the whole set is rejected.
                    if (file.Contains("\n"))  // to catch error, if a "dragdrop" text is given. this file names are similar
                    {
                        return false;
                    }
                    string ext = Path.GetExtension(file);
                    // Every file must have a known extension whose entry matches the required
                    // content; one failure rejects the whole set.
                    if (All.Find(f => (f.Extension.EqualCaseInvariant(ext) && (f.MatchContent(requiredcontent)))) == null)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Unlike GetFiletypes, any shared flag is enough here, so a combined subtype matches an
        /// entry carrying only one of its flags.
        /// </summary>
        public static bool MatchContent(string file, Subtype subtype)
        {
            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            // Strings starting with "http" are taken as web addresses and never matched, whatever
            // their extension.
            if (file.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }
            string ext = Path.GetExtension(file);
            return (All.Find(f => (f.Extension.EqualCaseInvariant(ext) && (f.Subtypes & subtype) != 0)) != null);
        }


        /// <summary>
        /// Checks if file ends with any of the given extensions
        /// </summary>
        /// <param name="file">File to work with</param>
        /// <param name="extensions">Possible extensions such as .cyterix, .qmp</param>
        /// <returns>Any mathed, regardless of case</returns>
        public static bool MatchExtension(string file, params string[] extensions)
        {
            // Matching is on the end of the whole string, so ".pbf" matches "x.osm.pbf" and an
            // extension given without a dot can match part of a name.
            foreach (string e in extensions)
            {
                if (file.EndsWithCaseInvariant(e)) return true;
            }
            return false;
        }


        /// <summary>
        /// Returns the first Filetype matching the extension of Filetypes, case invariant.
        /// </summary>
        /// <param name="extension">A file extension</param>
        /// <returns>A filetype found by MyConstEnums.Filetypes, case invariant.</returns>
        public static Filetype Find(string extension)
        {
            // The comparison is containment rather than equality, so a short input can match a
            // longer extension; ".tif" finds the ".tif" entry before ".tiff" only because it is
            // listed first. The result is null when nothing matches.
            return All.FirstOrDefault(x => x.Extension.ContainsCaseInvariant(extension));
        }
    }



}
