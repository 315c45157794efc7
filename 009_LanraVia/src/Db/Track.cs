/*
 * Represents a recorded track as one SQLite row: style fields, name and category metadata, a
 * Deleted flag, and summary figures such as length, duration, point count, ascent and calories.
 * Name, Info, Visible, Selected and Summary raise PropertyChanged when their value changes, and
 * every other property changes silently. The extended style and the Statistics object are kept as
 * XML strings in their own columns and passed through DbHelper on each read, and links are
 * likewise rebuilt through Links. Nothing here computes the summary figures; they are only stored.
 */
using System;
using System.ComponentModel;
using LanraVia.Db.Statistic;
using SQLite;

namespace LanraVia.Db
{
    public class Track : IMark, IMarkStyle, INotifyPropertyChanged, IStatistic
    {
        #region Mark Style

        public int Color1 { get; set; }

        public int Color2 { get; set; }

        public int Size1 { get; set; }

        public int Size2 { get; set; }

        public string Symbol { get; set; }

        public int Flagstyle { get; set; }

        private MarkStyleEx _markstyleex;

        [Ignore]
        public MarkStyleEx MarkStyleEx
        {
            // Same pattern as Waypoint: each get passes the XML and the cached field by reference
            // to DbHelper.GetFromDbXml, and only the setter rewrites MarkStyleExXml. Unlike
            // Waypoint's, this property is not marked JsonIgnore.
            get
            {
                DbHelper.GetFromDbXml(MarkStyleExXml, ref _markstyleex);
                return _markstyleex;
            }
            set
            {
                _markstyleex = value;
                MarkStyleExXml = DbHelper.WriteToDbXml(_markstyleex);
            }
        }

        public string MarkStyleExXml
        {
            get;
            set;
        }
        #endregion

        #region DBColumns

        /// <summary>
        /// Plain property, so unlike Waypoint.Id, a change raises no notification.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int IdCat { get; set; }

        [Indexed]
        public bool Deleted { get; set; }

        private string _name;
        [Indexed]
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        private string _info;
        public string Info
        {
            get { return _info; }
            set
            {
                if (value != _info)
                {
                    _info = value;
                    NotifyPropertyChanged("Info");
                }
            }
        }

        private bool _visible;
        [Indexed]
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value != _visible)
                {
                    _visible = value;
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        private bool _selected;
        [Ignore]
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (value != _selected)
                {
                    _selected = value;
                    NotifyPropertyChanged("Selected");
                }
            }
        }

        private string _summary;
        /// <summary>
        /// Stored as a column here, whereas Waypoint and Trackpoint mark Summary as ignored.
        /// </summary>
        public string Summary
        {
            get { return _summary; }
            set
            {
                if (value != _summary)
                {
                    _summary = value;
                    NotifyPropertyChanged("Summary");
                }
            }
        }

        public string Source { get; set; }


        public int Flags { get; set; }

        public int Rating { get; set; }

        public int Layer { get; set; }

        /// <summary>
        /// Stored as given; DatetimeLocal converts it on each read.
        /// </summary>
        public DateTime Datetime { get; set; }

        public DateTime Created { get; set; }

        public DateTime Modified { get; set; }
        #endregion

        #region more

        [Ignore]
        public DateTime DatetimeLocal
        {
            get
            {
                return Datetime.ToLocalTime();
            }
        }

        #endregion

        [Ignore]
        public IMark Clone
        {
            get
            {
                // Shallow copy with Id and IdCat reset to 0. The cached Statistics and style
                // objects and the PropertyChanged subscribers are shared with the original.
                var wp = (IMark)MemberwiseClone();
                wp.Id = 0;
                wp.IdCat = 0;
                return wp;
            }
        }

        [Ignore]
        public Links Links
        {
            // Parsed anew from LinksXml on every get, so changes must be assigned back to persist.
            get
            {
                return Links.Create(LinksXml);
            }
            set
            {
                LinksXml = value?.ToXml();
            }
        }

        public string LinksXml
        {
            get;
            set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// These are stored figures only; nothing in this class keeps them consistent with
        /// Statistics.
        /// </summary>
        public double LengthMeters { get; set; }

        public double DurationSeconds { get; set; }

        public DateTime StartTime { get; set; }

        public int CountPoints { get; set; }

        [Ignore]
        public Statistics Statistics
        {
            // Backed by the StatisticsXml column, which only the setter updates, so a modified
            // Statistics object must be assigned back to keep the row current.
            get
            {
                DbHelper.GetFromDbXml(StatisticsXml, ref _moreStats);
                return _moreStats;
            }
            set
            {
                _moreStats = value;
                StatisticsXml = DbHelper.WriteToDbXml(_moreStats);
            }
        }
        public string StatisticsXml
        {
            get;
            set;
        }

        /// <summary>
        /// Whole metres, unlike the double LengthMeters.
        /// </summary>
        public int AscentMeters { get; set; }

        public int DescentMeters { get; set; }

        public int Calories { get; set; }

        public int AvgCadence { get; set; }

        /// <summary>
        /// Cache behind Statistics, passed to DbHelper.GetFromDbXml on each read.
        /// </summary>
        private Statistics _moreStats;

    }
}
