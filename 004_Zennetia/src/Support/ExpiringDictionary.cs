/*
 * Stores key/value pairs in a Hashtable that maps each key to a CacheNode, and the same nodes form
 * a doubly linked list between two sentinel nodes to track recency. Adds and successful reads move
 * a node to the front, just after head, so the node just before tail is the least recently added
 * or read, and RemoveOldest evicts it. Each node carries a time that the indexer getter checks,
 * dropping the entry on read once that time has passed. Adds, removals, reordering reads and
 * RemoveOldest lock on the inner table with Monitor.
 */
using System;
using System.IO.Compression;
using System.Net.Cache;
using System.Collections.Generic;
using System.Threading;
using Zennetia.SyraLor.Internal;

using Zennetia.SyraLor.Repositories;




#pragma warning disable
namespace Support
{
class ExpiringDictionary : System.Collections.IDictionary  {
    /// <summary>
    /// head and tail are sentinels that are never put in table; real nodes always sit between them,
    /// so unlinking a node never has to check for a missing neighbour.
    /// </summary>
    CacheNode head;
    CacheNode tail;
    System.Collections.IDictionary table = new System.Collections.Hashtable();

    public ExpiringDictionary()  {
        // Sentinels get DateTime.MaxValue so their time can never count as passed.
        head = new CacheNode(null, null, System.DateTime.MaxValue);
        tail = new CacheNode(null, null, System.DateTime.MaxValue);

        head.Next = tail;
        tail.Previous = head;
    }

    public void Add(object key, object value) {
        // Plain adds get a fixed lifetime of 1000 days.
        AddWithExpiry(key, value, System.TimeSpan.FromDays(1000));
    }

    public void AddWithExpiry(object key, object value, TimeSpan lifetime) {
        CacheNode node;
        System.Threading.Monitor.Enter(table);
        try {
            // The expiry time is fixed here: a lifetime of ten minutes gives Now plus ten minutes.
            node = new CacheNode(key, value, System.DateTime.Now.Add(lifetime));
            // Dropping any older node for the key first keeps one list node per key; Remove takes
            // the same Monitor again, which Monitor allows for the thread that already holds it.
            Remove(key);
            table[key] = node;

            // Splice in right after head: the new node points to the old first node and to head,
            // then both neighbours point back to it. Adding A then B leaves the list as head, B,
            // A, tail.
            node.Next = head.Next;
            node.Previous = head;
            (head.Next).Previous = node;
            head.Next = node;
        }
        finally {
            System.Threading.Monitor.Exit(table);
        }
    }

    public void Clear()  {
        // Fresh sentinels detach every old node at once instead of unlinking them one by one.
        table.Clear();
        head = new CacheNode(null, null, System.DateTime.MaxValue);
        tail = new CacheNode(null, null, System.DateTime.MaxValue);
        head.Next = tail;
        tail.Previous = head;
    }

    public bool Contains(object key)  {
        return table.Contains(key);
    }

    public System.Collections.IDictionaryEnumerator GetEnumerator()  {
        // Enumeration walks the Hashtable, so its order follows hashing, not the recency list.
        return new CacheNodeEnumerator(table.GetEnumerator());
    }

    public bool IsFixedSize {
        get { return table.IsFixedSize; }
    }

    public bool IsReadOnly {
        get { return table.IsReadOnly; }
    }

    public System.Collections.ICollection Keys {
        get { return table.Keys; }
    }

    public void Remove(object key)  {
        CacheNode node;
        System.Threading.Monitor.Enter(table);
        try
        {
            // Hashtable returns null for a missing key, so removing an absent key does nothing; a
            // null key makes Hashtable throw.
            node = (CacheNode)table[key];
            if (node != null)
            {
                (node.Previous).Next = node.Next;
                (node.Next).Previous = node.Previous;

                table.Remove(key);
            }
        }
        finally {
            System.Threading.Monitor.Exit(table);
        }
    }

    public System.Collections.ICollection Values {
        get
        {
            // The table's values are CacheNode wrappers, so a new ArrayList is filled with each
            // node's Value.
            System.Collections.ArrayList values = new System.Collections.ArrayList(table.Count);

            foreach (object value in table.Values)
            {
                values.Add(((CacheNode)value).Value);
            }

            return values;
        }
    }

    public object this[object key] {
        get
        {
            CacheNode node = (CacheNode)table[key];
    
            if (node != null)
            {
                // An entry whose LastAccessed time is earlier than now is removed and reported as
                // null, the same as a missing key; an entry added with a one-minute lifetime and
                // read two minutes later ends up here.
                if (node.LastAccessed < System.DateTime.Now) {
                    Remove(key);
                    return null;
                }

                System.Threading.Monitor.Enter(table);
                try {
                    // Unlink the node from its current spot, then relink it just after head so
                    // this read marks it most recent.
                    node.Previous.Next = node.Next;
                    (node.Next).Previous = node.Previous;

                    node.Next = head.Next;
                    node.Previous = head;

                    (head.Next).Previous = node;
                    head.Next = node;
                }
                finally {
                    System.Threading.Monitor.Exit(table);
                }
                
                return node.Value;
            }

            
            return null;
        }

        set
        {
            // An existing key keeps its node, list position and time, and only the value is
            // replaced; a new key goes through Add and gets the 1000-day lifetime.
            if (table.Contains(key))
            {
                ((CacheNode)table[key]).Value = value;
            }
            else
            {
                Add(key, value);
            }
        }
    }

    public void CopyTo(Array array, int index)
    {
        throw new NotSupportedException();
    }

    public int Count
    {
        get { return table.Count; }
    }

    public bool IsSynchronized
    {
        get { return table.IsSynchronized; }
    }

    public object SyncRoot
    {
        get { return table.SyncRoot; }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return new CacheNodeEnumerator(table.GetEnumerator());
    }

    public object RemoveOldest() {
        object result = null;

        System.Threading.Monitor.Enter(table);
        try {
            // On an empty list tail.Previous is the head sentinel, and nothing is removed.
            if (tail.Previous != head) {
                // tail.Previous is the least recently added or read node; its value is kept for
                // the return, then the node is removed from table and unlinked.
                result = tail.Previous.Value;
                table.Remove(tail.Previous.Key);

                (tail.Previous.Previous).Next = tail;
                tail.Previous = tail.Previous.Previous;
            }
        }
        finally {
            System.Threading.Monitor.Exit(table);
        }

       // Returns null when the list was empty, which is also what a stored null value yields.
       return result;
    }

    /// <summary>
    /// Walks from head along Next links, failing if any node's Next does not point back to it, and
    /// passes only if the walk ends at tail.
    /// </summary>
    internal bool IsConsistent() {
        CacheNode node = head;

        while (node.Next!=null) {
            if (node.Next.Previous != node) {
                return false;
            }
            node = node.Next;
        }

        if (node != tail) {
            return false;
        }

        return true;
    }
}
}
