/*
 * Presents a native course-point list as an indexable, enumerable .NET collection. Each member
 * passes the stored list pointer to the static GxList helper functions. Reads return a new
 * CoursePoint wrapped around the native element pointer. The indexer setter overwrites an existing
 * element in place instead of swapping pointers. The enumerator keeps only an index and the owning
 * collection, and rereads the list length at every step, so it reflects items added or removed
 * during the loop.
 */
namespace GarXface
{
    namespace Collections
    {
        using System;
        using static GarXface4.GxListFunctions;

        internal unsafe class CoursePoints : System.Collections.IEnumerable
        {
            /// <summary>
            /// The native list that every member works on. The parameterless constructor leaves it
            /// null.
            /// </summary>
            private GarXface4.CoursePointList * m_pLst;
            public CoursePoints (GarXface4.CoursePointList * pLst)
            {
                m_pLst = pLst;
            }
            
            public CoursePoints ()
            {
            }
            
            public int Count
            {
                get
                {
                    return ((int) ListLen (( GarXface4.GxList *) m_pLst));
                }
            }
            /// <summary>
            /// Bounds are checked against the live list length. For example, with 3 items, index 2
            /// is read and index 3 throws IndexOutOfRangeException.
            /// </summary>
            public CoursePoint this [int index]
            {
                get
                {
                    int nCount = (int) ListLen (( GarXface4.GxList *) m_pLst);
                    if (index >= nCount)
                        throw new System.IndexOutOfRangeException ();
                    return new CoursePoint (ListItem (m_pLst, ( uint ) index));
                }
                set
                {
                    int nCount = (int) ListLen (( GarXface4.GxList *) m_pLst);
                    if (index >= nCount)
                        throw new System.IndexOutOfRangeException ();
                    
                    // The element keeps its place and address in the list. The GxObject header and
                    // the lat, lon, type and mode fields of the given point are copied over it.
                    GarXface4.CoursePoint * pCourse = ListItem (m_pLst, ( uint ) index);
                    GarXface4.CoursePoint * pNewObj = value.GetInternalPtr ();
                    * ( GarXface4.GxObject *) pCourse = * ( GarXface4.GxObject *) pNewObj;
                    pCourse -> lat = pNewObj -> lat;
                    pCourse -> lon = pNewObj -> lon;
                    pCourse -> type = pNewObj -> type;
                    pCourse -> mode = pNewObj -> mode;
                }
            }
            public void Remove (int index)
            {
                int nCount = (int) ListLen (( GarXface4.GxList *) m_pLst);
                if (index >= nCount)
                    throw new System.IndexOutOfRangeException ();
                
                ListRemove (( GarXface4.GxList *) m_pLst, ( uint ) index);
                return;
            }
            public void Add (CoursePoint newObject)
            {
                // Hands the point's native pointer directly to ListAdd. Insert does the same at a
                // position, with no bounds check of its own.
                ListAdd (m_pLst, newObject.GetInternalPtr ());
                return;
            }
            public void Insert (int index, CoursePoint newObject)
            {
                ListInsert (m_pLst, ( uint ) index, newObject.GetInternalPtr ());
                return;
            }
            public void Clear ()
            {
                ListClear (( GarXface4.GxList *) m_pLst);
                return;
            }
            public virtual System.Collections.IEnumerator GetEnumerator ()
            {
                return new CoursePoints.Enumerator (this);
            }
            
            public class Enumerator : System.Collections.IEnumerator
            {
                /// <summary>
                /// Starts at -1 so the first MoveNext lands on item 0. Reset returns to this state.
                /// </summary>
                private int index;
                private CoursePoints m_pLst;
                public Enumerator (CoursePoints pLst)
                {
                    m_pLst = pLst;
                    index = -1;
                }
                
                public virtual object Current
                {
                    get
                    {
                        // Before the first MoveNext, or once MoveNext has passed the end, this
                        // throws InvalidOperationException instead of reading the list.
                        if (index < 0)
                            throw new System.InvalidOperationException ();
                        int len = ( int ) ListLen (( GarXface4.GxList *) m_pLst.m_pLst);
                        if (index >= len)
                            throw new System.InvalidOperationException ();
                        return new CoursePoint (ListItem (m_pLst.m_pLst, ( uint ) index));
                    }
                }
                public virtual void Reset ()
                {
                    index = -1;
                    return;
                }
                public virtual bool MoveNext ()
                {
                    // Increments first and then compares with the current length, so with 2 items
                    // three calls return true, true, false.
                    index = index + 1;
                    return index < ( int ) ListLen (( GarXface4.GxList *) m_pLst.m_pLst);
                }
            }
        }
    }
}
