/*
 * Tracks which table (category) in the MyData database is the default target for each datatype.
 * The choice is stored as a map from datatype to UID text, which the caller passes in and can
 * store again later. Init must run first, since every other method relies on the database
 * operations and the notify callback it keeps. When a stored default cannot be resolved, it is
 * recreated in MyData, recorded again and announced through the callback if it is new.
 */
using System;
using System.Collections.Generic;
using LanraVia.Localization;

namespace LanraVia.Db
{
    public class DefaultTables
    {



        public static Dictionary<int, string> DefaultTablesUid { get; private set; } = new Dictionary<int, string>();

        private static IDbOperations _dbOperations;
        private static Action<Selection> _notifynewaction;

        /// <summary>
        /// After this call each of the six listed datatypes has an entry, created through ReCreate
        /// where one was missing. Entries already in the map are kept without checking them.
        /// </summary>
        public static void Init(Dictionary<int, string> defaulttablesuid, IDbOperations dboperations, Action<Selection> notifynewaction)
        {
            _dbOperations = dboperations;
            _notifynewaction = notifynewaction;

            DefaultTablesUid = defaulttablesuid;

            // A null map is replaced, so later TryGetValue calls never hit null.
            if (DefaultTablesUid == null) DefaultTablesUid = new Dictionary<int, string>();
            EnumsConsts.eDatatypes[] datatypes = {EnumsConsts.eDatatypes.Waypoint, EnumsConsts.eDatatypes.Track, EnumsConsts.eDatatypes.Route, EnumsConsts.eDatatypes.Map, EnumsConsts.eDatatypes.Project,EnumsConsts.eDatatypes.Drawing };
            foreach (var datatype in datatypes) if (!DefaultTablesUid.ContainsKey((int)datatype)) ReCreate(datatype);
        }


        static IMarkEx ReCreate(EnumsConsts.eDatatypes dt)
        {
            var viewmodel = _dbOperations.StandardDb(DefaultDbs.DbType.MyData);
            bool isnew;
            // A null name asks for the category of this datatype. isnew tells whether it had to be
            // created, and only then are listeners told.
            CatEx cx = new CatEx(viewmodel.GetOrCreateCategorie(null, dt, out isnew), viewmodel);
            if (isnew) _notifynewaction(new Selection(cx));
            string duid = UID.Create(cx).ToString();
            // This overwrites any stale entry, for example one whose UID no longer resolves.
            DefaultTablesUid[(int)dt] = duid;
            return cx;
        }

        static IMarkEx GetDefaultCatex(EnumsConsts.eDatatypes dt)
        {
            string uidtext;
            if (DefaultTablesUid.TryGetValue((int)dt, out uidtext))
            {
                string missingname;
                var markex =  _dbOperations.CreateFromUid(UID.Create(uidtext, _dbOperations), out missingname);
                // If CreateFromUid cannot resolve the UID it gives null, and control falls through
                // to ReCreate.
                if (markex != null) return markex;
                
            }

           return ReCreate(dt);

        }

        /// <summary>
        /// Returns the previous default. If the given table is already active, nothing changes and
        /// the current default is returned. IsActive flags are only changed in memory here; nothing
        /// is saved.
        /// </summary>
        public static IMarkEx SetNewDefaultTable(IMarkEx markex)
        {
            var dt = ((Categorie)markex.Mark).Datatype;
            var def = GetDefaultTableForMenu(dt).Item2;
            if (!((Categorie)markex.Mark).IsActive)
            {
                ((Categorie)def.Mark).IsActive = false;
                DefaultTablesUid[(int)dt] = UID.Create(markex).ToString();
                ((Categorie)markex.Mark).IsActive = true;
            }
            return def;
        }

        public static void AssignDefaultViewmodelAndCat(Selection selection)
        {
            var cx = GetDefaultCatex(selection.Datatype);
            AssignViewmodelAndCat(selection, new Selection(cx));
        }

        public static void AssignDefaultViewmodelAndCat(IMarkEx markex)
        {
            var selection = new Selection(markex);
            AssignDefaultViewmodelAndCat(selection);
        }


        public static void AssignViewmodelAndCat(Selection selection, Selection destcategorieselection)
        {
            foreach (var item in selection)
            {
                item.Viewmodel = destcategorieselection.DestViewmodel;
                // All items take the Id of the first item in the destination selection as their
                // category.
                item.Mark.IdCat = destcategorieselection.MarkFirstItem.Id;
            }
        }


        /// <summary>
        /// Returns false for null, for marks that are not categories, and for datatypes with no
        /// stored default.
        /// </summary>
        public static bool Match(IMarkEx cat)
        {
            if (!(cat?.Mark is Categorie)) return false;
            var dt = ((Categorie)cat.Mark).Datatype;
            string uidtext;
            if (DefaultTablesUid.TryGetValue((int)dt, out uidtext))
            {
                UID defaultcatuid = UID.Create(uidtext, _dbOperations);
                UID catuid = UID.Create(cat);
                return defaultcatuid.IsEqual(catuid);
            }
            return false;
        }



        public static Tuple<string, IMarkEx> GetDefaultTableForMenu(EnumsConsts.eDatatypes dt)
        {
            IMarkEx cx = GetDefaultCatex(dt);
            // The menu label names the datatype, and the second value is the resolved default
            // table.
            return new Tuple<string, IMarkEx>(string.Format(AppResources.TextNewTableFor, DbHelper.DatatypesToString(dt)), cx);
        }

    }
}
