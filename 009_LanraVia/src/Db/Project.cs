/*
 * Holds a project record that is stored as an SQLite row and also serialized to JSON. JsonIgnore
 * keeps the keys, Info, Modified and UI state out of JSON, and Ignore keeps the computed and
 * import/export members out of the table. Name and Info raise PropertyChanged only when the value
 * actually changes. Links is kept as XML text in LinksXml. Clone produces a shallow copy with its
 * keys reset.
 */
using Newtonsoft.Json;
using LanraVia.Geo;
using LanraVia.Cyterix;
using SQLite;
using System;
using System.ComponentModel;

namespace LanraVia.Db
	{
	/// <summary>
	/// QVJ backup file
	/// </summary>
	public class Project : IMark , INotifyPropertyChanged
		{

#region data members

		private string _name;
		private string _info;

		[PrimaryKey, AutoIncrement]
		[JsonIgnore]
		public int Id { get; set; }

		[Indexed]
		[JsonIgnore]
		public int IdCat { get; set; }

		[JsonIgnore]
		[Indexed]
		public bool Deleted { get; set; }

		[Indexed]
		public string Name {
			get { return _name; } 
			set
				{
				// Assigning the same value again raises no event, so bound views are not refreshed
				// needlessly.
				if (value != _name)
					{
					_name = value;
					NotifyPropertyChanged("Name");
					}
				} 
		   }

		[JsonIgnore]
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

		public int Flags { get; set; }

		[JsonIgnore]
		public DateTime Modified { get; set; }
		public DateTime Created { get; set; }

		// extra

		[Ignore]
		[JsonIgnore]
		public IMark Clone
			{
			get 
				{ 
				// MemberwiseClone copies every field shallowly. Id and IdCat are then set to 0 so
				// the copy is not bound to the original's row or category.
				IMark clone = (IMark)MemberwiseClone();
				clone.Id = 0;
				clone.IdCat = 0;
				return clone;
				}
			}

		[Ignore]
		public Links Links
			{
			// A new Links object is built from LinksXml on each read, and setting null stores
			// null.
			get { return Links.Create(LinksXml); }
		    set { LinksXml = value?.ToXml(); }
			}

		/// <summary>
		/// This is the stored and serialized form of Links, and it has neither Ignore nor
		/// JsonIgnore.
		/// </summary>
		public string LinksXml { get; set; }

		/// <summary>
		/// for import / export
		/// </summary>
		[Ignore]
		[JsonIgnore]
		public string Source { get; set; }

		/// <summary>
		/// for import / export
		/// </summary>
		[Ignore]
		[JsonIgnore]
		public string Summary { get; set; }


		[Ignore]
		[JsonIgnore]
		public bool Visible { get; set; } // extra little column

		[Ignore]
		[JsonIgnore]
		public bool Selected
			{
			get;
		    set;
			}

		[Ignore]
		[JsonIgnore]
		public int Rating { get; set; }  // darstellung im listview

		[Ignore]
		[JsonIgnore]
		public int Layer { get; set; }  // darstellung im listview
		#endregion
		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the event only when at least one handler is attached.
		/// </summary>
		private void NotifyPropertyChanged(string propertyName)
			{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}

		#endregion
		#region IOV

		[Ignore]
		[JsonIgnore]
		public DateTime DatetimeLocal
			{
			get { throw new NotImplementedException(); }
			}

		#endregion
 		
		}
	}
