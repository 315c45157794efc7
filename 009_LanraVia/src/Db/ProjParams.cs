/*
 * Defines a projection parameter row for the SQLite store and a wrapper that ties such a row to a
 * ViewModel. ProjParams holds a name, a source text, an info text, flags and a number, and
 * implements IMark so it can be handled like other marks; its members marked Ignore are not stored
 * as columns. ProjParamsEx sets up a random ID for unsaved rows, saves through ViewModel.SaveMark,
 * and looks up a row by EPSG code through a name filter.
 */
using LanraVia.Geo;
using LanraVia.Cyterix;
using SQLite;
using System;
using System.Linq;

namespace LanraVia.Db
	{
	public class ProjParams : IMark
		{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		[Indexed]
		public int IdCat { get; set; }
		[Indexed]
		public string Name { get; set; }
		public string Source { get; set; }
		public string Info { get; set; }
		public int Flags { get; set; }

		/// <summary>
		/// used for native projection number and boundingbox index
		/// </summary>
		public int Number { get; set; }

		public bool Deleted { get; set; }
		/// <summary>
		/// Lists and other text displays show the Info text, not Name.
		/// </summary>
		public override string ToString()
			{
			return Info;
			}

		public override bool Equals(object obj)
			{
			ProjParams p = obj as ProjParams;
			if (p == null)
				return false;
			// A matching nonzero Number settles equality at once, because a Number of 0 counts as
			// "no number". Otherwise the rows are equal if either Source or Info matches: two rows
			// with Number 0, different Source and the same Info compare equal.
			if (p.Number != 0 && p.Number == Number)
				return true;
			return (p.Source == Source) || (p.Info == Info);
			}
		public override int GetHashCode()
			{ return base.GetHashCode(); }
		public IMark Clone { get { throw new NotImplementedException(); } }
		[Ignore]
		public DateTime DatetimeLocal { get { throw new NotImplementedException(); } }
		[Ignore]
		public int Layer { get; set; }
		[Ignore]
		public int Rating { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		public bool Selected { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		public string Summary { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		public bool Visible { get {return false; } set { } }
		[Ignore]
		public DateTime Modified { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		public DateTime Created { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		[Ignore]
		public Links Links
			{
			get { throw new NotImplementedException(); }
		    set { throw new NotImplementedException(); }
			}
		}
	public class ProjParamsEx : IMarkEx
		{
		public ProjParamsEx(ProjParams pp, ViewModel viewmodel)
			{
			Viewmodel = viewmodel;
			Mark = pp;
			// Only a wrapped row with Id 0 gets a new random ID. If pp is null, Mark?.Id is null
			// rather than 0, so ID stays 0.
			if (Mark?.Id == 0) ID = DbExtensions.NewRandomID;
			}
		public EnumsConsts.eDatatypes Datatype { get { return EnumsConsts.eDatatypes.ProjParams; } }
		/// <summary>
		/// full_save is not used, and every call hands the wrapped row to ViewModel.SaveMark.
		/// </summary>
		public void Save(bool full_save)
			{ Viewmodel.SaveMark(Mark); }
		public ProjParams FindEpsg(int epsg)
			{
			// The EPSG code is matched against the Name column as text. For example, 4326 builds
			// the filter name='4326', and the first row that matches is taken.
			ProjParams pp = Viewmodel.GetMarks<ProjParams>(0, null, "name='" + epsg + "'").FirstOrDefault();
			// When no row matches, it returns a new unsaved row with Id 0 and Number 0 whose Info
			// reads, for example, "(4326 unknown)", so it still has display text.
			return pp ?? new ProjParams { Info = $"({epsg} unknown)" };
			}
		public IMark Mark { get; set; }
		public ViewModel Viewmodel { get; set; }
		/// <summary>
		/// Without a ViewModel the wrapper reports itself writable.
		/// </summary>
		public bool IsReadOnly { get { return Viewmodel == null ? false : Viewmodel.IsReadOnly; } }
		public Segments Track { get; set; }
		public LocationArea BoundingBox { get; }
		public VectorMap VectorMap { get; set; }
		public bool Hidden { get; set; }
		public string Name2 { get; set; }

		public bool NeedRecalc { get; set; }

		public long ID { get; set; }

		public LocationVector Vector { get; set; }

		public IMarkEx Clone { get { throw new NotImplementedException(); } }
		public Coordinate Startpoint { get { throw new NotImplementedException(); } }
		public Maps.MouseHit MouseHit { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public void SetVectorStart(Coordinate coo) { }
		public override string ToString()
			{
			return Mark.Name;
			}

		public int CompareTo(Object obj)
			{
			// The argument is cast to IMarkEx; any other type becomes null and throws here.
			return Mark.Name.CompareTo((obj as IMarkEx).Mark.Name); 
			}
		}
	}
