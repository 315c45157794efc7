/*
 * Wraps a native list of waypoint categories and exposes each category as its name string. Reading
 * builds a managed string from the native name, and writing copies the managed string into a
 * temporary ANSI buffer in unmanaged memory and hands it to the native assign. The collection
 * offers count, indexed read and write, remove, clear and foreach enumeration. Entries are changed
 * in place by index, and every size check reads the native list afresh.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace GarXface
{
 
    namespace Collections
    {
        public class WaypointCategories : IEnumerable
        {
            unsafe private GarXface4.WaypointCategoryList* m_pLst;
            unsafe internal WaypointCategories(GarXface4.WaypointCategoryList *pLst)
            {
                m_pLst = pLst;
            }
            /// <summary>
            /// Leaves the list pointer null; only the pointer constructor gives an instance a
            /// native list to work on.
            /// </summary>
            internal WaypointCategories()
            {
            }

            unsafe public int Count
            {
                get
                {
                    return (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst);
                }
            }


            unsafe public string this[int index]
            {
                get
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }
                    // new String(sbyte*) reads the native name as a null-terminated string in the
                    // system's default ANSI code page and copies it, so the returned string does
                    // not follow later renames.
                    return new String(GarXface4.Free.WaypointCategory_get_name(GarXface4.Free.WaypointCategoryList_at(m_pLst, (uint) index)));
                }
                set
                {
                    if (index >= (int) GarXface4.Free.GxList_size((GarXface4.GxList*) m_pLst))
                    {
                        throw new IndexOutOfRangeException();
                    }

                    ///Our external name's string to our internal name object.

                    IntPtr hglobal = Marshal.StringToHGlobalAnsi(value);
                    // StringToHGlobalAnsi returns IntPtr.Zero only for a null value, so assigning
                    // null leaves the category unchanged and raises no error.
                    if (hglobal != IntPtr.Zero)
                    {
                        GarXface4.Free.WaypointCategory_assign(GarXface4.Free.WaypointCategoryList_at(m_pLst, (uint) index), (sbyte *) hglobal.ToPointer());
                        // The buffer is released as soon as the native assign returns, so it
                        // exists only for the duration of that call.
                        Marshal.FreeHGlobal(hglobal);
                    }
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


            unsafe public void Clear()
            {
                GarXface4.Free.GxList_clear((GarXface4.GxList*) m_pLst);
            }


            public class Enumerator : IEnumerator
            {
                int index;
                WaypointCategories m_pLst;
                public Enumerator(WaypointCategories pLst)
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
                                // Enumeration yields the same kind of managed string copy that the
                                // indexer returns, built afresh for each read of Current.
                                return new String(GarXface4.Free.WaypointCategory_get_name(GarXface4.Free.WaypointCategoryList_at(m_pLst.m_pLst, (uint) i)));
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
