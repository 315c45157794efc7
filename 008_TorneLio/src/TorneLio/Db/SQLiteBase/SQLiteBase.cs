/*
 * Declares two empty abstract base types and four attribute classes with no members. The base
 * types have only protected constructors, so only subclasses can create instances. The attributes
 * carry no data, so only their presence on a code element can carry meaning.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorneLio.Db.SQLiteBase
{
    [SuppressMessage("Microsoft.Design", "CA1049:TypesThatOwnNativeResourcesShouldBeDisposable")]
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public abstract class TableMapping
    {
        protected TableMapping() { }
    }
    [SuppressMessage("Microsoft.Design", "CA1049:TypesThatOwnNativeResourcesShouldBeDisposable")]
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public abstract class SQLiteCommand
    {
        protected SQLiteCommand() { }
    }
}

namespace TorneLio.Db.SQLite
{
    /// <summary>
    /// Copy of SQLite-net v1.2.1 /  https://github.com/praeclarum/sqlite-net 
    /// </summary>
    public class PrimaryKeyAttribute : Attribute { }
    /// <summary>
    /// Like the attribute above it, this one has no members and inherits everything from Attribute.
    /// </summary>
    public class AutoIncrementAttribute : Attribute { }
    public class IndexedAttribute : Attribute { }
    public class IgnoreAttribute : Attribute { }
}
