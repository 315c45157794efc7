/*
 * Exposes a native workout list as a collection of Workout objects that can be indexed and
 * enumerated. Items read from it are Workout wrappers built with the internal constructor, so they
 * borrow the list's element and are never deleted by their finalizer. Assigning, inserting,
 * adding, removing and clearing all act directly on the native list. The enumerator yields a fresh
 * wrapper per position.
 */
using System;
using System.Collections;

namespace GarXface.Collections
{
	/// <summary>
	/// Summary description for Workouts.
	/// </summary>
	public class Workouts : IEnumerable
	{
		#region Internal

		internal unsafe Workouts(GarXface4.WorkoutList *pLst)
		{
			// The native list is used in place, and nothing in this class frees it.
			m_pLst = pLst;
		}

		#endregion


		/// <summary>
		/// m_pLst stays null here, and Count and the indexer pass it straight to native helpers.
		/// </summary>
		internal Workouts()
		{
		}

		#region Indexed Properties

        public unsafe int Count
		{
			get
			{
				return (int)GarXface4.Util.GxListGetCount(m_pLst);
			}
		}

        public unsafe Workout this[int index]
        {
            get
            {
                if (index >= GarXface4.Util.GxListGetCount(m_pLst))
                {
                    throw new IndexOutOfRangeException();
                }
                // The wrapper borrows the element, so it remains tied to the list's storage after
                // this call returns.
                return new Workout(GarXface4.WorkoutList.At(this.m_pLst, (UInt32) index));
            }
            set
            {
                if (index >= GarXface4.Util.GxListGetCount(m_pLst))
                {
                    throw new IndexOutOfRangeException();
                }
                // Overwrites the stored element's data with the value's data instead of storing
                // value's pointer, so value keeps owning its own record.
                GarXface4.Util.QuickWrk(GarXface4.WorkoutList.At(this.m_pLst, (UInt32) index), value.GetInternalPtr());
            }
        }

		#endregion

		#region Member functions


		public unsafe void Remove(int index)
		{
			GarXface4.Util.GxListRemove(m_pLst, (UInt32) index);
		}

		public unsafe void Insert(int index, Workout newObject)
		{
            // The index is cast to UInt32 before it reaches the native insert.
            GarXface4.WorkoutList.Insert(m_pLst, (UInt32) index, newObject.GetInternalPtr());
		}

		public unsafe void Add(Workout newObject)
		{
            // This overload takes no index and passes value's native pointer to the list.
            GarXface4.WorkoutList.Insert(m_pLst, newObject.GetInternalPtr());
		}

		public unsafe void Clear()
		{
			GarXface4.Util.GxListClear(this.m_pLst);
		}
		#endregion


		#region IEnumerable

		public virtual IEnumerator GetEnumerator()
		{
			return new Workouts.Enumerator(this);
		}

		#region Workouts Enumerator Implementation

		public class Enumerator: IEnumerator
		{
			public Enumerator(Workouts pLst)
			{
				this.m_pLst = pLst;
				// -1 means no element has been selected yet.
				index = -1;
			}

			public virtual object Current
			{
				get
				{
					if ((index >= 0) &&
						(index < m_pLst.Count))
					{
                        unsafe
                        {
                            return new 
                                Workout(GarXface4.WorkoutList.At(m_pLst.m_pLst, 
                                (UInt32)(index)));
                        }
                    }
                    // Thrown before the first MoveNext and after MoveNext has returned false.
                    throw new InvalidOperationException();
				}
			}

			public virtual void Reset()
			{
				index = -1;
			}

			public virtual bool MoveNext()
			{
				index += 1;
				// Compares against the live native count, so a list emptied during the loop ends
				// the walk at the next step.
				return index < m_pLst.Count;
			}

			private int index;
			private Workouts m_pLst;
		}
		#endregion
		#endregion

		private unsafe GarXface4.WorkoutList *m_pLst;


	}
}
