using System;
using System.IO;

namespace LanraVia.Files
{
    public class HelperFiles
    {
        /// <summary>
        /// Evaluates to needfile, if needfile directory is available. If not returns alternativfile's directory combined with needfile
        /// </summary>
        /// <param name="needfile"></param>
        /// <param name="alternativefile"></param>
        /// <returns></returns>
        public static string FullPath(string needfile, string alternativefile)
        {
            // A null or empty input gives an empty string rather than null.
            if (string.IsNullOrEmpty(needfile))
            {
                return string.Empty;
            }
            // A name with any directory part, relative or absolute, is returned unchanged; only a
            // bare file name is joined with the directory of alternativefile. For example "a.gpx"
            // with "C:\x\b.gpx" gives "C:\x\a.gpx".
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(needfile)))
            {
                return needfile;
            }
            return (Path.Combine(Path.GetDirectoryName(alternativefile), needfile));
        }


        /// <summary>
        /// If file exists, add a number until a file not exist can be build.
        /// </summary>
        /// <param name="file">File to be renumbered</param>
        /// <param name="renamemessage">If rename is neccessary, this message is printed out</param>
        /// <returns></returns>
        public static string RenumberFileIfExist(string file, out string renamemessage)
        {
            renamemessage = String.Empty;
            if (!File.Exists(file))
            {
                return file;
            }

            string filenamenoext = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file);
            string path = Path.GetDirectoryName(file);
            string newfilename;
            string newfile;
            // Numbering starts at 1 and climbs until a free name is found, so "t.gpx" becomes
            // "t_1.gpx", then "t_2.gpx" and so on. The check and the later write are separate
            // steps, so another writer can still take the name in between.
            int i = 0;
            do
            {
                i++;
                newfilename = filenamenoext + "_" + i + ext;
                newfile = Path.Combine(path, newfilename);
            }
            while (File.Exists(newfile));
            // The message names the file without its directory or extension as the old name, and
            // the new file name with its extension.
            renamemessage = string.Format("{0} renamed to {1}, because file exists already.", filenamenoext,
                newfilename);
            return newfile;
        }

        #region IsDirectory

        /// <summary>
        /// Check if path is a directory and has a existence access.
        /// </summary>
        /// <param name="path">Path to a directory</param>
        /// <returns>Retuns true if directory has exiting and has an access</returns>
        public static bool IsDirectory(string path)
        {
            // Any failure, such as a missing path, denied access or an invalid path, yields false
            // instead of an exception.
            try
            {
                FileAttributes attributes = File.GetAttributes(path);
                var isdir = false;

                if ((attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    isdir = true;
                }
                return isdir;
            }
            catch
            {
                return false;
            }
        } 
        #endregion
    }
}
