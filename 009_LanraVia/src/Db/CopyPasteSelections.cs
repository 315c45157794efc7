using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Localization;

namespace LanraVia.Db
{
    /// <summary>
    /// Holds the pending clipboard state for one copy or paste at a time. The source selection and
    /// requested action are static, so a new Init replaces whatever was copied before.
    /// </summary>
    public class CopyPasteSelections
    {
        public static DragDrop.DropAction PasteAction;

        public static void Init(Selection source_selection, DragDrop.DropAction pasteaction)
        {
            PasteAction = pasteaction;
            SourceSelection = source_selection;
        }

        public static Selection SourceSelection = Selection.Empty;

        /// <summary>
        /// Checks the stored clipboard selection against a destination, using the action given to
        /// Init.
        /// </summary>
        public static bool CanPaste(Selection dest_selection)
        {
            return CanPaste(SourceSelection, dest_selection, PasteAction) != DragDrop.DropAction.None;
        }

        /// <summary>
        /// if there is a something to copy
        /// </summary>
        /// <param name="source_selection"></param>
        /// <param name="dest_selection"></param>
        /// <param name="requestedaction"></param>
        /// <returns></returns>
        public static DragDrop.DropAction CanPaste(Selection source_selection, Selection dest_selection, DragDrop.DropAction requestedaction)
        {
            // Decides which drop action applies when the source selection lands on the
            // destination, or None when it cannot. A returned Copy may override a requested Move,
            // for example for uploads, file sources, or points that a route does not yet contain.
            if (source_selection.IsEmpty)
                return DragDrop.DropAction.None;

            if (!dest_selection.IsWritable)
                return DragDrop.DropAction.None;

            // do not copypaste a folder
            // you can use move though
            if (source_selection.Datatype == EnumsConsts.eDatatypes.Folder || source_selection.IsCloudOrFtp || source_selection.IsQVMA)
                return DragDrop.DropAction.None;

            // Only a single destination item is accepted. An empty destination, or several items,
            // always gives None.
            if (dest_selection.Count != 1)
                return DragDrop.DropAction.None;

            bool canpaste = false;
            // A duplicate means the destination is the parent of the first source item, that is,
            // pasting back into the place it came from.
            bool isduplicate = CheckDuplicate(source_selection, dest_selection);

            if (dest_selection.IsSingleFolder)
            {
                // A folder accepts a database, a GPS device that has a destination viewmodel, or
                // files whose content matches the database type.
                canpaste = source_selection.Datatype == EnumsConsts.eDatatypes.Database ||
                           (source_selection.Datatype == EnumsConsts.eDatatypes.GpsDevice && source_selection.DestViewmodel != null) ||
                           Files.Filetypes.MatchContent(source_selection.Filenames, new List<EnumsConsts.eDatatypes> { EnumsConsts.eDatatypes.Database });
            }
            else if (dest_selection.IsCloudOrFtp || dest_selection.IsQVMA)
            {
                // upload a file to ftp or cloud or android virtual
                if (!source_selection.IsCloudOrFtpOrFile)
                {
                    // Uploads are always copies. The requested action is overwritten here before
                    // the shared checks at the end.
                    canpaste = DataProviderHelper.CanUpload(DbExtensions.ExternalDataProvider(dest_selection.MarkExFirstItem), source_selection);
                    if (canpaste)
                        requestedaction = DragDrop.DropAction.Copy;
                }
            }
            else if (dest_selection.IsSingleDatabase)
            {
                // into a database - only categories
                canpaste = source_selection.Datatype == EnumsConsts.eDatatypes.Categorie && dest_selection.HasProperViewmodel;
            }
            else if (dest_selection.IsSingleCategorie)
            {
                // Cloud files go into a category only when their content matches the category's
                // datatype.
                if (source_selection.Datatype == EnumsConsts.eDatatypes.CloudFile)
                {
                    canpaste = Files.Filetypes.MatchContent(source_selection.Filenames, new List<EnumsConsts.eDatatypes> { dest_selection.CategorieDatatype });
                }
                else
                {
                    // Waypoint categories also take POIs and route points. Photo categories take
                    // waypoints. Every other category needs an exact datatype match.
                    if (dest_selection.CategorieDatatype == EnumsConsts.eDatatypes.Waypoint)
                        canpaste = source_selection.Datatype == EnumsConsts.eDatatypes.Poi ||
                                    source_selection.Datatype == EnumsConsts.eDatatypes.Waypoint ||
                                    source_selection.Datatype == EnumsConsts.eDatatypes.RouteWP;
                    else if (dest_selection.CategorieDatatype == EnumsConsts.eDatatypes.Photo)
                        canpaste = source_selection.Datatype == EnumsConsts.eDatatypes.Waypoint;
                    else
                        canpaste = dest_selection.CategorieDatatype == source_selection.Datatype;
                }
            }
            else if (dest_selection.IsSingleProject)
            {
                // projects contain one or more categories in one database
                // you cannot store projects and categories from different databases
                if (source_selection.Datatype == EnumsConsts.eDatatypes.Project)
                    return DragDrop.DropAction.None;

                // A basic database mark is linked to the project, not copied. Other sources fall
                // through with canpaste still false and give None.
                if (source_selection.IsBasicDatabaseMark)
                    return DragDrop.DropAction.Link;
            }
            else if (dest_selection.IsSingleRoute)
            {
                // only points
                if (source_selection.IsIMarkPoints &&
                    (source_selection.Creator == SelectionCreator.XplorerDetail ||
                     !isduplicate
                    ))
                {
                    // Points a route does not yet contain are always copied, whatever was
                    // requested. Points already in the route keep the requested action.
                    if (!dest_selection.RouteContainsPoints(source_selection))
                        return DragDrop.DropAction.Copy;

                    return requestedaction;
                }
            }
            else if (dest_selection.IsSingleTrack)
            {
                // Only trackpoints may be moved into a track. Every other point type is copied.
                if (source_selection.IsIMarkPoints && !isduplicate)
                {
                    if (source_selection.Datatype != EnumsConsts.eDatatypes.Trackpoint)
                        return DragDrop.DropAction.Copy;

                    return requestedaction;
                }
            }

            // return
            if (!canpaste)
                return DragDrop.DropAction.None;

            // copy only when source IsCloudOrFtpOrFile
            if (canpaste && source_selection.IsCloudOrFtpOrFile)
                requestedaction = DragDrop.DropAction.Copy;

            // 7.4.7.37 for DraggingDetail is not supported at the moment. Problem is that the Dragging panel is not part of the Page, so can only pass one item.
            bool isdraggingdetail = false;

            // This flag is always false, so any duplicate returns None here. That makes the
            // isduplicate term in the next check have no effect.
            if (isduplicate && !isdraggingdetail)
                return DragDrop.DropAction.None;

            // use requested action by user
            if (requestedaction == DragDrop.DropAction.Copy || isduplicate)
                return DragDrop.DropAction.Copy;

            if (source_selection.IsCloudOrFtp || source_selection.IsQVMA)
                return DragDrop.DropAction.Copy;

            // Move is reached only when a paste is possible, it is not a duplicate, the request
            // was not Copy, and the source is not cloud, FTP or QVMA.
            return DragDrop.DropAction.Move;
        }

        /// <summary>
        /// Compares the destination uid with the parent of the first source item's uid. Only the
        /// first item is checked, not the whole selection.
        /// </summary>
        static bool CheckDuplicate(Selection source_selection, Selection dest_selection)
        {
            return dest_selection.UidFirstItem.IsEqual(source_selection.UidFirstItem.Parent);
        }

        /// <summary>
        /// Copy or move selected items
        /// </summary>
        /// <param name="source_selection"></param>
        /// <param name="dest_selection"></param>
        /// <param name="pasteaction"></param>
        /// <param name="insertindex"></param>
        /// <param name="reportprogress"></param>
        public async static Task<DragDrop.DropAction> Paste(Selection source_selection, Selection dest_selection, DragDrop.DropAction pasteaction, int insertindex, ReportProgressDelegate reportprogress)
        {
            // import non folders as background task
            DragDrop.DropAction result = DragDrop.DropAction.None;
            // check insertindex = -1
            await Task.Run(async () =>
            {
                // bulk update - needded for multiple items delete
                // sync is needed at the moment because one would wait for the other
                // sqlAutoCommit(false); for both file system and database !
                var conn = dest_selection.DestViewmodel?.GetConenction();
                // cant paste into another ftp file, or zoud z file, nothing is selected, no destviewmodel, etc.
                if (conn != null && insertindex == -1)
                {
                    // Only a plain paste (insertindex -1) into a destination with a connection
                    // runs inside one transaction. The paste is waited for inside the transaction
                    // scope.
                    conn.RunInTransaction(() => result = DoPaste(source_selection, dest_selection, pasteaction, insertindex, reportprogress).GetAwaiter().GetResult());
                }
                else
                    result = await DoPaste(source_selection, dest_selection, pasteaction, insertindex, reportprogress);
            });

            // Holds None when DoPaste fails before assigning. Exceptions from the background task
            // are rethrown by the await.
            return result;
        }

        /// <summary>
        /// Performs the paste that CanPaste allowed. It recurses when a whole category is copied
        /// into a database. Errors are reported through reportprogress and then rethrown.
        /// </summary>
        static async Task<DragDrop.DropAction> DoPaste(Selection source_selection, Selection dest_selection, DragDrop.DropAction pasteaction, int insertindex, ReportProgressDelegate reportprogress)
        {
            var dest_viewmodel = dest_selection.DestViewmodel;
            try
            {
                // Repeats the emptiness and single-destination checks, because Paste can be called
                // without CanPaste first.
                if (source_selection.IsEmpty || dest_selection.Count != 1)
                {
                    reportprogress(AppResources.CopyPasteNothing, eReportStatus.Info, 0);
                    return DragDrop.DropAction.None;
                }

                reportprogress(AppResources.AppBarPaste + " " + source_selection.ToString(), eReportStatus.Busy, 0);

                bool duplicate = CheckDuplicate(source_selection, dest_selection);
                bool iscut = pasteaction == DragDrop.DropAction.Move;

                // list of available projects is already set, just add to it
                if (dest_selection.IsSingleProject)
                {
                    // projects contain one or more categories in one database
                    // you cannot store projects and categories from different databases
                    var dest_project = dest_selection.MarkExFirstItem as ProjectEx;
                    // its ok to add the whole selection, proj pages will simply ignore irrelevant items
                    dest_project.Add(source_selection);
                    ((IMarkEx)dest_project).Save(true); // store the name in db ?
                }

                // A project destination only links: none of the branches below runs for it.
                else if (dest_selection.IsCloudOrFtp || dest_selection.IsQVMA)
                {
                    await dest_selection.MarkExFirstItem.ExternalDataProvider().Send(source_selection);
                }
                else if (dest_selection.IsSingleFolder)
                {
                    // destselection is a folder
                    FolderEx dest_folder = dest_selection.MarkExFirstItem as FolderEx;
                    // The duplicate flag is passed on so the folder can decide how to name copies
                    // placed in their own source folder.
                    await dest_folder.CopyMoveFiles(source_selection, iscut, duplicate);
                }
                else if (dest_selection.IsSingleCategorie && dest_selection.CategorieDatatype == EnumsConsts.eDatatypes.Project)
                {
                    // these will be converted to a project
                    ProjectEx.CreateNewProject(source_selection, dest_selection);
                }
                else
                {
                    // special case, to a route or track
                    if ((dest_selection.IsSingleRoute || dest_selection.IsSingleTrack) && (source_selection.IsIMarkPoints))
                    {
                        // Points are appended at int.MaxValue, meaning the end of the path. They
                        // are saved once after the loop, not per point.
                        IMarkWithPointsEx dest_path = dest_selection.MarkExFirstItem as IMarkWithPointsEx;
                        foreach (IMarkEx markex in source_selection)
                        {
                            dest_path.AddPoint(markex.Mark as IMarkPoint, int.MaxValue);
                        }
                        dest_selection.MarkExFirstItem.Save(true);
                        // notify changes in Routes and tacks, only delete if its a cut-operation
                        if (iscut)
                        {
                            foreach (IMarkEx markex in source_selection)
                            {
                                // On a cut, sources are removed only after the destination path
                                // has been saved, so a failed save leaves the originals in place.
                                markex.Viewmodel?.DeleteItemKeepId(markex.Mark, DeleteMode.Delete);
                            }
                        }
                        reportprogress(string.Format(AppResources.CopyPastePasted, source_selection.ToString()), eReportStatus.Done, 0);
                        return pasteaction;
                    }

                    // most basic case is to paste to a single Categorie
                    int sourc_cat = source_selection.Categorie.Id;
                    // Categorie is read here for both selections, before any branch uses it, so a
                    // selection without a category fails at this point.
                    int dest_cat = dest_selection.Categorie.Id;

                    foreach (IMarkEx markex in source_selection)
                    {
                        IMark marksource = markex.Mark;

                        if (dest_selection.IsSingleDatabase)
                        {
                            // copy a complete Categorie to this database 
                            // paste target is a database - copy any categorie
                            if (dest_selection.HasProperViewmodel)
                            {
                                // Copies the category row first so it gets a new Id, then pastes
                                // its items into it through the recursive call.
                                var cat = new CatEx(markex.Mark.Clone as Categorie, dest_viewmodel);
                                if (duplicate)
                                    DbHelper.AssignDuplicateName(cat);
                                cat.Save(true);
                                var items = (markex as CatEx).GetAllItems();
                                if (items.Count > 0)
                                {
                                    var newselctionx = new Selection(cat);
                                    // The source category is deleted only when it had items. An
                                    // empty category is copied but never removed on a cut.
                                    await DoPaste(items, newselctionx, pasteaction, insertindex, reportprogress);
                                    // original Categorie is deleted
                                    if (iscut)
                                        markex.Viewmodel.DeleteItemKeepId(markex.Mark, DeleteMode.Delete);
                                }
                            }
                        }
                        else if (dest_selection.IsSingleCategorie || dest_selection.IsSingleProject)
                        {
                            // we deep_copy one marks to one other categorie, in different databases or not.
                            if (dest_viewmodel.IsSame(markex.Viewmodel) && sourc_cat != dest_cat && iscut)
                            {
                                // just update the categorie
                                IMark m = marksource.Clone;
                                // Within the same database, a move to another category updates the
                                // existing row in place instead of inserting and deleting.
                                m.Id = marksource.Id; // it is important to save over !
                                m.IdCat = dest_cat;
                                dest_viewmodel.SaveMark(m);
                            }
                            else
                            {
                                // paste target is a single points Categorie
                                // if its a clone, save it, or if its within a readonly database.
                                IMarkEx clonedmarkex = (markex.Mark.Id == 0 && HelperX.IsFlagNotSet(markex.Mark.Flags, int.MinValue))
                                            ?
                                            markex // readonly or temporary mark, its already a clone, 
                                            :
                                            markex.Clone; // insert these into this database

                                // is it neccesary to set viewmodel, idcat, load icon and save to db ?
                                clonedmarkex.Viewmodel = dest_viewmodel; /*we cannot reuse the Wrapper, so we set the new viewmodel*/
                                // but this is not enough, categories needs to be switched
                                clonedmarkex.Mark.IdCat = dest_cat;

                                if (duplicate)
                                    DbHelper.AssignDuplicateName(clonedmarkex);
                                clonedmarkex.Save(true);
                                // The delete happens after the destination save, so a cut never
                                // loses the item if the save throws.
                                if (iscut && markex.Viewmodel != null)
                                    markex.Viewmodel.DeleteItemKeepId(marksource, DeleteMode.Delete); // must be deleted from source database
                            }
                        }
                    }
                }
                reportprogress(string.Format(AppResources.CopyPastePasted, source_selection.ToString()), eReportStatus.Done, 0);
                return pasteaction;
            }
            catch (Exception ex)
            {
                reportprogress(ex.Message, eReportStatus.Error, 0);
                // Rethrowing keeps the failure visible to the caller after it has been reported.
                throw; // CAUTION ! calling async void functions will CRASH (do not catch)
            }
        }

        public static void Clear()
        {
            SourceSelection.Clear();
        }
    }
}
