/*
 * Wraps a file on disk or a device-backed entry as an IMark for file lists, built from
 * FileProperties and an optional IExternalDataProvider. Name, Info, Modified and Created are
 * computed from Source and Properties. Their setters, apart from Name, are ignored, and Clone
 * throws NotSupportedException.
 */
using System;
using Newtonsoft.Json;
using LanraVia.Files;

namespace LanraVia.Db
{
    public class FileItem : IMark, IMarkFileProperties
    {
        public const string STANDARDDBICON = "overlay-s";

        #region IMark

        public FileItem()
        {
        }

        public FileItem(FileProperties fileproperty, IExternalDataProvider dataprovider)
        {
            Source = fileproperty.LocalPathFile;
            Name = fileproperty.Name;
            Properties = fileproperty;
            ExternalDataProvider = dataprovider;
        }

        public string Info
        {
            get
            {
                // Joins the Properties info, the provider info and Source with newlines. Source is
                // added only when it is not already contained in the text built so far.
                var inf = string.Empty;
                if (Properties != null)
                    HelperX.AddToString(ref inf, Environment.NewLine, Properties.Info());
                if (ExternalDataProvider != null)
                    HelperX.AddToString(ref inf, Environment.NewLine, ExternalDataProvider.Info);
                if (!string.IsNullOrEmpty(Source) && !inf.Contains(Source))
                    HelperX.AddToString(ref inf, Environment.NewLine, Source);
                return inf;
            }
            set { }
        }

        public string Source { get; set; }

        private string _name;

        [JsonIgnore]
        public string Name
        {
            // With no explicit name set, the entry shows its Source path instead.
            get => string.IsNullOrEmpty(_name) ? Source : _name;
            set => _name = value;
        }

        public int Id { get; set; }

        public int Flags { get; set; }

        public int IdCat { get; set; }

        [JsonIgnore]
        public DateTime Modified
        {
            // Reads the file's last write time and converts it from UTC to local time, so
            // Properties must be set before this is read; assigning a value has no effect.
            get => Properties.LastTimeWriteUtc.ToLocalTime();
            set { }
        }

        [JsonIgnore]
        public DateTime Created
        {
            // Creation time is reported as the same value as Modified.
            get => Modified;
            set { }
        }

        [SQLite.Ignore]
        public FileProperties Properties { get; set; }

        [SQLite.Ignore]
        public IExternalDataProvider ExternalDataProvider { get; set; }

        [SQLite.Ignore]
        public bool IsStandardDb { get; set; }

        // not yet used or not yet mapped or not yet needed
        public IMark Clone => throw new NotSupportedException();

        public DateTime DatetimeLocal { get; }

        [JsonIgnore]
        public int Layer { get; set; }

        [JsonIgnore]
        public int Rating { get; set; }

        [JsonIgnore]
        public bool Selected { get; set; }

        [JsonIgnore]
        public string Summary { get; set; }

        [JsonIgnore]
        public bool Visible { get; set; }

        [SQLite.Ignore]
        [JsonIgnore]
        public Links Links { get; set; }

        [JsonIgnore]
        public bool Deleted { get; set; }
        #endregion
    }
}
