/*
 * Defines how long-running code reports progress. Either a control or a delegate takes a message,
 * an eReportStatus and a percent, which default to Info and 0, and returns a bool.
 */
using System;


namespace LanraVia
{
    public interface IReportProgressControl
    {
        /// <summary>
        /// With the defaults, ReportProgress("x") reports Info at 0 percent.
        /// </summary>
        bool ReportProgress(string message, eReportStatus status = eReportStatus.Info, int percent = 0);
        void Restart();
    }

    public enum eReportStatus
    {
        Info,
        Busy,
        Done,
        DoneClear,
        Progress,
        Error,
        NoInternetForTiles,
        MustRender,
        DebugInfo,
        MessageBox,
        PinchZoom,
        DebugStartTimer,
        DebuStopTimer,
        SqliteException,
        ModalWait,
        ModalDone,
        Cancel,
        AutoClose10,

        /// <summary>
        /// These continue the implicit numbering from 18. The members error and progress differ
        /// from Error and Progress only in case, which C# treats as distinct members.
        /// </summary>
        Busy1,
        Done1,
        Info2,
        Good,
        Nothing,
        Ok,
        Processing,
        Warning,
        error,
        progress,
        Active,
        Normal,
        Ready,
        Statistic,
        Working,
        Progress100,
    }


    /// <summary>
    /// Matches ReportProgress exactly, so a control's ReportProgress method group can be passed
    /// wherever this delegate is expected.
    /// </summary>
    public delegate bool ReportProgressDelegate(string message, eReportStatus status = eReportStatus.Info, int percent = 0);
}
