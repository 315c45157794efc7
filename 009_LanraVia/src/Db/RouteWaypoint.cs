/*
 * Stores a route waypoint as an SQLite row that belongs to a route through IdParent and is ordered
 * by Pos. Besides position, motion, timing, style, image data and flags, it exposes computed views
 * that are not stored. Coordinate moves position, altitude, speed, course, time and depth in and
 * out of the row in one step. The role bits (intermediate point, roundtrip start, don't-show) are
 * read and changed through HelperX on a local copy of Flags, and MakeStation clears two of them.
 * Info, TotalMeters and PauseSeconds raise PropertyChanged.
 */
using Newtonsoft.Json;
using LanraVia.Geo;
using SQLite;
using System;
using System.ComponentModel;

namespace LanraVia.Db
	{
	public class RouteWaypoint : IMark, IMarkPoint, IMarkStyle, INotifyPropertyChanged
		{
		public RouteWaypoint()
			{
			}
		public int Color1 { get; set; }
		public int Color2 { get; set; }
		public int Size1 { get; set; }
		public int Size2 { get; set; }
		private string _sym;
		public string Symbol 
			{
			get { return _sym;}
		    set { _sym = value; }
			}
		public int Flagstyle { get; set; }

		private MarkStyleEx _markstyleex;
		[Ignore]
		public MarkStyleEx MarkStyleEx
			{
			get 
				{ 
				// The cache field is passed by ref so DbHelper.GetFromDbXml can set it from
				// MarkStyleExXml.
				DbHelper.GetFromDbXml<MarkStyleEx>(MarkStyleExXml,ref _markstyleex);
				return _markstyleex;
				}
			set
				{
				_markstyleex = value;
				// The XML is written when the property is set, so later changes made inside the
				// same MarkStyleEx object are stored only after it is assigned again.
				MarkStyleExXml = DbHelper.WriteToDbXml<MarkStyleEx>(_markstyleex);
				}
			}

		public string MarkStyleExXml { get; set; }

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		/// <summary>
		/// Not stored, and Clone resets it in any case.
		/// </summary>
		[Ignore]
		public int IdCat { get; set; }

		[Indexed]
		public bool Deleted { get; set; }

		[Indexed]
		public string Name { get; set; }

		private string _info;
		public string Info
			{
			get { return _info;}
			set 
				{
				if (value != _info)
					{
					_info = value;
					NotifyPropertyChanged("Info");
					}
				}
			}   

		[Ignore]
	    public string Summary { get; set; }   // kommt vom server

		public string Source { get; set; }

		public bool Visible { get; set; }
		public int Flags { get; set; }
		public int Rating { get; set; }   // kommt vom server
		public int Layer { get; set; }

		public DateTime Created { get; set; }
		public DateTime Modified { get; set; }
		[Ignore]
		public DateTime DatetimeLocal { get { DateTime dt = Datetime; return Datetime.ToLocalTime(); } }

		[Ignore]
		public IMark Clone
			{
			get
				{
				RouteWaypoint clone = (RouteWaypoint)MemberwiseClone();
				clone.Id = 0;
				clone.IdCat = 0;
				// The keys, including IdParent, are cleared, so the copy is inserted as a new
				// point and can be attached to any route.
				clone.IdParent = 0;
				return clone;
				}
			}

		[Ignore]
		public bool Selected { get; set; }

		[Indexed]
		public int Pos { get; set; }

		[Indexed]
		public int IdParent { get; set; }

		[Indexed]
		public double Lat { get; set; }
		[Indexed]
		public double Lon { get; set; }
		public double Alt { get; set; }
		public double Depth { get; set; }
		public double Course { get; set; }
		public double Speed { get; set; }
		public DateTime Datetime { get; set; }
		private double _totalMeters;
		public double TotalMeters 
			{
			get { return _totalMeters; }
		    set
				{
				// A change of 0.1 m or less is neither stored nor reported. With 1000.0 stored,
				// assigning 1000.05 leaves it at 1000.0, while 1000.2 replaces it and raises the
				// event.
				if (Math.Abs(value-_totalMeters)>0.1)
					{
					_totalMeters = value;
					NotifyPropertyChanged("TotalMeters");
					}
				}
			}
		public double TotalSeconds { get; set; }      // gps: time from route start / a route: in sec from start ; 

		[Ignore]
		public Coordinate Coordinate
			{
			// The getter passes zeros where this row keeps no values, and the setter copies back
			// the same seven fields the getter reads.
			get { return new Coordinate(Lat,Lon,Alt,Course,Speed,Datetime,0d,0d,Depth); }
		    set
				{
				this.Lat = value.Latitude;
				this.Lon = value.Longitude;
				this.Alt = value.Altitude;
				this.Speed = value.Speed;
				this.Course = value.Course;
				this.Datetime = value.Datetime;
				this.Depth = value.Depth;
				}
			}

		public byte[] RbImage { get; set; }
		public byte[] RbData { get; set; }
		public byte[] Sketch { get; set; }
        public int Maneuver { get; set; }

		/// <summary>
		/// A set RouteWPDontShow bit marks the point as not relevant; MakeStation clears it again.
		/// </summary>
		public bool IsRelevant { get { return HelperX.IsFlagNotSet(Flags, (int)EnumsConsts.eFlags.RouteWPDontShow); } }
		[Ignore]
		public bool IsIntermediatePoint
			{
			get { return HelperX.IsFlagSet(Flags, (int)EnumsConsts.eFlags.IntermediatePoint); }
			// The flags are copied into a local first because a property cannot be passed by ref.
			set { int flags = Flags; HelperX.FlagSet(ref flags, (int)EnumsConsts.eFlags.IntermediatePoint, value); Flags = flags; }
			}
		[Ignore]
		public bool IsStartpointRoundtrip
			{
			get { return HelperX.IsFlagSet(Flags, (int)EnumsConsts.eFlags.StartpointRoundtrip); }
			set 
				{ 
				int flags = Flags;
				HelperX.FlagSet(ref flags, (int)EnumsConsts.eFlags.StartpointRoundtrip, value);
				Flags = flags;
				// Clearing the flag sets TotalMeters to 0 through its setter, which raises
				// PropertyChanged only if the previous value was more than 0.1.
				if (!value) { TotalMeters = 0; Course = 0; } // reset roundtrip-startpoint.
				}
			}

		/// <summary>
		/// Clears the intermediate and don't-show bits, so the point counts as relevant again, and
		/// leaves every other flag bit as it was.
		/// </summary>
		public void MakeStation()
			{
			int flags = Flags;
			HelperX.FlagClear(ref flags, (int)EnumsConsts.eFlags.IntermediatePoint);
			HelperX.FlagClear(ref flags, (int)EnumsConsts.eFlags.RouteWPDontShow);
			Flags = flags;
			}

		private int _pause;
		public int PauseSeconds
			{
			get { return _pause; }
		    set
				{
				// Notifies only when the value changes.
				if (_pause != value)
					{
					_pause = value;
					NotifyPropertyChanged("PauseSeconds");
					}
				}
			}


		[Ignore]
		public Links Links
			{
			get { return Links.Create(LinksXml); }
		    set { LinksXml = value?.ToXml(); }
			}
		public string LinksXml { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string propertyName)
			{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}



		public override string ToString()
			{
			// Builds the text from the name, the distance and duration formatted by Units, and
			// Info, each separated by a space.
			var s = Name + " " + Units.ToStringDist(TotalMeters) + " " + Units.ToStringDuration(TotalSeconds) + " " +  Info;
			return s;;
			}
		}
	}
