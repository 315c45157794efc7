/*
 * A static, process-wide clipboard for marks. InitCopy must run first: it starts a new list and
 * records the source view model, source category and cut flag, replacing anything pending.
 * AddToClip then wraps each mark against that source view model. Paste writes the wrapped marks
 * into a destination category and returns their ids. Every member reads the same static fields, so
 * a second copy before pasting replaces the first.
 */
using System;
using System.Collections.Generic;

namespace LanraVia.Db
{
    public class CopyPaste
    {
        static List<IMarkEx> _clipboardMarks;
        static Boolean _cut;
        static ViewModel _sourceViewmodel;
        static Categorie _sourceCat;

        public static List<IMarkEx> MarksInClip
        {
            get
            {
                return _clipboardMarks;
            }
        }

        public static int Count
        {
            get
            {
                if (_clipboardMarks == null) return 0;
                else return _clipboardMarks.Count;
            }

        }


        /// <summary>
        /// Reads the source category stored by InitCopy, so it is only valid after a copy has
        /// started.
        /// </summary>
        public static EnumsConsts.eDatatypes Datatype
        {
            get { return _sourceCat.Datatype; }
        }

        public static void InitCopy(ViewModel source_viewmodel, Categorie source_cat, Boolean cut)
        {
            _clipboardMarks = new List<IMarkEx>();
            _sourceViewmodel = source_viewmodel;
            _sourceCat = source_cat;
            _cut = cut;
        }


        /// <summary>
        /// True only for a non-empty clip of waypoints going into a route. For example, waypoints
        /// into a route gives true, but waypoints into a waypoint category gives false.
        /// </summary>
        public static Boolean CanPaste(EnumsConsts.eDatatypes dest)
        {
            if (Count == 0) return false;
            else
            {
                return dest == EnumsConsts.eDatatypes.Route && Datatype == EnumsConsts.eDatatypes.Waypoint;
            }
        }

        /// <summary>
        /// The list exists only after InitCopy, which also supplies the view model that each
        /// wrapped mark is built against.
        /// </summary>
        public static void AddToClip(IMark mark)
        {
            _clipboardMarks.Add(DbHelper.NewMarkEx(mark, _sourceViewmodel));
        }



        /// <summary>
        /// Returns null and sets message when the clip is empty or the data types differ. Otherwise
        /// it returns the ids of the pasted marks, in clipboard order.
        /// </summary>
        public static List<int> Paste(ViewModel dest_viewmodel, Categorie dest_cat, out String message)
        {
            Boolean foobar = false;
            if (Count == 0)
            {
                message = LanraVia.Localization.AppResources.CopyPasteNothing;
                return null;
            }
            else if (dest_viewmodel.Equals(_sourceViewmodel) && _sourceCat.Id == dest_cat.Id)
            {
                // Pasting into the very category it came from is allowed and skips the data type
                // test; the copies get a name suffix below.
                foobar = true;
            } 
            else if (_sourceCat.Datatype != dest_cat.Datatype) 
            {
                message = String.Format(LanraVia.Localization.AppResources.CopyPasteOnlyTable, _sourceCat.Datatype.ToString());
                return null;
            }

            try
            {
                List<int> idlist = new List<int>();
                foreach (IMarkEx markex in _clipboardMarks)
                {

                    // A cut within the same view model moves the mark itself: changing its
                    // category and saving it keeps the original record rather than cloning it.
                    if (dest_viewmodel.Equals(_sourceViewmodel) && _sourceCat.Id != dest_cat.Id && _cut)
                    {
                        markex.Mark.IdCat = dest_cat.Id;
                        int id = dest_viewmodel.SaveMark(markex.Mark); //Muss hier global ausprogrammiert werden, sonst gibt es Problem mit statischem Mark (bei mehrmaligen einügen aum saselben chpoint kommen sonst falsche Daten)
                        idlist.Add(id);
                    }
                    else
                    {
                        // Every other case saves a clone bound to the destination, hidden at
                        // first, and deletes the original only when cutting.
                        IMarkEx newMark = markex.Clone;
                        newMark.Viewmodel = dest_viewmodel;
                        newMark.Mark.IdCat = dest_cat.Id;
                        newMark.Mark.Visible = false;
                        if (foobar)
                        {
                            newMark.Mark.Name = newMark.Mark.Name + " duplicate";
                        }
                        newMark.Save(true);
                        idlist.Add(newMark.Mark.Id);
                        if (_cut)
                        {
                            _sourceViewmodel.DeleteItem(markex.Mark, DeleteMode.Delete);
                        }
                    }
                }
                // The reported count is the whole clipboard, not only the marks that reached the
                // id list.
                message = String.Format(LanraVia.Localization.AppResources.CopyPastePasted, DbHelper.CountRecords(EnumsConsts.eDatatypes.Record, Count));
                if (_cut)
                {
                    // Emptying after a cut means a second Paste finds Count 0 and reports that
                    // there is nothing to paste.
                    Clear();
                }
                return idlist;
            }
            catch (Exception e)
            {
                // Any failure turns into a null result with the exception text, and the ids
                // gathered so far are not returned.
                message = e.Message;
                return null;
            }
        }

        public static void Clear()
        {
            _clipboardMarks.Clear();
        }


    }
}
