/*
 * Presents a native course list as an indexable, enumerable .NET collection. It forwards the held
 * list pointer to the static GxList helpers for length, lookup, add, insert, remove and clear.
 * Lookups return a new Course wrapped around the native element pointer. The indexer setter copies
 * data into the existing element rather than replacing it. The nested enumerator walks by index
 * and rereads the list length each time it moves.
 */
namespace GarXface
{
    namespace Collections
    {
        using System;
        using static GarXface4.GxListFunctions;

        internal unsafe class Courses : System.Collections.IEnumerable
        {
            /// <summary>
            /// The native list behind every operation. It stays null when the parameterless
            /// constructor is used.
            /// </summary>
            private GarXface4.CourseList * m_pLst;
            public Courses (GarXface4.CourseList * pLst)
            {
                m_pLst = pLst;
            }
            
            public Courses ()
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
            /// Indexes are compared with the list length read on each call. For example, with 4
            /// courses, index 4 raises IndexOutOfRangeException.
            /// </summary>
            public Course this [int index]
            {
                get
                {
                    int nCount = (int) ListLen (( GarXface4.GxList *) m_pLst);
                    if (index >= nCount)
                        throw new System.IndexOutOfRangeException ();
                    return new Course (ListItem (m_pLst, ( uint ) index));
                }
                set
                {
                    int nCount = (int) ListLen (( GarXface4.GxList *) m_pLst);
                    if (index >= nCount)
                        throw new System.IndexOutOfRangeException ();
                    
                    // The element is updated in place. The GxObject header is copied first, then
                    // three 4-byte values at byte offsets 8, 12 and 16 of the new course's native
                    // record.
                    GarXface4.Course * pCourse = ListItem (m_pLst, ( uint ) index);
                    GarXface4.Course * pNewObj = value.GetInternalPtr ();
                    * ( GarXface4.GxObject *) pCourse = * ( GarXface4.GxObject *) pNewObj;
                    * ( int *) (( byte *) pCourse + 8) = * ( int *) (( byte *) pNewObj + 8);
                    * ( int *) (( byte *) pCourse + 12) = * ( int *) (( byte *) pNewObj + 12);
                    * ( int *) (( byte *) pCourse + 16) = * ( int *) (( byte *) pNewObj + 16);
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
            public void Add (Course newObject)
            {
                // The course's native pointer goes directly to ListAdd. Insert passes its index
                // through as unsigned, without checking it here.
                ListAdd (m_pLst, newObject.GetInternalPtr ());
                return;
            }
            public void Insert (int index, Course newObject)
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
                return new Courses.Enumerator (this);
            }
            
            public class Enumerator : System.Collections.IEnumerator
            {
                /// <summary>
                /// The value -1 means "before the first item". MoveNext must be called before
                /// Current is valid.
                /// </summary>
                private int index;
                private Courses m_pLst;
                public Enumerator (Courses pLst)
                {
                    m_pLst = pLst;
                    index = -1;
                }
                
                public virtual object Current
                {
                    get
                    {
                        // Current throws InvalidOperationException outside the range 0 to length
                        // minus 1, rather than touching the list.
                        if (index < 0)
                            throw new System.InvalidOperationException ();
                        int len = ( int ) ListLen (( GarXface4.GxList *) m_pLst.m_pLst);
                        if (index >= len)
                            throw new System.InvalidOperationException ();
                        return new Course (ListItem (m_pLst.m_pLst, ( uint ) index));
                    }
                }
                public virtual void Reset ()
                {
                    index = -1;
                    return;
                }
                public virtual bool MoveNext ()
                {
                    // The length is reread on every call. An empty list makes the first call
                    // return false.
                    index = index + 1;
                    return index < ( int ) ListLen (( GarXface4.GxList *) m_pLst.m_pLst);
                }
            }
        }
    }
}
