/*
 * Categorie is a sqlite-net table row for a category that also fills the IMark contract. The id,
 * deletion flag, name, flags, timestamps, info, link XML and datatype are stored, while every
 * [Ignore] member lives only in memory to satisfy the interface. Only Name reports changes to
 * bound listeners.
 */
using System;
using System.ComponentModel;
using SQLite;
using LanraVia.Live.Cloud;
using Newtonsoft.Json;

namespace LanraVia.Db
{
    public class Categorie : IMark, INotifyPropertyChanged
    {
        private string _name;
        [PrimaryKey]
        [AutoIncrement]
        public Int32 Id { get; set; }
        [Indexed]
        public bool Deleted { get; set; }
        [Indexed]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // The comparison keeps an assignment of an equal string from raising
                // PropertyChanged.
                if (value != this._name)
                {
                    this._name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        [Indexed]
        public Int32 Flags { get; set; }
        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }
        public string Info { get; set; }
        [Ignore]
        public Int32 IdCat { get; set; }
        [Ignore]
        public string Source { get; set; }
        [Ignore]
        public string Summary { get; set; }
        [Ignore]
        public bool Visible { get; set; }
        [Ignore]
        public Int32 Rating { get; set; }
        [Ignore]
        public Int32 Layer { get; set; }
        [Ignore]
        public DateTime Datetime { get; set; }
        [Ignore]
        public DateTime DatetimeLocal { get => default(DateTime); }

        [Ignore]
        public IMark Clone { get => new Categorie() { Name = Name, Info = Info, Datatype = Datatype }; }

        [Ignore]
        public Links Links { get => LanraVia.Db.Links.Create(LinksXml); set => LinksXml = value?.ToXml(); }
        public string LinksXml { get; set; }

        [Ignore]
        public bool Selected { get; set; }

        public EnumsConsts.eDatatypes Datatype { get; set; }
        [Ignore]
        public Int32 CountRecords { get; set; }
        [Ignore]
        public bool IsActive { get; set; }

        // observe
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
