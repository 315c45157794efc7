/*
 * Wraps a native waypoint list pointer as an indexable, enumerable .NET collection in the same
 * shape as Trackpoints. Members call GarXface4.Module1 list functions directly, reads wrap each
 * element pointer in a new Waypoint, and the size is fetched from native code on every check.
 * Remove here tests the index against the current length before erasing. The nested Enumerator
 * reads through the owning collection's pointer, so it follows the live list.
 */
namespace GarXface.Collections {
using System;
using System.Collections;
using GarXface4;
using Waypoint = GarXface.Waypoint;

public class Waypoints : IEnumerable {
	
	/// <summary>
	/// Null when built by the parameterless constructor.
	/// </summary>
	unsafe private WaypointList* m_pLst;

	unsafe internal Waypoints(WaypointList* pLst) {
		m_pLst = pLst;
	}
	
	internal Waypoints() {
	}
	
	public unsafe int Count {get{return (int)GarXface4.Module1.listsize1((GarXface4.GxList*)m_pLst);}} 

	public unsafe Waypoint this[int index]
    { 
        get
        {
        	if(index >= GarXface4.Module1.listsize1((GarXface4.GxList*) m_pLst)) {
				throw new IndexOutOfRangeException();
			}
			return new Waypoint(GarXface4.Module1.waypointlist_at1(m_pLst,(uint)index));
        }
        set
        {
			if(index >= GarXface4.Module1.listsize1((GarXface4.GxList*) m_pLst)) {
				throw new IndexOutOfRangeException();
			}
			GarXface4.Module1.set_waypoint1(GarXface4.Module1.waypointlist_at1(m_pLst,(uint)index),value.GetInternalPtr());
        }
    }

	unsafe public void Remove(int index)
	{
		// With 2 waypoints, index 2 throws here before list_erase1 runs, while index 1 erases the
		// last one.
		if(index >= GarXface4.Module1.listsize1((GarXface4.GxList*) m_pLst)) {
			throw new IndexOutOfRangeException();
		}
		GarXface4.Module1.list_erase1((GarXface4.GxList*)m_pLst,(uint)index);
    }

	unsafe public void Add(Waypoint newObject)
	{
		// Hands the waypoint's internal pointer to waypointlist_push_back1 for the native list.
		GarXface4.Module1.waypointlist_push_back1(m_pLst,newObject.GetInternalPtr());
    }
	
	unsafe public void Insert(int index, Waypoint newObject)
	{
		GarXface4.Module1.waypointlist_insert_before1(m_pLst,(uint)index,newObject.GetInternalPtr());
    }

	unsafe public void Clear() {
        GarXface4.Module1.list_clear1((GarXface4.GxList*) m_pLst);
    }

	virtual public IEnumerator GetEnumerator() {
		return new Enumerator(this);
	}
	
	public class Enumerator : IEnumerator {

        private int index = - 1;
        private Waypoints m_pLst;
        
        public Enumerator(Waypoints pLst) {
        	m_pLst = pLst;
        }

        virtual unsafe public object Current
        {
            get
            {
                // Before the first MoveNext (index -1) or once past the end, Current throws
                // InvalidOperationException.
                if (index >= 0) 
                {
					uint size = GarXface4.Module1.listsize1((GarXface4.GxList*)m_pLst.m_pLst);
					uint cindex = (uint)index;
                    if (cindex < size) 
                    {
            			return new Waypoint(GarXface4.Module1.waypointlist_at1(m_pLst.m_pLst,cindex));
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
			// Size is read on every step, so waypoints added or removed mid-enumeration change
			// where the loop stops.
			uint size = GarXface4.Module1.listsize1((GarXface4.GxList*)m_pLst.m_pLst);
            index = index + 1;
            return (index < size ? true : false);
        }

    }

}
}
