/*
 * Describes one file, local or held by another source, for display. Each constructor fills only
 * some properties and leaves the rest at their defaults (null text, zero size, default time), and
 * Info and ToString turn whatever was set into text.
 */
using System;
using System.IO;
using LanraVia.Geo;

namespace LanraVia.Files
{
    public class FileProperties
    {
        public FileProperties(long sizebytes)
        {
            SizeBytes = sizebytes;
        }

        /// <summary>
        /// Name drops both folder and extension, so "C:\maps\alps.map" gives "alps"; SizeBytes
        /// stays 0, so Info leaves the size out.
        /// </summary>
        public FileProperties(string localfilename)
        {
            Name = Path.GetFileNameWithoutExtension(localfilename);
            LocalPathFile = localfilename;
        }

        /// <summary>
        /// For FTP-Servers
        /// </summary>
        /// <param name="isreadonly"></param>
        public FileProperties(bool isreadonly)
        {
            ReadOnly = isreadonly;
        }

        /// <summary>
        /// Depricated
        /// </summary>
        /// <param name="dest"></param>
        public void SetDownloaded(string dest)
        {
            // This is the only way to change LocalPathFile after construction; Name is not updated
            // to match.
            LocalPathFile = dest;
        }

        public FileProperties(string localfilename, DateTime lasttimewriteutc, long sizebytes, bool isreadonly)
        {
            Name = Path.GetFileNameWithoutExtension(localfilename);
            LocalPathFile = localfilename;
            LastTimeWriteUtc = lasttimewriteutc;
            SizeBytes = sizebytes;
            ReadOnly = isreadonly;
        }

        /// <summary>
        /// There is no local path here, so Info shows the given name instead.
        /// </summary>
        public FileProperties(object foreignsource, string name, DateTime lasttimewriteutc, long sizebytes, bool isreadonly)
        {
            ForeignSource = foreignsource;
            Name = name;
            LastTimeWriteUtc = lasttimewriteutc;
            SizeBytes = sizebytes;
            ReadOnly = isreadonly;
        }


        public string Name { get; }
        public string LocalPathFile { get; private set; }
        public DateTime LastTimeWriteUtc { get; }
        public long SizeBytes { get; }
        public object ForeignSource { get; }
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Name, Timwrite, size. 
        /// </summary>
        /// <returns></returns>
        public string Info()
        {
            string filepathname = !string.IsNullOrEmpty(LocalPathFile) ? (LocalPathFile) : (Name);
            // A zero size is taken as unknown: Info then prints only the path or name and the
            // local time, without the formatted size.
            if (SizeBytes == 0L)
            {
                return string.Format("{0}{1}{2}", filepathname, Environment.NewLine, LastTimeWriteUtc.ToLocalTime());
            }
            return string.Format("{0}{1}{2}, {3}", filepathname, Environment.NewLine, LastTimeWriteUtc.ToLocalTime(), Units.FormatSizeMem(SizeBytes));
        }
        public override string ToString()
        {
            // Unlike Info, this prints the time in UTC and the raw byte count, separated by tabs
            // and ending with a newline.
            return string.Format("{0}\t {1}\t {2}\n", LastTimeWriteUtc, SizeBytes, Name);
        }
    }
}
