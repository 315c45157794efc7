/*
 * Wraps a native lap-data list so .NET callers can count, index, add, insert, remove and clear
 * laps and loop over them with foreach. Size, erase and clear cast the stored pointer to the
 * generic GxList type, while element access and insertion use lap-specific native calls. Nothing
 * is cached, so the wrapper and its enumerator read the list's current length on every call.
 */
using System;
using System.Collections;

namespace GarXface
{
    namespace Collections
    {
        public class Laps : IEnumerable
        {
            unsafe private GarXface4.LapDataList* m_pLst;
            unsafe internal Laps(GarXface4.LapDataList *pLst)
            {
                m_pLst = pLst;
            }
            /// <summary>
            /// Leaves m_pLst null; members that reach the native list need an instance made with
            /// the pointer constructor.
            /// </summary>
            internal Laps()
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
            /// Bounds are checked against the live native size, so for a 3-lap list index 3 throws
            /// IndexOutOfRangeException. Each get wraps the element pointer in a new LapData, so
            /// two reads of one index give two separate wrapper objects.
            /// </summary>
            unsafe public LapData this[int index]
            {
                get
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }
                    return new LapData(GarXface4.Free.LapDataList_at(m_pLst, (uint) index));
                }
                set
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }
                    // Hands the existing slot and the value's internal pointer to LapData_assign,
                    // so the slot is written through and Count stays the same.
                    GarXface4.Free.LapData_assign(GarXface4.Free.LapDataList_at(m_pLst, (uint) index), value.GetInternalPtr());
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

            unsafe public void Add(LapData newObject)
            {
                GarXface4.Free.LapDataList_push_back(m_pLst, newObject.GetInternalPtr());
            }

            unsafe public void Insert(int index, LapData newObject)
            {
                GarXface4.Free.LapDataList_insert(m_pLst, (uint)index, newObject.GetInternalPtr());
            }

            unsafe public void Clear()
            {
                GarXface4.Free.GxList_clear((GarXface4.GxList*) m_pLst);
            }


            /// <summary>
            /// Walks the owning Laps by position. The index starts at -1, and MoveNext steps it and
            /// then tests it against the current native size, so for two laps MoveNext returns
            /// true, true, then false. Current throws InvalidOperationException before the first
            /// MoveNext and once the index reaches the size.
            /// </summary>
            public class Enumerator : IEnumerator
            {
                int index;
                Laps m_pLst;
                public Enumerator(Laps pLst)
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
                                return new LapData(GarXface4.Free.LapDataList_at(m_pLst.m_pLst, (uint) i));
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
