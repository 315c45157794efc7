using System;

namespace LanraVia.Export
{
    /// <summary>
    /// Parameters of a marks export
    /// </summary>
    public class MarksExportParameter
    {
        /// <summary>
        /// Defaults are set in the property initializers below; File and Format are left unset.
        /// </summary>
        public MarksExportParameter()
        {
        }

        /// <summary>
        /// Filename to export to
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// Grmin max_shaping_pts_between_vias
        /// </summary>
        public int GarminMaxShapingPtsBetweenVias { get; set; }

        /// <summary>
        /// Flags what mark properties needs to be exported. If Name is not set, all mark properties are exported.
        /// </summary>
        public MarkExportFlags MarkFlags { get; set; } = MarkExportFlags.Name | MarkExportFlags.Profile | MarkExportFlags.Summary;

        /// <summary>
        /// Flags what mark point properties needs to be exported. If Pos is not set, all mark properties are exported.
        /// </summary>
        public MarkExportFlags MarkpointFlags { get; set; } = MarkExportFlags.Pos | MarkExportFlags.PointName | MarkExportFlags.TotalDist | MarkExportFlags.Info | MarkExportFlags.Time;

        /// <summary>
        /// Transcluded gpx to band driver tomtom
        /// Default true
        /// </summary>
        public bool TomTomReducePoints { get; set; } = true;

        /// <summary>
        /// Insert via points in xml so that garmin driver can understand the route
        /// Default true
        /// </summary>
        public bool GarminRouteFillUp { get; set; } = true;

        /// <summary>
        /// Max route points exported by garmin.maximum is 50.
        /// Default 50
        /// </summary>
        public int GarminMaxRoutePts { get; set; } = 50;


        /// <summary>
        /// Export format
        /// </summary>
        public MarksExportFormat Format { get; set; }

        /// <summary>
        /// Export format for TomTom, if other format than TomTom tends not to work
        /// default GPX_TomTom:
        /// </summary>
        public MarksExportFormat TomTomSendFormat { get; set; } = MarksExportFormat.GPX_TomTom;

        public bool EachMarkSeparateFile { get; set; }
    }

    class Parameter
    {
    }
}
