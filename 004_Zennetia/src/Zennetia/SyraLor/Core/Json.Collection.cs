using System.Collections;
using System.Collections.Generic;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Lets a JSONObject be built with a collection initializer ({ "key", value }) and walked
    /// over its member names in the order they were set.
    /// </summary>
    public partial class JSONObject : IEnumerable<string>
    {
        public void Add(string key, object value)
        {
            this[key] = value;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
