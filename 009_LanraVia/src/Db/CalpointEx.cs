using System;
using LanraVia.Geo;
using LanraVia.Cyterix;
using LanraVia.Maps;
using LanraVia.Maps.Projection;

namespace LanraVia.Db
{
    /// <summary>
    /// A Waypoint that represents a calibration point and has a ParentMap link
    /// The mark is a Waypoint, where GetPos points to the index of the calibration point 
    /// </summary>
    public class CalpointEx : IMarkEx
    {
        public IMarkEx ParentMap { get; set; }

        private int _calPointIndex;

        /// <summary>
        /// The waypoint's Pos is taken once as the index into the map's calibration points, so it
        /// goes stale if points before it are removed.
        /// </summary>
        public CalpointEx(Waypoint poi, IMarkEx mapex)
        {
            Mark = poi;
            ParentMap = mapex;
            _calPointIndex = poi.Pos;
        }

        /// <summary>
        /// Moves the calibration point to the given pixel position of the parent map and saves the map
        /// </summary>
        /// <param name="newpixel"></param>
        public void PointMoved(Tuple<double, double> newpixel)
        {
            // Edits the calibration of the parent map and saves the whole map; this wrapper's own
            // Save does nothing.
            MapItem mapitem = (MapItem)ParentMap.Mark;
            CalibrationInfo calInfo = mapitem.Calibration;

            var calpoint = calInfo.CalibrationPoints[_calPointIndex];
            // Pixels are cut to whole numbers, so 12.7 becomes 12.
            calpoint.MapPoint.X = (int)newpixel.Item1;
            calpoint.MapPoint.Y = (int)newpixel.Item2;
            // The calibration is assigned back so that the map registers the change before saving.
            mapitem.Calibration = calInfo;
            ParentMap.Save(true);
        }

        public void DeletePoint()
        {
            MapItem map = (MapItem)ParentMap.Mark;
            CalibrationInfo cal = map.Calibration;
            // Later points shift down by one, so other CalpointEx objects on the same map then
            // point at the wrong index.
            cal.CalibrationPoints.RemoveAt(_calPointIndex);
            map.Calibration = cal;
            ParentMap.Save(true);
        }

        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Waypoint;

        public IMark Mark { get; set; }

        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly => ParentMap.Viewmodel.IsReadOnly;

        public Segments Track { get; set; }

        public LocationArea BoundingBox { get; }

        public VectorMap VectorMap { get; set; }

        public bool Hidden { get; set; }

        public string Name2 { get; set; }

        public bool NeedRecalc { get; set; }

        public long ID { get; set; }

        public LocationVector Vector { get; set; }

        public IMarkEx Clone => throw new NotSupportedException();

        public Coordinate Startpoint => throw new NotSupportedException();

        public MouseHit MouseHit { get; set; }

        public void SetVectorStart(Coordinate coo) {}

        public override string ToString()
        {
            return Mark.Name;
        }

        public int CompareTo(object obj)
        {
            // Expects obj to be an IMarkEx, such as a MapEx or another CalpointEx.
            return Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }

        public void Save(bool full_save)
        {
            
        }
    }
}
