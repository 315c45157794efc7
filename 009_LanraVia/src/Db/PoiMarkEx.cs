/*
 * Represents a point of interest as a mark. It can be built from a Poi, which is stored as the Tag
 * of a new PoiMark with no view model. It can also be built from a Waypoint together with the view
 * model that owns it. Saving hands the mark to that view model, and read-only state follows the
 * view model when there is one.
 */
using System;

using LanraVia.Maps;
using LanraVia.Localization;
using LanraVia.Cyterix;
using LanraVia.Geo;

namespace LanraVia.Db
{
    public class PoiMarkEx : IMarkEx, IComparable
    {
        public PoiMarkEx(Poi poi)
        {
            Mark = new PoiMark() { Tag = poi };
        }
        public PoiMarkEx(Waypoint poi, ViewModel viewmodel)
        {
            Viewmodel = viewmodel;
            Mark = poi;
            // A waypoint with Id 0 gets a new random ID on this wrapper. Mark.Id itself is left at
            // 0 here.
            if (Mark.Id == 0)
                ID = DbExtensions.NewRandomID;
        }
        public EnumsConsts.eDatatypes Datatype
        {
            get { return EnumsConsts.eDatatypes.Poi; }
        }
        public void Save(bool full_save)
        {
            // Requires a view model, which instances built from a Poi do not have.
            Viewmodel.SaveMark(Mark);
        }
        public IMark Mark { get; set; }
        public ViewModel Viewmodel { get; set; }
        public bool IsReadOnly
        {
            get
            {
                if (Viewmodel == null)
                    return false;
                return Viewmodel.IsReadOnly;
            }
        }
        public Segments Track { get; set; }
        public LocationArea BoundingBox { get; }
        public VectorMap VectorMap { get; set; }
        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }
        public LocationVector Vector { get; set; }

        public IMarkEx Clone
        {
            get;
        }

        public Coordinate Startpoint
        {
            get;
        }

        public MouseHit MouseHit
        {
            get; set;
        }
        public void SetVectorStart(Coordinate coo)
        {
        }
        public override string ToString()
        {
            return Mark.Name;
        }
        public int CompareTo(object obj)
        {
            return this.Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }
    }

}
