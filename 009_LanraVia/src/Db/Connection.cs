/*
 * Connection describes a cloud or FTP account as an IMark so it can sit beside other marks. Its
 * state is Name, Source and Flags, with Flags doubling as the connection type. It has no sqlite
 * attributes and is serialized with Newtonsoft.Json, where JsonIgnore hides the derived values and
 * the members that throw NotSupportedException.
 */
using System;
using SQLite;
using LanraVia.Live.Cloud;
using Newtonsoft.Json;
using LanraVia.Geo;

namespace LanraVia.Db
{
    public class Connection : IMark
    {
        public Connection()
        {

        }

        /// <summary>
        /// Info is built from the connection type and Source on two lines. The empty setter
        /// discards assigned values, including ones read back from JSON.
        /// </summary>
        public string Info { get => Connectiontype.ToString() + Environment.NewLine + Source; set {; } }
        public string Source { get; set; }
        public string Name { get; set; }
        public Int32 Flags { get; set; }
        [JsonIgnore]
        public ConnectionType Connectiontype { get => (ConnectionType)Flags; set => Flags = (int)value; }

        [JsonIgnore]
        public Providers Cloudprovider
        {
            get
            {
                if (Flags == (int)ConnectionType.DropboxToken)
                    return Providers.DropBox;
                if (Flags == (int)ConnectionType.OneDriveToken)
                    return Providers.OneDrive;
                if (Flags == (int)ConnectionType.FtpAccount)
                    return Providers.Ftp;
                return Providers.None;
            }
            // Assigning Providers.None, or a provider without a case here, leaves Flags as it was.
            set
            {
                if (value == Providers.DropBox)
                    Flags = (int)ConnectionType.DropboxToken;
                if (value == Providers.OneDrive)
                    Flags = (int)ConnectionType.OneDriveToken;
                if (value == Providers.Ftp)
                    Flags = (int)ConnectionType.FtpAccount;
            }
        }

        public bool IsCloudOrFtp { get => (Cloudprovider != Providers.None); }

        [JsonIgnore]
        public bool Internal { get; set; }

        #region unused
        [JsonIgnore]
        public Int32 IdCat { get; set; }
        [JsonIgnore]
        public Int32 Id { get; set; }
        [JsonIgnore]
        public Int32 Layer { get; set; }
        [JsonIgnore]
        public string Summary { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        [JsonIgnore]
        public bool Visible { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        [JsonIgnore]
        public bool Selected { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        [JsonIgnore]
        public Int32 Rating { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        [JsonIgnore]
        public DateTime DatetimeLocal { get => throw new NotSupportedException(); }
        [JsonIgnore]
        public DateTime Modified { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        [JsonIgnore]
        public DateTime Created { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        [JsonIgnore]
        public IMark Clone => throw new NotSupportedException();
        [JsonIgnore]
        public Links Links { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        [JsonIgnore]
        public bool Deleted { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        #endregion
    }
}
