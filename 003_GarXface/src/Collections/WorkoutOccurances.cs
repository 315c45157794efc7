/*
 * Presents a native workout-occurrence list as an indexable, enumerable collection of
 * WorkoutOccurance objects. Each read wraps the native element pointer in a new WorkoutOccurance
 * made by its internal constructor, so the wrapper shares the list's storage rather than holding a
 * copy. Writes, removals, inserts and clears are passed to native list helpers. The nested
 * enumerator walks the indices by reading Count again on each step.
 */
using System;
using System.Collections;

namespace GarXface.Collections
{
	/// <summary>
	/// Summary description for WorkoutOccurances.
	/// </summary>
	public class WorkoutOccurances : IEnumerable
	{
		#region Internal

		/// <summary>
		/// Keeps the pointer as given, so every member reads and changes that native list in place.
		/// </summary>
		internal unsafe WorkoutOccurances(GarXface4.WorkoutOccuranceList *pLst)
		{
				m_pLst = pLst;
		}

		#endregion

        /// <summary>
        /// Leaves m_pLst at its default null value, and every member passes it to native calls.
        /// </summary>
        internal WorkoutOccurances()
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

		public unsafe WorkoutOccurance this[int index]
		{
		    get
		    {
                if (index >= GarXface4.Util.GxListGetCount(m_pLst))
                {
                    throw new IndexOutOfRangeException();
                }
                // Returns a new wrapper on each call, so two reads of one index give distinct
                // objects over the same native element.
                return new WorkoutOccurance(GarXface4.WorkoutOccuranceList.At(this.m_pLst, (UInt32) index));
		    }
		    set
		    {
                if (index >= GarXface4.Util.GxListGetCount(m_pLst))
                {
                    throw new IndexOutOfRangeException();
                }
				// Copies the value's data into the element already stored at index, using the same
				// helper WorkoutOccurance.Clone uses to fill a new object, so the list keeps no
				// reference to value itself.
				GarXface4.Util.QuickWrkOccur(GarXface4.WorkoutOccuranceList.At(this.m_pLst, (UInt32)index), value.GetInternalPtr());
		    }
		}

		#endregion

		#region Member functions


		public unsafe void Remove(int index)
		{
			GarXface4.Util.GxListRemove(m_pLst, (UInt32) index);
		}

		public unsafe void Insert(int index, WorkoutOccurance newObject)
		{
			GarXface4.WorkoutOccuranceList.Insert(this.m_pLst, (UInt32) index, newObject.GetInternalPtr());
		}

		public unsafe void Add(WorkoutOccurance newObject)
		{
            GarXface4.WorkoutOccuranceList.Insert(m_pLst, newObject.GetInternalPtr());
		}

		public unsafe void Clear()
		{
			GarXface4.Util.GxListClear(this.m_pLst);
		}
		#endregion


		#region IEnumerable

		public virtual IEnumerator GetEnumerator()
		{
			return new WorkoutOccurances.Enumerator(this);
		}

		#region Workout Occurances Enumerator Implementation

		public class Enumerator: IEnumerator
		{
			public Enumerator(WorkoutOccurances pLst)
			{
				this.m_pLst = pLst;
				// Starts before the first element, so Current throws until MoveNext has run once.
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
								WorkoutOccurance(GarXface4.WorkoutOccuranceList.At(m_pLst.m_pLst, 
								(UInt32) (index)));
						}
					}
					// Reached before the first MoveNext, and once MoveNext has stepped past the
					// last element.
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
				// Count is read from the native list on every step, so items added or removed
				// during a loop change where it stops; with two items, the calls return true,
				// true, then false at index 2.
				return index < m_pLst.Count;
			}

			private int index;
			private WorkoutOccurances m_pLst;
		}
		#endregion
		#endregion

		private unsafe GarXface4.WorkoutOccuranceList *m_pLst;

	}
}
