/*
 * Presents a native trackpoint list, held by pointer, as an indexable and enumerable .NET
 * collection. Each member forwards straight to a GarXface4.Module1 list function, and every read
 * wraps the element's native pointer in a fresh Trackpoint, so nothing is cached and the length is
 * re-read from native code on each check. The nested Enumerator reads through this collection's
 * pointer and so follows the live list.
 */
namespace  GarXface.Collections {

using System;
using System.Collections;
using GarXface4;
using Trackpoint = GarXface.Trackpoint;

public class Trackpoints : IEnumerable{
	
	/// <summary>
	/// Native list this collection views; the parameterless constructor leaves it null.
	/// </summary>
	unsafe private TrackpointList* m_pLst;

	unsafe internal Trackpoints(TrackpointList* pLst) {
		m_pLst = pLst;
	}
	
	internal Trackpoints(){
	}
	
	public unsafe int Count {
		get { return (int) Module1.listsize1((GarXface4.GxList*) m_pLst);}
	}
	
	public unsafe Trackpoint this[int index] {
		get{
			if(index >= Module1.listsize1((GarXface4.GxList*) m_pLst)) {
				throw new IndexOutOfRangeException();
			}
			// The check above uses the current native length; the element pointer from
			// trackpointlist_at1 is handed to a new Trackpoint on every read.
			return new Trackpoint(Module1.trackpointlist_at1(m_pLst,(uint)index));
		}
		set{
			if(index >= Module1.listsize1((GarXface4.GxList*) m_pLst)) {
				throw new IndexOutOfRangeException();
			}
			// Writes through the element already at index rather than inserting: set_trackpoint1
			// gets that element and value's internal pointer.
			Module1.set_trackpoint1(Module1.trackpointlist_at1(m_pLst,(uint)index),value.GetInternalPtr());
		}
	}
		
	unsafe public void Remove(int index) {
		Module1.list_erase1((GarXface4.GxList*)m_pLst,(uint)index);
	}
		
	unsafe public void Insert(int index, Trackpoint newObject) {
		Module1.trackpointlist_insert_before1(m_pLst,(uint)index,newObject.GetInternalPtr());
	}
	
	unsafe public void Add(Trackpoint newObject) {
		Module1.trackpointlist_push_back1(m_pLst,newObject.GetInternalPtr());
	}

	unsafe public void Clear() {
        GarXface4.Module1.list_clear1((GarXface4.GxList*) m_pLst);
    }

	virtual public IEnumerator GetEnumerator() {
		return new Enumerator(this);
	}
	
	public class Enumerator : IEnumerator {

        /// <summary>
        /// Starts before the first element, so MoveNext must run once before Current is valid.
        /// </summary>
        private int index = - 1;
        private Trackpoints m_pLst;
        
        public Enumerator(Trackpoints pLst) {
        	m_pLst = pLst;
        }

        virtual unsafe public object Current
        {
            get
            {
                if (index >= 0) 
                {
					uint size = GarXface4.Module1.listsize1((GarXface4.GxList*)m_pLst.m_pLst);
					uint cindex = (uint)index;
                    if (cindex < size) 
                    {
            			return new Trackpoint(GarXface4.Module1.trackpointlist_at1(m_pLst.m_pLst,cindex));
                    }

                }
                throw new InvalidOperationException();
            }
        }

        virtual public void Reset() 
        {
            index = -1;
        }
        
        virtual unsafe public System.Boolean MoveNext()
        {
			uint size = GarXface4.Module1.listsize1((GarXface4.GxList*)m_pLst.m_pLst);
            index = index + 1;
            // int and uint compare as long here: with 3 points, index 0, 1 and 2 return true, then
            // 3 returns false.
            return (index < size ? true : false);
        }

    }
}
}
