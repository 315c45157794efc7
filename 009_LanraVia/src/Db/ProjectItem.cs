/*
 * Stores a project item as an SQLite row: a point with Lat/Lon/Alt under a parent (IdParent),
 * ordered by Pos. Flags tells the item's kind: 0 for a normal point, Cursor 1, Mainmap 2, and a
 * separate WorldmodeGlobe bit 4. Setting Coordinate or Cursor overwrites all of Flags, while
 * Worldmode changes only the globe bit, so Worldmode has to be set after them. Source and Layer
 * are not columns themselves; they are stored through the RelativeUid and MapwindowIndex columns.
 * CursorWhere and CursorOrder supply SQL fragments that use those columns.
 */
using Newtonsoft.Json;
using LanraVia.Geo;
using LanraVia.Maps;
using SQLite;
using System;

namespace LanraVia.Db
	{
	public class ProjectItem : IMark, IMarkPoint
		{
		//  flags: 0=normaler punkt 1=cursor 2=mainmap

		private enum  ProjectItemFlags
			{
			None = 0,
			Cursor = 1,
			Mainmap = 2,
			WorldmodeGlobe = 4,
			}

		public ProjectItem()
			{
			}

		[PrimaryKey, AutoIncrement]
		[JsonIgnore]
		public int Id { get; set; }

		[Indexed]
		[JsonIgnore]
		public int IdParent { get; set; }

		[Indexed]
		public int Pos { get; set; }

		[Indexed]
		[JsonIgnore]
		public bool Deleted { get; set; }

		private int _flags;
		public int Flags
			{
			get { return _flags; }
			set { _flags = value; }
			}

		public double Lat { get; set; }
		public double Lon { get; set; }
		public double Alt { get; set; }


		// ------------ reuse DbProjectItem as WPs in a route ----------

		public bool Visible { get; set; }

		[Ignore]
		[JsonIgnore]
		public IMark Clone
			{
			get
				{
				// Clears IdParent as well as the other keys, so the copy can be attached to
				// another parent.
				ProjectItem clone = (ProjectItem)this.MemberwiseClone();
				clone.Id = 0;
				clone.IdCat = 0;
				clone.IdParent = 0;
				return clone;
				}
			}

		[Ignore]
		public Links Links
			{
			get { return Links.Create(LinksXml); }
		    set { LinksXml = value?.ToXml(); }
			}
		[Ignore]
		public string LinksXml { get; set; }

		#region convenience

		public static string CursorWhere
			{
			// {0} is a composite-format placeholder for the parent id. Only rows whose flags are
			// exactly 0 or 2 match, so an item with flags 6 (Mainmap plus globe) or 1 (Cursor) is
			// not selected.
			get { return "WHERE IdParent={0} AND (flags=0 OR flags=2)"; }
			}

		public static string CursorOrder
			{
			// Sorts by the MapwindowIndex column, which holds Layer, and then by Pos.
			get { return "ORDER BY MapwindowIndex,Pos"; }
			}

		[Ignore]
		[JsonIgnore]
		public Coordinate Coordinate
			{
			get { return new Coordinate(Lat, Lon); }
			set
				{
				this.Lat = value.Latitude;
				this.Lon = value.Longitude;
				// Replaces every bit instead of OR-ing one in. For example, Flags 4 (globe)
				// becomes 2, so the globe bit is lost.
				Flags = (int)ProjectItemFlags.Mainmap; 
				}
			}

		[Ignore]
		[JsonIgnore]
		public Coordinate Cursor
			{
			// Reads the same Lat/Lon as Coordinate, and Alt is left out.
			get { return new Coordinate(Lat, Lon); }
			set
				{
				this.Lat = value.Latitude;
				this.Lon = value.Longitude;
				// Like the Coordinate setter, this overwrites all flags. Flags 6 becomes 1.
				Flags = (int)ProjectItemFlags.Cursor;
				}
			}

		[Ignore]
		[JsonIgnore]
		public bool IsCursor { get { return HelperX.IsFlagSet(Flags, (int)ProjectItemFlags.Cursor); } }

		[Ignore]
		[JsonIgnore]
		public bool IsMainmap { get { return HelperX.IsFlagSet(Flags, (int)ProjectItemFlags.Mainmap); } }

		[Ignore]
		[JsonIgnore]
		public Worldmodes Worldmode
			{
			get { return HelperX.IsFlagSet(Flags, (int)ProjectItemFlags.WorldmodeGlobe)?Worldmodes.Globe:Worldmodes.Flat; }
			// Passes the backing field by ref, so only bit 4 is set or cleared and the other bits
			// stay as they are.
			set { HelperX.FlagSet(ref _flags, (int)ProjectItemFlags.WorldmodeGlobe, value == Worldmodes.Globe); }
			}

		[Ignore]
		[JsonIgnore]
		public bool IsNormalMark { get { return Flags == (int)ProjectItemFlags.None; } }

		/// <summary>
		/// Stored as a column, with its value held in Source, which is marked Ignore.
		/// </summary>
		public string RelativeUid
			{
			get { return Source;}
		    set { Source=value; ;}
			}

		/// <summary>
		/// Stored as a column, with its value held in Layer, which is marked Ignore.
		/// </summary>
		public int MapwindowIndex
			{
			get { return Layer; }
			set { Layer = value; }
			}
		#endregion mine
		#region interface IDataObjectV1
		[Ignore]
		[JsonIgnore]
		public int IdCat { get; set; }
		/// <summary>
		/// Not a table column, but still written to and read from JSON.
		/// </summary>
		[Ignore]
		public string Name { get; set; }  
		[Ignore]
		[JsonIgnore]
		public string Info { get; set; }
		[Ignore]
		[JsonIgnore]
		public string Summary { get; set; }
		[Ignore]
		[JsonIgnore]
		public bool Selected { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		[JsonIgnore]
		public int Rating { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		
		#endregion
		#region interface IDataObjectV2
		[Ignore]
		[JsonIgnore]
		public DateTime DatetimeLocal { get { throw new NotImplementedException(); } }
		[Ignore]
		[JsonIgnore]
		public double Depth
			{
			get { throw new NotImplementedException(); }
		    set { throw new NotImplementedException(); }
			}
		[Ignore]
		[JsonIgnore]
		public double Course { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		[JsonIgnore]
		public double Speed { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		[JsonIgnore]
		public double TotalMeters { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		[JsonIgnore]
		public double TotalSeconds { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		[JsonIgnore]
		public DateTime Datetime { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		[JsonIgnore]
		public DateTime Modified { get; set; }
		[Ignore]
		[JsonIgnore]
		public DateTime Created { get; set; }
		/// <summary>
		/// original BWP uid
		/// </summary>
		[Ignore]
		[JsonIgnore]
		public string Source { get; set; }
	    [Ignore]
	    [JsonIgnore]
	    public int Layer { get; set; }
	    #endregion
		}
	}
