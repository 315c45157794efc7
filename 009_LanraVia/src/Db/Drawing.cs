/*
 * Drawing is a sqlite-net row for a drawn mark that combines identity, category link, display
 * state, style values and track-like statistics. Scalar values are columns. The extended style,
 * the statistics and the links are each stored as an XML string and exposed through an [Ignore]
 * property that converts on access. Name, Info, Visible, Selected and Summary notify listeners
 * only on real changes, and Clone gives a copy detached from its row.
 */
using System;
using SQLite;
using System.ComponentModel;
using LanraVia.Db.Statistic;

namespace LanraVia.Db
{
    public class Drawing : IMark, IMarkStyle, INotifyPropertyChanged, IStatistic
    {
        private MarkStyleEx _markstyleex;
        private string _name;
        private string _info;
        private bool _visible;
        private bool _selected;
        private string _summary;
        private Statistics _moreStats;

        // IMarkStyle
        public Int32 Color1 { get; set; }
        public Int32 Color2 { get; set; }
        public Int32 Size1 { get; set; }
        public Int32 Size2 { get; set; }
        public string Symbol { get; set; }
        public Int32 Flagstyle { get; set; }
        [Ignore]
        public MarkStyleEx MarkStyleEx { get { DbHelper.GetFromDbXml<MarkStyleEx>(MarkStyleExXml, ref _markstyleex); return _markstyleex; } set { _markstyleex = value; MarkStyleExXml = DbHelper.WriteToDbXml<MarkStyleEx>(_markstyleex); } }
        public string MarkStyleExXml { get; set; }

        [PrimaryKey]
        [AutoIncrement]
        public Int32 Id { get; set; }
        [Indexed]
        public Int32 IdCat { get; set; }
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
                if (value != this._name)
                {
                    this._name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public string Info
        {
            get
            {
                return _info;
            }
            set
            {
                if (value != _info)
                {
                    _info = value;
                    NotifyPropertyChanged("Info");
                }
            }
        }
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
        [Ignore]
        public bool Selected
        {
            get { return _selected; }
            set { if (value != this._selected) { this._selected = value; NotifyPropertyChanged("Selected"); } }
        }
        public string Summary
        {
            get { return _summary; }
            set { if (value != _summary) { _summary = value; NotifyPropertyChanged("Summary"); } }
        }
        public string Source { get; set; }

        public Int32 Flags { get; set; }
        public Int32 Rating { get; set; }
        public Int32 Layer { get; set; }
        public DateTime Datetime { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }

        [Ignore]
        public DateTime DatetimeLocal => default(DateTime);

        [Ignore]
        public IMark Clone
        {
            get
            {
                // MemberwiseClone is shallow. The copy shares the cached style and statistics
                // objects and the PropertyChanged subscribers, and keeps the XML strings.
                IMark imNEw = this.MemberwiseClone() as IMark;
                // Zeroing Id and IdCat detaches the copy from the original's row and category.
                imNEw.Id = 0;
                imNEw.IdCat = 0;
                return imNEw;
            }
        }

        // links
        [Ignore]
        public Links Links { get => LanraVia.Db.Links.Create(LinksXml); set => this.LinksXml = value?.ToXml(); }
        public string LinksXml { get; set; }

        // observe
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Iface IStatistic
        public Double LengthMeters { get; set; }
        public Double DurationSeconds { get; set; }
        public DateTime StartTime { get; set; }
        public Int32 CountPoints { get; set; }
        [Ignore]
        public Statistics Statistics
        {
            get { DbHelper.GetFromDbXml<Statistics>(StatisticsXml, ref _moreStats); return _moreStats; }
            set { _moreStats = value; StatisticsXml = DbHelper.WriteToDbXml<Statistics>(_moreStats); }
        }
        public string StatisticsXml { get; set; }
    }
}
