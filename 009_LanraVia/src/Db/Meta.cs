/*
 * Keeps string values under string keys in the Meta table, through the SQLite connection the view
 * model hands out on each call. Both methods look up the row whose key matches. Setting a value
 * updates that row or inserts a new one, and reading an absent key returns null.
 */
using System.Linq;
using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// generic key-value storage, direct access to db
    /// </summary>
    public class Meta
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }

        public static void SetValue(ViewModel vm, string key, string value)
        {
            var c = vm.GetConenction();
            // Key has no unique attribute, so if several rows share a key, only the first one
            // returned is updated or read.
            var m = c.QuerySimple<Meta>("select * from Meta WHERE key=?", key).FirstOrDefault();
            if (m != null)
            {
                m.Value = value;
                c.Update(m);
            }
            else
            {
                m = new Meta() { Key = key, Value = value };
                c.Insert(m);
            }
        }

        public static string GetValue(ViewModel vm, string key)
        {
            var c = vm.GetConenction();
            var m = c.QuerySimple<Meta>("select * from Meta WHERE key=?", key).FirstOrDefault();
            if (m != null)
            {
                return m.Value;
            }
            return null;

        }
    }

}
