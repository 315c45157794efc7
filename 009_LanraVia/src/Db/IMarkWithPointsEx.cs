using System.Threading.Tasks;
using LanraVia.Geo;
using System;
using System.Collections.Generic;

namespace LanraVia.Db
{
    /// <summary>
    /// Extends IMarkEx, so anything that accepts an IMarkEx also accepts a mark with points.
    /// </summary>
    public interface IMarkWithPointsEx:IMarkEx
    {
        ITourPlanner TourPlanner { get; set; }

        /// <summary>
        /// Add the point at a specific index.
        /// </summary>
        /// <param name="insert_at">position (0 is first)</param>
        bool AddPoint(IMarkPoint point, int insert_at = int.MaxValue);

        /// <summary>
        /// Removes points from database
        /// </summary>
        void RemovePoints(List<IMarkPoint> points);

        /// <summary>
        /// Clears all points in mark.
        /// </summary>
        void ClearPoints();

        /// <summary>
        /// Counts the points of the mark.
        /// </summary>
        int CountPoints();

        /// <summary>
        /// Recalculates the statistics after a change.
        /// </summary>
        void ReloadAfterChange();

        MoreData MoreData { get; set; }
    }

    public interface ITourPlanner
    {
        Task AddPoint(IMarkPoint point, Action<Selection> afterundoaction, ReportProgressDelegate progress);
        Task SetActive(bool active);

        IMarkEx MarkEx { get; }
    }

    /// <summary>
    /// None is 0, so it is the default for an unset creator.
    /// </summary>
    public enum SelectionCreator
    {
        None,
        XplorerTree,
        XplorerList,
        XplorerDetail,
        XplorerDetailTrpList,
        ProjectManager,
        SearchControl,
        RoutingControl,
        MapControl
    }

    /// <summary>
    /// Unspecified is 0, so an uninitialised value reads as Unspecified, the case its note says
    /// should not happen.
    /// </summary>
    public enum WhatsChanging
    {
        Unspecified, // should not happen
        SaveNew, // insert to db
        EditInfo, // changes in name/info/descr...
        EditGeometry, // mark is moved or split or or or
        Delete, // mark will never exist again
        DeleteFromMap, // mark is removed from screen
        MarkDeleted,  // flag is set to deleted = true in property 'deleted'
        ImportPaste,

        HideMarkInMap,
        Calibration,
        TogglePoiVisible,

        SetMouseOverEffectOn,
        SetMouseOverEffectOff,
        AutoZoomOn,
        AutoZoomOff,

        UnitsChanged // changes between US, European and Scientific
    }


}
