/*
 * Wraps a Categorie, which is a table of marks of one datatype, so it can be handled like any
 * other mark. The constructor flags the category as active when it is the current default table
 * for its datatype. Save and GetAllItems both work through the attached ViewModel: saving writes
 * the category record, and listing loads the child records and wraps each one.
 */
using System;
using LanraVia.Geo;
using LanraVia.Cyterix;
using LanraVia.Maps;

namespace LanraVia.Db
{
    /// <summary>
    /// A categorie mark that defines a table as a representent of the relevant PoiSegment, TrackPoints or Gpsroute class.
    /// </summary>
    public class CatEx : IMarkEx
    {
        public CatEx(Categorie cat, ViewModel viewmodel)
        {
            Mark = cat;
            Viewmodel = viewmodel;
            // Match compares this category's UID with the default-table UID stored for its
            // datatype. If DefaultTables has no entry yet, the category stays inactive.
            if (cat != null) cat.IsActive = DefaultTables.Match(this);
        }

        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Categorie;

        public void Save(bool full_save)
        {
            // Without a viewmodel there is no database to write to, so the call does nothing.
            if (Viewmodel == null) return;
            Viewmodel.SaveMark(Mark);
        }

        public Selection GetAllItems()
        {
            var items = new Selection();
            // Children are found by the category's datatype together with its Id. Each record is
            // wrapped in a fresh IMarkEx bound to the same viewmodel.
            foreach (var child in Viewmodel.GetCategorieRecords(((Categorie)Mark).Datatype, Mark.Id))
            {
                var markex = DbHelper.NewMarkEx(child, Viewmodel);
                items.Add(markex);
            }
            return items;
        }

        /// <summary>
        /// Each read runs GetAllItems again, so every access queries the database.
        /// </summary>
        public LocationArea BoundingBox => GetAllItems().BoundingBox;


        public IMark Mark { get; set; }

        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly => Viewmodel?.IsReadOnly ?? false;

        public Segments Track { get; set; }



        public VectorMap VectorMap { get; set; }

        public bool Hidden { get; set; }

        public string Name2 { get; set; }

        public bool NeedRecalc { get; set; }

        public long ID { get; set; }

        public LocationVector Vector { get; set; }

        /// <summary>
        /// The copy goes through the constructor, so its IsActive flag is worked out again from the
        /// default-table map.
        /// </summary>
        public IMarkEx Clone => new CatEx((Categorie)Mark.Clone, Viewmodel);
        public Coordinate Startpoint => Coordinate.Empty;
        public MouseHit MouseHit { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public void SetVectorStart(Coordinate coo)
        {
        }

        public override string ToString()
        {
            return Mark.Name;
        }

        public int CompareTo(object obj)
        {
            return Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }
    }
}
