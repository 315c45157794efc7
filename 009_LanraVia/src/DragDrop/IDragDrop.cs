using LanraVia.Db;
using System.Threading.Tasks;

namespace LanraVia.DragDrop
{
    /// <summary>
    /// Drop actions a drop target can return; None means the drop is refused.
    /// </summary>
    public enum DropAction
    {
        None,
        /// <summary>
        /// copy content (datafields, not images)
        /// </summary>
        Copy,
        /// <summary>
        /// move content (datafields, not images)
        /// </summary>
        Move,
        /// <summary>
        /// load as new viewmodel, close current one
        /// </summary>
        Open,
        /// <summary>
        /// copy content
        /// </summary>
        Import,
        /// <summary>
        /// create external inline link, open in new datasource
        /// pdf file page number
        /// qvm map id
        /// </summary>
        Link
    }

    /// <summary>
    /// Drop target contract. The DropAllow methods answer before a drop, and the Drop methods then
    /// perform it.
    /// </summary>
    public interface IDragDrop
    {
        /// <summary>
        /// Returns the action the destination accepts, which may differ from the requested one.
        /// </summary>
        DropAction DropAllowSelection(Selection sourceselection, IMarkEx destination, DropAction requestedaction);
        DropAction DropAllowFiles(string[] files, IMarkEx destination);
        /// <summary>
        /// insertindex gives the position among the destination's children where dropped items are
        /// placed.
        /// </summary>
        Task DropSelection(Selection selection, IMarkEx destination, DropAction dropaction, int insertindex);
        Task DropFiles(string[] files, IMarkEx destination);
        /// <summary>
        /// Tells callers whether an insert position is honoured by DropSelection.
        /// </summary>
        bool AllowInsert { get; }
    }
}
