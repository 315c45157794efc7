/*
 * Adapts a native track-log list into a .NET collection that can be counted, indexed, edited and
 * walked with foreach. Shared list operations cast the pointer to GxList, while fetching,
 * appending and inserting track logs use track-log-specific native calls. Remove, Add and Clear
 * are virtual, so a subclass can replace them. Each call works on the live native list, and no
 * managed copy of its contents is kept.
 */
using System;
using System.Collections;


namespace GarXface
{
    namespace Collections
    {
        public class TrackLogs : IEnumerable
        {
            /// <summary>
            /// Native track-log list pointer; the Enumerator reads it through its owning TrackLogs.
            /// </summary>
            unsafe private GarXface4.TrackLogList* m_pLst;
            unsafe internal TrackLogs(GarXface4.TrackLogList *pLst)
            {
                m_pLst = pLst;
            }
            internal TrackLogs()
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
            /// Both accessors compare index with the native size fetched at call time and throw
            /// IndexOutOfRangeException at or beyond it, for example index 2 on a 2-log list. The
            /// getter creates a new TrackLog wrapper per call, and the setter writes value into the
            /// existing slot through TrackLog_assign.
            /// </summary>
            unsafe public TrackLog this[int index]
            {
                get
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }
                    return new TrackLog(GarXface4.Free.TrackLogList_at(m_pLst, (uint) index));
                }
                set
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }
                    GarXface4.Free.TrackLog_assign(GarXface4.Free.TrackLogList_at(m_pLst, (uint) index), value.GetInternalPtr());
                }
            }

            unsafe public virtual void Remove(int index)
            {
                GarXface4.Free.GxList_eraseIndex((GarXface4.GxList*) m_pLst, (uint) index);
            }

            unsafe public virtual void Add(TrackLog newObject)
            {
                GarXface4.Free.TrackLogList_push_back(m_pLst, newObject.GetInternalPtr());
            }

            unsafe public void Insert(int index, TrackLog newObject)
            {
                GarXface4.Free.TrackLogList_insert(m_pLst, (uint) index, newObject.GetInternalPtr());
            }

            unsafe public virtual void Clear()
            {
                GarXface4.Free.GxList_clear((GarXface4.GxList*) m_pLst);
            }


            /// <summary>
            /// Starts one position before the first log. MoveNext steps forward and reports whether
            /// the position is still below the native count. Current throws
            /// InvalidOperationException before the first MoveNext and after the end.
            /// </summary>
            public class Enumerator : IEnumerator
            {
                int index;
                TrackLogs m_pLst;
                public Enumerator(TrackLogs pLst)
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
                                return new TrackLog(GarXface4.Free.TrackLogList_at(m_pLst.m_pLst, (uint) i));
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
