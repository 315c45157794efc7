using System;

namespace LanraVia.Db.New.SQLite_Lorradex
{
    /// <summary>
    /// Flags controlling Create
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
        /// <summary>
        /// Create No extra properties
        /// </summary>
        None = 0,
        /// <summary>
        /// Create a primary key if precdense props did not contain one
        /// </summary>
        ImplicitPK = 1,
        /// <summary>
        /// Create an index if props do not contain it
        /// </summary>
        ImplicitIndex = 2 ,
        /// <summary>
        /// Create a primary key and index if propd do not contain them
        /// </summary>
        AllImplicit = ImplicitPK|ImplicitIndex,
        /// <summary>
        /// Just a primary key for DB Version 8 and later
        /// </summary>
        AutoIncPK = 4,

    }
}
