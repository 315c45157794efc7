/*
 * Gives .NET code a collection view over a native route list: Count, a bounds-checked indexer,
 * Add, Insert, Remove, Clear and a foreach enumerator. Size, erase and clear go through the
 * generic GxList functions by casting the route-list pointer, while element access and insertion
 * use route-specific calls. No size is stored on the managed side, so each operation and each
 * enumerator step asks the native list for its current length.
 */
using System;
using System.Collections;

namespace GarXface
{
    namespace Collections
    {
        public class Routes : IEnumerable
        {
            /// <summary>
            /// Pointer to the native route list; every member reaches the list through native calls
            /// on it.
            /// </summary>
            unsafe private GarXface4.RouteList* m_pLst;
            unsafe internal Routes(GarXface4.RouteList *pLst)
            {
                m_pLst = pLst;
            }
            internal Routes()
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
            /// Valid indexes are those below the native size read at call time, so with 4 routes
            /// index 4 throws IndexOutOfRangeException. The getter returns a fresh Route wrapper
            /// around the element pointer on each call.
            /// </summary>
            unsafe public Route this[int index]
            {
                get
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }
                    return new Route(GarXface4.Free.RouteList_at(m_pLst, (uint) index));
                }
                set
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }
                    // Writes value into the route already held at index through Route_assign;
                    // Count does not change.
                    GarXface4.Free.Route_assign(GarXface4.Free.RouteList_at(m_pLst, (uint) index), value.GetInternalPtr());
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

            unsafe public void Add(Route newObject)
            {
                GarXface4.Free.RouteList_push_back(m_pLst, newObject.GetInternalPtr());
            }

            unsafe public void Insert(int index, Route newObject)
            {
                GarXface4.Free.RouteList_insert(m_pLst, (uint)index, newObject.GetInternalPtr());
            }

            unsafe public void Clear()
            {
                GarXface4.Free.GxList_clear((GarXface4.GxList*) m_pLst);
            }


            /// <summary>
            /// Tracks a position starting at -1. MoveNext advances it and compares it with the live
            /// route count, so with 1 route it returns true and then false. Current rebuilds a
            /// Route for the position and throws InvalidOperationException when the position is -1
            /// or has reached the count.
            /// </summary>
            public class Enumerator : IEnumerator
            {
                int index;
                Routes m_pLst;
                public Enumerator(Routes pLst)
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
                                return new Route(GarXface4.Free.RouteList_at(m_pLst.m_pLst, (uint) i));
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
