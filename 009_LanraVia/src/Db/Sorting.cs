/*
 * Maps the list sort modes to localized menu labels, back from labels to modes, and to SQL ORDER
 * BY fragments. ModeLabel and TryParse work as a pair: a label may carry a " (*)" suffix for the
 * current mode, and TryParse still accepts it because it matches by prefix.
 */
using LanraVia.Localization;

namespace LanraVia.Db
{
    public class Sorting
    {
        public enum Mode { None, NameAZ, NameZA, TimeNewest, TimerOldest }

        public static string ModeLabel(Mode mode, Mode current)
        {
            string label = "";
            switch (mode)
            {
                case Mode.NameAZ: label = AppResources.SortAZ; break;
                case Mode.NameZA: label = AppResources.SortZA; break;
                case Mode.TimeNewest: label = AppResources.SortNewer; break;
                case Mode.TimerOldest: label = AppResources.SortOlder; break;
            }
            // For Mode.None the label is empty, or just " (*)" when None is also the current mode.
            if (mode == current) label += " (*)";
            return label;
        }

        public static bool TryParse(string modelabel, out Mode mode)
        {
            // Checked in this order and the first prefix match wins, so a label that begins with
            // another label's text resolves to the earlier mode.
            if (modelabel.StartsWith(AppResources.SortAZ)) mode = Mode.NameAZ;
            else if (modelabel.StartsWith(AppResources.SortZA)) mode = Mode.NameZA;
            else if (modelabel.StartsWith(AppResources.SortNewer)) mode = Mode.TimeNewest;
            else if (modelabel.StartsWith(AppResources.SortOlder)) mode = Mode.TimerOldest;
            else { mode = Mode.None; return false; }

            return true;
        }

        /// <summary>
        /// Die Portionen der ORDER-BY Klausel für die einzelnen Sortierungen
        /// </summary>
        /// <returns>Kann als sqliteConnection.Query(columnorder + "...", parameter) gebraucht werden</returns>
        public static string OrderBy(Mode sort)
        {
            // Column names are bracketed; Mode.None yields an empty string, so callers can prepend
            // the result to a query without checking the mode.
            if (sort == Mode.NameAZ) return "ORDER BY [Name] ASC";
            if (sort == Mode.NameZA) return "ORDER BY [Name] DESC";
            if (sort == Mode.TimeNewest) return "ORDER BY [DateTime] DESC";
            if (sort == Mode.TimerOldest) return "ORDER BY [DateTime] ASC";
            return string.Empty;
        }
    }
}
