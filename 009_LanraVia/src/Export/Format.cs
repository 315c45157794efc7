/*
 * Export option bits for marks, and the formats marks can be written to.
 */
using System;

namespace LanraVia.Export
{
    /// <summary>
    /// Bits combine by OR, e.g. Name | Pos | Time = 1 + 2048 + 262144 = 264193. Bits 3 through 10
    /// have no name.
    /// </summary>
    [Flags]
    public enum MarkExportFlags { Name = 1, Profile = 2, Summary = 4, Pos = 2048 /*0x00000800*/, PointName = 4096 /*0x00001000*/, Symbol = 8192 /*0x00002000*/, TotalDist = 16384 /*0x00004000*/, PartDist = 32768 /*0x00008000*/, Info = 65536 /*0x00010000*/, Coordinate = 131072 /*0x00020000*/, Time = 262144 /*0x00040000*/, Values = 524288 /*0x00080000*/ }

    public enum MarksExportFormat { GPX, GPX_Garmin, GPX_TomTom, ITN_TomTom, KMZ, KML, CSV, Photo, Printer }
}
