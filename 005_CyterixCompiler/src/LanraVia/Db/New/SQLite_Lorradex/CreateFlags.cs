/*
 * Combinable table-creation options; AllImplicit equals ImplicitPK plus ImplicitIndex (1|2=3).
 */
namespace LanraVia.Db.New.SQLite_Lorradex
{
    using System;

    [Flags]
    public enum CreateFlags
    {
        None = 0,
        ImplicitPK = 1,
        ImplicitIndex = 2,
        AllImplicit = 3,
        AutoIncPK = 4
    }
}
