/*
 * Renames a sequence of marks to a prefix, a running number and a suffix. RenameSelection counts
 * from Start in steps of Increment and skips waypoints that are not relevant without using up a
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Geo;

namespace LanraVia.Db
{
    public class Rename
    {
        public int Start { get; set; } = 1;
        public int Increment { get; set; } = 1;
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string Search { get; set; }
        public string Replace { get; set; }
        public bool LeadingZeros { get; set; } = true;

        public static void RenameSelection(IEnumerable<IMark> marks, Rename parameter)
        {
            // Make leading zeros
            var lz = "";
            // The padding format is sized from the count of all marks, including those skipped
            // below.
            if (parameter.LeadingZeros)
                lz = Units.FormatLeadingZeros(marks.Count());

            // Rename
            var idx = parameter.Start;
            foreach (var mark in marks)
            {
                if (!DoRename(mark)) continue;
                // By number
                var idxstr = idx.ToString(lz);
                mark.Name = parameter.Prefix + idxstr + parameter.Suffix;
                idx += parameter.Increment;
            }
        }

        static bool DoRename(IMark mark)
        {
            // Any mark that is not a RouteWaypoint is always renamed.
            return mark as RouteWaypoint == null || (mark as RouteWaypoint).IsRelevant;
        }
    }
}
