/*
 * Defines the choices offered when a record clashes with one already stored: overwrite, keep, save
 * anyway, rename, ignore all, or cancel. A Solution holds the chosen action, the new name for
 * renaming, and a flag to stop asking. As written, Solve clears error and returns true on both
 * paths.
 */
using LanraVia.Geo;
using LanraVia.Localization;
using System;


namespace LanraVia.Db
{
    public class DuplicateConflicts
    {
        public enum eAction
        {
            IgnoreAllConflicts,
            OverwriteExistingWithNewRecord,
            KeepExistingDiscardNewRecord,
            IgnoreExistingSaveAnyway,
            RenameNewRecord,
            Cancel
        }



        public class Solution
        {
            public eAction Action { get; set; }
            public string NewName { get; set; }
            public bool DontAksAnymore { get; set; }
        }


        public static bool Solve(Selection selection, HandleDuplicateDelegate duplicateshandler, out string error)
        {
            error = string.Empty;
            if (selection.IsBasicDatabaseMarkNew)
            {
                var destvm = selection.DestViewmodel;
                foreach (var item in selection)
                {

                }
                return true;
            }



            return true;
        }
    }
}
