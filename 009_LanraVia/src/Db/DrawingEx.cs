using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Geo;
using LanraVia.Cyterix;
using LanraVia.Maps;
using LanraVia.Db.Style;
using Newtonsoft.Json;

namespace LanraVia.Db
{
    /// <summary>
    /// A wrapper around the Drawing class that holds a List of all DrawingPoints belonging to this Drawing
    /// Is being used by DrawingEditor while points are added to the Drawing.
    /// </summary>
    public class DrawingEx : IMarkWithPointsEx
    {
     
        private List<DrawingEntity> _dres;

        private DrawingEntityEx _currentDrex;


        private bool _createNewDreOnNextPoint;


        /// <summary>
        /// Create an empty DrawingEx - is not bound to a table
        /// </summary>
        public DrawingEx() : this(new Drawing(), null) { }

        /// <summary>
        /// Constructor for mapping of Drawings to their Sqlite Table representation
        /// </summary>
        /// <param name="drawing"></param>
        /// <param name="viewmodel"></param>
        public DrawingEx(Drawing drawing, ViewModel viewmodel)
        {
            
            Mark = drawing;
            Viewmodel = viewmodel;

            // A random ID marks a drawing that is not yet saved; Save resets it to 0.
            if (Mark.Id == 0) ID = DbExtensions.NewRandomID;
        }


        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Drawing;



        public bool Hidden { get; set; }
        public string LegendFile { get; set; }

        public void Save(bool full_save)
        {
            // Unsaved until it has a viewmodel and a category; nothing is written before then.
            if (Viewmodel == null || Mark.IdCat == 0) return;

            Mark.Id = Viewmodel.SaveMark(Mark);  
            if (full_save && Mark.Id != 0)
            {
                SaveAndRenumberPoints();
            }
            if (ID != 0) ID = 0;
        }


        /// <summary>
        /// All stored entities are deleted and the list is written again, with Pos numbered 1, 2, 3
        /// in list order.
        /// </summary>
        private void SaveAndRenumberPoints()
        {
            if (Mark.Id != 0)
            {
                int pos = 0;
                foreach (var pin in DREs)
                {
                    pin.IdParent = Mark.Id;
                    pin.Pos = ++pos;
                }
                Viewmodel.DeleteDrawingEntities(Mark.Id, DeleteMode.Delete);
                Viewmodel.SavePointsAdd<DrawingEntity>(DREs);
            }
        }


        public LocationArea BoundingBox
        {
            get
            {
                var bbox = new LocationArea();

                foreach(var dre in DREs)
                {
                    bbox.Join(dre.Segment.BoundingBox);
                }

                return bbox;
            }
        }

        public List<DrawingEntity> DREs
        {
            get
            {
                if (_dres == null)
                {
                    // Loaded once; new or unbound drawings start with an empty list.
                    _dres = Mark?.Id == 0 || Viewmodel == null ? new List<DrawingEntity>() : Viewmodel.GetDrawingEntities(Mark).ToList();
                }

                return _dres;
            }
            set
            {
                _dres = value;
            }
        }

        internal void DREsReplace(IMark newdre)
        {
            if (_dres == null) return;
            // Only replaces an entity that is already loaded with the same Id; otherwise nothing
            // happens.
            var index =_dres.FindIndex(d => d.Id == newdre.Id);
            if (index >= 0) _dres[index] = (DrawingEntity)newdre; 
        }


        // This is enough information to able to plot an image of the Drawing:

        // Set when we start drawing a new drawing entity

        public DrawingEntityType NewEntityType { get; set; }

        public IMarkStyle NewEntityStyle { get; set; }




        public void AddEntity(DrawingEntity dre)
        {
            DREs.Add(dre);
        }

        [JsonIgnore]
        public MoreData MoreData { get; set; }
        [JsonIgnore]
        public ITourPlanner TourPlanner { get; set; }

        // Add a point to the current DrawingEntity (either new, or appending to the latest)
        // Decide whether we want to finish this DrawingEntity and start a new one before
        // appending, that is, if they are not allowed to grow beyond the first 2 points (regardless of the insert_at param)
        public bool AddPoint(IMarkPoint point, int insert_at = Int32.MaxValue)
        {
            // null point is a special case where we just want to reset so we start a new DREx on the next point
            if (point == null) { _createNewDreOnNextPoint = true; }
            else
            {
                // A new entity starts when there is none yet, when one was finished, or when the
                // entity type has changed.
                if (_currentDrex == null || _createNewDreOnNextPoint ||
                    (((DrawingEntity)_currentDrex.Mark).EntityType != NewEntityType))
                {
                    // Start a new DrawingPlotEntity to which we will append
                    _createNewDreOnNextPoint = false;

                    // Example name: with 2 entities already present a Circle gets the name
                    // "Circle3". NewEntityStyle must be set beforehand.
                    var newDrawingPlotEntity = new DrawingEntity() { EntityType = NewEntityType, Name = $"{NewEntityType}{DREs?.Count+1}", Segment = new Segment() };
                    NewEntityStyle.CopyStyleToMark(newDrawingPlotEntity);

                    _currentDrex = new DrawingEntityEx(newDrawingPlotEntity, this);
                    DREs.Add(newDrawingPlotEntity);  // add to our List of actual DrawingPlotEntities
                }

                // Append to the current DrawingPlotEntity either at the specified position or at the end
                _currentDrex.AddPoint(point, insert_at);

                // For the following entity types we only allow two points on them.
                //   Circle, Ellipse, Rectangle
                // Since all the other below types can be appended to, we just keep going.
                if(NewEntityType==DrawingEntityType.Circle || NewEntityType == DrawingEntityType.Ellipse || NewEntityType == DrawingEntityType.Rectangle)
                    _createNewDreOnNextPoint = (_currentDrex.CountPoints() == 2);
                else
                    _createNewDreOnNextPoint = false;

            }

            // True tells the caller that the next point starts a new entity.
            return _createNewDreOnNextPoint;
        }

        public void RemovePoints(System.Collections.Generic.List<IMarkPoint> drawingentities)
        {
            foreach (var point in drawingentities)
            {
                DREs.Remove((DrawingEntity)point);

            }
        }

        public void ClearPoints()
        {
            DREs.Clear(); 
            _currentDrex = null;
        }

        public void ReloadAfterChange()
        {
        }

        public int CountPoints()
        {
            if ( DREs != null ) return DREs.Count;
            return 0;
        }

        public MouseHit MouseHit { get; set; }




        public IMark Mark { get; set; }

        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly => Viewmodel?.IsReadOnly ?? false;

        public Segments Track { get; set; }

        public VectorMap VectorMap { get; set; }


        public string Name2 { get; set; }

        public bool NeedRecalc { get; set; }

        public long ID { get; set; }

        public LocationVector Vector { get; set; }

        /// <summary>
        /// Entities are cloned one by one, so edits to the clone do not reach the original.
        /// </summary>
        public IMarkEx Clone => new DrawingEx((Drawing)Mark.Clone, Viewmodel) { NewEntityType = NewEntityType, NewEntityStyle = NewEntityStyle, DREs = DREs.Select(d => (DrawingEntity)d.Clone).ToList() };
        public Coordinate Startpoint => BoundingBox?.Center;

        public void SetVectorStart(Coordinate coo) { }

        public override string ToString()
        {
            return Mark.Name;
        }

        public int CompareTo(object obj)
        {
            var otherName = obj is DrawingEx drex ? drex.Mark.Name : (obj as MapEx).Mark.Name;
            return Mark.Name.CompareTo(otherName);
        }
    }


}
