/*
 * Groups operations over the set of databases. These cover lookups of the standard and projection
 * databases, copying, deleting and opening databases, building a mark from a UID, sending a
 * selection to an IExternalDataProvider, temporary databases and per-map tile caches.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Geo;

namespace LanraVia.Db
{
    public interface IDbOperations
    {
        List<ViewModel> AllDbs { get; }
        ViewModel ProjectionsDb { get; }
        ViewModel StandardDb(DefaultDbs.DbType dbtype);

        Task CheckStandardDbAndTable(IMarkEx markex, DefaultDbs.DbType dbtype, Categorie table);

        bool DeleteDbs(Selection selection);

        bool CopyDb(string pathname, string newpathname, bool movedb);

        /// <summary>
        /// Returns the mark and passes any failure text back through the out error parameter.
        /// </summary>
        IMarkEx CreateFromUid(UID uid, out string error);
        Task Send(Selection selection, IExternalDataProvider dest);
        ViewModel OpenDatabase(string path, bool open_readonly, EnumsConsts.eDatatypes datatypes, bool autoclose);

        ViewModel CreateSaveTempDb(string name, List<IMarkEx> marks);

        string GetTileCacheName(MapItem map);
        ViewModel GetTileCache(MapItem map);

        void SetReadonly(string pathname, bool read_only);
    }




}
