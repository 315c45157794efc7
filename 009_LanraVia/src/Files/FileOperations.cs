using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanraVia.Db;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Files
{
  public class BasicFileOperations : IFileOperations
  {

    private string _rootFolder => PlatformDependant.AppDataRootFolder;

    /// <summary>
    /// Copy or move a file
    /// </summary>
    /// <param name="sourcepathfile"></param>
    /// <param name="destpathfile"></param>
    /// <param name="movefile">Set to true to move the file instead of copying it</param>
    /// <param name="overwrite_if_exists">If ovwerite to different filename, set this to false and response will be empty stirng instead</param>
    /// <returns>returns the new path and filename</returns>
    public string CopyFile(string sourcepathfile, string destpathfile, bool movefile, bool overwrite_if_exists)
    {
      try
      {
        // An existing destination is removed only when the source exists. This means File.Move
        // and File.Copy never meet an existing target.
        if (File.Exists(destpathfile) && File.Exists(sourcepathfile))
        {
          if (overwrite_if_exists)
            File.Delete(destpathfile);
          else
            return String.Empty;
        }

        // An empty string is returned both when the destination exists without overwrite and when
        // the source is missing.
        if (File.Exists(sourcepathfile))
        {
          if (movefile)
            File.Move(sourcepathfile, destpathfile);
          else
            File.Copy(sourcepathfile, destpathfile);

          return destpathfile;
        }
        else
          return string.Empty;

      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// This does nothing in this class. It is virtual so a derived class can supply the behaviour.
    /// </summary>
    public virtual void DeleteToTrashbin(string pathorfile)
    {
    }


    /// <summary>
    /// Get files in path, optionally including subdirectories
    /// </summary>
    /// <param name="path"></param>
    /// <param name="searchPattern"></param>
    /// <param name="includefileinfo"></param>
    /// <param name="recursivesubdirectories"></param>
    /// <returns></returns>
    public List<FileProperties> GetFiles(string path, string searchPattern, bool includefileinfo, bool recursivesubdirectories)
    {
      try
      {
        List<FileProperties> files = new List<FileProperties>();

        // A missing directory gives an empty list rather than an exception.
        if (Directory.Exists(path))
        {
          foreach (string file in Directory.GetFiles(path, searchPattern, recursivesubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
          {
            // With file info, each file is read from disk separately for its attributes, time and
            // size.
            if (includefileinfo)
              files.Add(this.GetFileProperties(file));
            else
              files.Add(new FileProperties(file));
          }
        }

        return files;
      }
      catch (Exception)
      {
        throw;
      }
    }
    public FileProperties GetFileProperties(string filename)
    {
      try
      {
        // A missing file gives FileProperties(false) instead of throwing.
        if (!this.FileExists(filename))
          return new FileProperties(false);

        var fileInfo = new FileInfo(filename);
        var readonlyx = fileInfo.Attributes.HasFlag(FileAttributes.ReadOnly);
        return new FileProperties(filename, fileInfo.LastWriteTimeUtc, fileInfo.Length, readonlyx);
      }
      catch (Exception)
      {
        throw;
      }
    }


    /// <summary>
    /// Returns the size in bytes of a file or folder.
    /// </summary>
    public long GetSize(string path)
    {
      if (this.FileExists(path))
      {
        FileInfo fileInfo = new FileInfo(path);
        return fileInfo.Length;
      }

      if (this.DirectoryExists(path))
      {
        DirectoryInfo directoryInfo = new DirectoryInfo(path);
        // Directories are included in the enumeration. They add 0 because only FileInfo entries
        // carry a length.
        IEnumerable<FileSystemInfo> allFiles = directoryInfo.EnumerateFileSystemInfos("*", SearchOption.AllDirectories); //pass there your finding mask
        if (allFiles != null && allFiles.Count() > 0)
          return allFiles.Sum(f => (f as FileInfo)?.Length ?? 0);  // Size in bytes
      }

      // A missing path and an empty folder both report 0.
      return 0;

    }

    public bool FileExists(string path)
    {
      return File.Exists(path); 
    }
    public bool DirectoryExists(string path)
    {
      return Directory.Exists(path);
    }

    public Stream OpenRead(string filename)
    {
      return File.OpenRead(filename);
    }

    public bool IsReadonly(string file)
    {
      // A missing file reports false.
      if (this.FileExists(file))
      {
        FileAttributes attributes = File.GetAttributes(file);
        return attributes.HasFlag(FileAttributes.ReadOnly);
      }
      return false;
    }

    /// <summary>
    /// Set/clear readonly flag
    /// </summary>
    /// <param name="file"></param>
    /// <param name="read_only"></param>
    public void SetReadonly(string file, bool read_only)
    {
      // A missing file is ignored without error.
      if (FileExists(file))
      {
        var attributes = File.GetAttributes(file).SetOrClearFlag(FileAttributes.ReadOnly, read_only);
        File.SetAttributes(file, attributes);
      }
    }
  }


  /// <summary>
  /// Is file of a certain group (i.e. Image, Database, Text)
  /// </summary>
  public class Filetype
  {
    /// <summary>
    /// i.e. Word, Excel, PowerPoint
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// i.e. png, doc, sqlite, csv
    /// </summary>
    public string Extension { get; private set; }

    /// <summary>
    /// Content of file_type (Many content types can go in the same filetype, i.e. Filetype 3DS can have both geometries, raster, coudpoints), to databind against ComboDraw.Selection.Index
    /// </summary>
    public List<eDatatypes> Content { get; private set; }
    /// <summary>
    /// Related sub-filetypes, excluding bundled up in compressed files (i.e. ZIP can contain Image, etc. subtypes)
    /// </summary>
    public Subtype Subtypes { get; private set; }

    public Filetype(string extension, string name, Subtype subtypes, params eDatatypes[] content)
    {
      Name = name;
      // Extensions are stored in lower case, and a null extension throws here.
      Extension = extension.ToLower();
      Content = content.ToList();
      Subtypes = subtypes;
    }

    /// <summary>
    /// This returns true if any single required type is present, not all of them. An empty list
    /// returns false.
    /// </summary>
    public bool MatchContent(List<eDatatypes> requiredcontent)
    {
      foreach (eDatatypes req in requiredcontent)
      {
        if (this.Content.Contains(req))
          return true;
      }
      return false;
    }

  }

}
