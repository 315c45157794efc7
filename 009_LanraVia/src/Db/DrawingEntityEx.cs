/*
 * Wraps a DrawingEntity so that it can be handled as a mark with points. It can stand alone with
 * its own view model, or belong to a DrawingEx parent. When it has a parent, the view model and
 * the NeedRecalc flag are read through that parent. Position data comes from the single coordinate
 * of the mark: BoundingBox and Startpoint are both built from Mark.Coordinate(). Saving first
 * hands the entity back to the parent drawing and then asks the view model to store it as a point.
 */
using LanraVia.Geo;
using LanraVia.Cyterix;
using System.Collections.Generic;

namespace LanraVia.Db
{
    public class DrawingEntityEx : IMarkWithPointsEx, IMarkPointEx
    {
        public IMark Mark { get; set; }
        /// <summary>
        /// Typed view of Mark; it yields null when Mark holds anything other than a DrawingEntity.
        /// </summary>
        DrawingEntity _dre
        {
            get { return Mark as DrawingEntity; }
        }

        public EnumsConsts.eDatatypes Datatype
        {
            get { return EnumsConsts.eDatatypes.DrawingEntity; }
        }

        /// <summary>
        /// Each read returns a new Segments object, and assignments are discarded, so nothing can
        /// be stored here.
        /// </summary>
        public Segments Track
        {
            get
            {
                return new Segments();
            }
            set
            {

            }
        }
        public LocationArea BoundingBox
        {
            get { return new LocationArea(Mark.Coordinate()); }
        }
        public Coordinate Startpoint
        {
            get { return Mark.Coordinate(); }
        }

        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        /// <summary>
        /// No local storage: the flag lives on the parent, so setting it through any child entity
        /// sets it for the whole parent.
        /// </summary>
        public bool NeedRecalc { get => Parent.NeedRecalc; set => Parent.NeedRecalc = value; }
        public long ID { get; set; }
        public IMarkWithPointsEx Parent { get; set; }

        public DrawingEntityEx(DrawingEntity dre, ViewModel viewmodel)
        {
            Mark = dre;
            Viewmodel = viewmodel;
        }
        public DrawingEntityEx(DrawingEntity dre, DrawingEx parent)
        {
            Mark = dre;
            Parent = parent;
            // The view model is also stored locally, but the Viewmodel getter keeps reading it
            // from the parent while Parent is set.
            Viewmodel = parent.Viewmodel;
        }

        ViewModel _viewmodel;
        /// <summary>
        /// Read from Parent when there is one; otherwise the view model given to the constructor is used.
        /// </summary>
        public ViewModel Viewmodel
        {
            get
            {
                return Parent != null ? Parent.Viewmodel : _viewmodel;
            }
            set
            {
                _viewmodel = value;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                if (Viewmodel == null)
                    return false;
                return Viewmodel.IsReadOnly;
            }
        }

        /// <summary>
        /// The replace step runs before the point save, so the parent drawing already holds the
        /// current Mark when it is persisted. The full_save flag is not used.
        /// </summary>
        public void Save(bool full_save)
        {
            if (Parent is DrawingEx)
                (Parent as DrawingEx).DREsReplace(Mark);
            Viewmodel?.SavePoint(Mark as IMarkPoint);
        }
        public LocationVector Vector { get; set; }
        public void SetVectorStart(Coordinate coo)
        {
        }

        public IMarkEx Clone
        {
            get
            {
                // The copy keeps the same Parent reference, so it shares the parent drawing with
                // the original. It receives the view model as resolved at this moment.
                return new DrawingEntityEx(Mark.Clone as DrawingEntity, Viewmodel) { Parent = Parent };
            }
        }


        public LanraVia.Maps.MouseHit MouseHit { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public MoreData MoreData { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public ITourPlanner TourPlanner { get; set; }

        /// <summary>
        /// Appends to the entity's segment in every case, because insert_at is not used. Null
        /// points are ignored, and the result is false either way.
        /// </summary>
        public bool AddPoint(IMarkPoint point, int insert_at = int.MaxValue)
        {
            if (point != null)
            {
                _dre.Segment.Add(point);
            }
            return false;
        }

        public void RemovePoints(List<IMarkPoint> points)
        {
        }

        public void ClearPoints()
        {
        }

        public void ReloadAfterChange()
        {
        }

        public int CountPoints()
        {
            if (_dre.Segment != null)
                return _dre.Segment.Count;
            // An entity with no segment counts as having zero points.
            return 0;
        }
    }
}
