using System.Collections.Generic;
using System.IO;

namespace LanraVia.Files
{
    /// <summary>
    /// Values are 1 and 2, so they read as separate options, not as a sequence.
    /// </summary>
    public enum FileOperationErrorOption { OverwriteIfExists = 1, ThrowExeption = 2 }

    /// <summary>
    /// File system abstraction so each platform can supply its own storage access.
    /// </summary>
    public interface IFileOperations
    {
        /// <summary>
        /// move or copy a file
        /// </summary>
        string CopyFile(string sourcepathfile, string destpathfile, bool movefile, bool overwrite_if_exists);

        /// <summary>
        /// NOTE: this function throws exceptions if deleting is not allowed or does not succeed.
        /// </summary>
        /// <param name="pathorfile">file or directory</param>
        void DeleteToTrashbin(string pathorfile);
        /// <summary>
        /// Set includefileinfo to fill the per-file details. Set recursivesubdirectories to walk
        /// nested folders as well.
        /// </summary>
        List<FileProperties> GetFiles(string path, string searchPattern, bool includefileinfo, bool recursivesubdirectories);
        FileProperties GetFileProperties(string filename);
        Stream OpenRead(string filename);
        bool FileExists(string filename);
        bool DirectoryExists(string path);
        long GetSize(string path);
        bool IsReadonly(string file);
        void SetReadonly(string file, bool read_only);
    }
}
