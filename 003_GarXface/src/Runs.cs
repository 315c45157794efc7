/*
 * Exposes a native run-data list to .NET as an enumerable collection with count, indexed get and
 * set, add, insert, remove and clear. The stored pointer is cast to the generic GxList type for
 * the operations shared across lists, and is used directly with the run-data functions for element
 * access, append and insert. Sizes are never cached: each bounds check and each enumerator step
 * reads the native length again.
 */
using System;
using System.Collections;

namespace GarXface
{
    namespace Collections
    {
        public class Runs : IEnumerable
        {
            unsafe private GarXface4.RunDataList* m_pLst;
            unsafe internal Runs(GarXface4.RunDataList *pLst)
            {
                m_pLst = pLst;
            }
            /// <summary>
            /// The parameterless constructor leaves m_pLst null, so only the pointer constructor
            /// yields a collection with a native list behind it.
            /// </summary>
            internal Runs()
            {
            }

            unsafe public int Count
            {
                get
                {
                    return (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst);
                }
            }


            /// <summary>
            /// Rejects an index at or above the current native size with IndexOutOfRangeException,
            /// for example index 5 on a 5-run list. Each read wraps the element pointer in a new
            /// RunData.
            /// </summary>
            unsafe public RunData this[int index]
            {
                get
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }
                    return new RunData(GarXface4.Free.RunDataList_at(m_pLst, (uint) index));
                }
                set
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }
                    // The element already at index receives value's data via RunData_assign; no
                    // element is added or removed.
                    GarXface4.Free.RunData_assign(GarXface4.Free.RunDataList_at(m_pLst, (uint) index), value.GetInternalPtr());
                }
            }

            unsafe public void Remove(int index)
            {
                if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                {
                    throw new IndexOutOfRangeException(); 
                }
                GarXface4.Free.GxList_eraseIndex((GarXface4.GxList*) m_pLst, (uint) index);
            }

            unsafe public void Add(RunData newObject)
            {
                GarXface4.Free.RunDataList_push_back(m_pLst, newObject.GetInternalPtr());
            }

            unsafe public void Insert(int index, RunData newObject)
            {
                GarXface4.Free.RunDataList_insert(m_pLst, (uint) index, newObject.GetInternalPtr());
            }

            unsafe public void Clear()
            {
                GarXface4.Free.GxList_clear((GarXface4.GxList*) m_pLst);
            }


            /// <summary>
            /// Enumerates the owning Runs by an index that begins at -1. MoveNext increments first
            /// and then compares with the native size, so a 3-run list gives true three times and
            /// then false. Reading Current outside 0 to size minus one throws
            /// InvalidOperationException.
            /// </summary>
            public class Enumerator : IEnumerator
            {
                int index;
                Runs m_pLst;
                public Enumerator(Runs pLst)
                {
                    m_pLst = pLst;
                    index = -1;
                }

                unsafe public virtual object Current
                {
                    get
                    {
                        if (index >= 0)
                        {
                            int i = index;
                            if (i < (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst.m_pLst))
                            {
                                return new RunData(GarXface4.Free.RunDataList_at(m_pLst.m_pLst, (uint) i));
                            }
                        }
                        throw new InvalidOperationException();
                    }
                }

                public virtual void Reset()
                {
                    index = -1;
                }

                unsafe public virtual  bool MoveNext()
                {
                    index++;
                    return index < (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst.m_pLst);
                }
            }//enumerator class


            public virtual IEnumerator GetEnumerator()
            {
                return new Enumerator(this);
            }




        }//class
    }//namespace
}//namespace
