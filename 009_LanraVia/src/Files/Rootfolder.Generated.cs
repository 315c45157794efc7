using System;
using System.IO;
using LanraVia.Db;

namespace LanraVia.Files
{
    public class Rootfolder
    {
        /// <summary>
        /// Changes rootfolder placeholder to real existing folder.
        /// </summary>
        /// <param name="qvmpath">Aqvmpath beginning with rootfolder as placeholder</param>
        /// <returns>The real path</returns>
        public static string ToRealPath(string qvmpath)
        {
            // Null or empty is returned as given, so null stays null here.
            if (string.IsNullOrEmpty(qvmpath))
            {
                return qvmpath;
            }
            if (!qvmpath.ContainsCaseInvariant("{qvdata}"))
            {
                return qvmpath;
            }

            // Every occurrence of the placeholder is removed, not only a leading one. A separator
            // left at the front is stripped because Path.Combine would otherwise treat the rest as
            // rooted and drop the root folder.
            string path = qvmpath.ReplaceCaseInvariant("{qvdata}", "");
            string dirsep= Path.DirectorySeparatorChar.ToString();
            if (path.StartsWith(dirsep))
            {
                path = path.Substring(1);
            }
            return Path.Combine(_rootFolder, path);
        }

        /// <summary>
        /// Changes a real path, where  actual rootfolder is part of the file, to the placeholder
        /// </summary>
        /// <param name="realpath">Real path begning with the actual path</param>
        /// <returns> The qvmpath</returns>

        public static string ToQvmPath(string realpath)
        {
            if (string.IsNullOrEmpty(realpath))
            {
                return realpath;
            }

            // Only paths under the current root folder are converted; all others pass through
            // unchanged.
            if (!realpath.StartsWithCaseInvariant(_rootFolder))
            {
                return realpath;
            }
            // The removed root is matched anywhere in the path, not only at its start. The leading
            // separator is dropped so "{qvdata}" is followed directly by the relative part, which
            // is the form ToRealPath accepts.
            string path = realpath.ReplaceCaseInvariant(_rootFolder, "");
            string dirsep = Path.DirectorySeparatorChar.ToString();

            if (path.StartsWith(dirsep))
            {
                path = path.Substring(1);
            }
            return "{qvdata}" + path;
        }

        /// <summary>
        /// Read once when the class is first used, so a later change of the platform folder is not
        /// seen by these conversions.
        /// </summary>
        private static string _rootFolder { get; } = PlatformDependant.AppDataRootFolder;
    }
}
