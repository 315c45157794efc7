/*
 * Wraps a native record holding three workout capacity limits: unscheduled workouts, workouts and
 * occurrences. The public constructor allocates a new record owned by the wrapper. The internal
 * constructor wraps a record supplied by other code and flags it as borrowed. Copying is done
 * field by field: the shared base part goes through GXObject first, then each limit is read from
 * the source and written to the target.
 */
using System;

namespace GarXface
{
	/// <summary>
	/// Summary description for WorkoutLimits.
	/// </summary>
	internal class WorkoutLimits : ICloneable	
	{
		public WorkoutLimits()
		{
			unsafe
			{
				m_pW = GarXface4.WorkoutLimits.New();
				m_bCreatedInternal = false;
			}
		}

		#region Conversion to internal data

		internal unsafe WorkoutLimits(GarXface4.WorkoutLimits *pW)
		{
			m_pW = pW;
			// true marks the record as supplied from outside, where the public constructor sets
			// false.
			m_bCreatedInternal = true;
		}

		internal unsafe GarXface4.WorkoutLimits* GetInternalPtr()
		{
			return m_pW;
		}
		#endregion
		

		internal unsafe void CopyTo(WorkoutLimits other)
		{
			GarXface4.WorkoutLimits *pOther, pThis;
		    pThis = this.m_pW;
			pOther = other.m_pW;
			// Copies the common base object part first; the three limit fields are then written
			// one by one below.
			GarXface4.Util.GXObject((GarXface4.GxObject *)pOther, (GarXface4.GxObject *)pThis);
			GarXface4.WorkoutLimits.iMaxUnscheduledWorkouts_set(pOther, 
					GarXface4.WorkoutLimits.iMaxUnscheduledWorkouts_get(pThis));
			GarXface4.WorkoutLimits.iMaxWorkouts_set(pOther, 
					GarXface4.WorkoutLimits.iMaxWorkouts_get(pThis));
			GarXface4.WorkoutLimits.iMaxOccurances_set(pOther, 
					GarXface4.WorkoutLimits.iMaxOccurances_get(pThis));

		}


		#region ICloneable Members

		public virtual object Clone()
		{
			// Starts from a freshly allocated record owned by the clone, then repeats the same
			// copy steps as CopyTo.
			WorkoutLimits newW = new WorkoutLimits();

			unsafe
			{
			    GarXface4.WorkoutLimits *pOther, pThis;
		        pThis = this.m_pW;
			    pOther = newW.m_pW;
			    GarXface4.Util.GXObject((GarXface4.GxObject *)pOther, (GarXface4.GxObject *)pThis);
			    GarXface4.WorkoutLimits.iMaxUnscheduledWorkouts_set(pOther, 
					    GarXface4.WorkoutLimits.iMaxUnscheduledWorkouts_get(pThis));
			    GarXface4.WorkoutLimits.iMaxWorkouts_set(pOther, 
					    GarXface4.WorkoutLimits.iMaxWorkouts_get(pThis));
			    GarXface4.WorkoutLimits.iMaxOccurances_set(pOther, 
					    GarXface4.WorkoutLimits.iMaxOccurances_get(pThis));
			}

			return newW;
		}

		#endregion


		#region WorkoutLimits Properties
		
		/// <summary>
		/// Each property reads or writes the native field directly, so a change is seen by anything
		/// else holding the same record.
		/// </summary>
		public unsafe UInt32 MaxOccurances
		{
			get
			{
				return GarXface4.WorkoutLimits.iMaxOccurances_get(this.m_pW);
			}
			set
			{
				GarXface4.WorkoutLimits.iMaxOccurances_set(this.m_pW, value);
			}
		}
		
		public unsafe UInt32 MaxUnscheduledWorkouts
		{
			get
			{
				return GarXface4.WorkoutLimits.iMaxUnscheduledWorkouts_get(this.m_pW);
			}
			set
			{
				GarXface4.WorkoutLimits.iMaxUnscheduledWorkouts_set(this.m_pW, value);
			}
		}
		
		public unsafe UInt32 MaxWorkouts
		{
			get
			{
				return GarXface4.WorkoutLimits.iMaxWorkouts_get(this.m_pW);
			}
			set
			{
				GarXface4.WorkoutLimits.iMaxWorkouts_set(this.m_pW, value);
			}
		}
		
		#endregion
		
		private unsafe GarXface4.WorkoutLimits *m_pW;

		private bool m_bCreatedInternal;

	}
}
