/*
 * Wraps a native record that pairs a day number with a workout name. The record is either
 * allocated by this wrapper or borrowed from a list such as WorkoutOccurances. Properties go
 * straight to the native fields, and Clone and CopyTo copy the whole record through QuickWrkOccur.
 */
using System;
using System.Runtime.InteropServices;

namespace GarXface
{
	/// <summary>
	/// Summary description for WorkoutOccurance.
	/// </summary>
	public class WorkoutOccurance : ICloneable
	{
		public WorkoutOccurance()
		{
			unsafe
			{
				m_pW = GarXface4.WorkoutOccurance.New();
				m_bCreatedInternal = false;
			}
		}

		#region Conversion to internal data

		internal unsafe WorkoutOccurance(GarXface4.WorkoutOccurance *pW)
		{
			m_pW = pW;
			// Marks the record as borrowed from its list rather than allocated here.
			m_bCreatedInternal = true;
		}

		internal unsafe GarXface4.WorkoutOccurance* GetInternalPtr()
		{
			return m_pW;
		}
		#endregion


		internal unsafe void CopyTo(WorkoutOccurance other)
		{
			GarXface4.Util.QuickWrkOccur(other.m_pW, this.m_pW);
		}

		#region ICloneable Members

		public virtual object Clone()
		{
			WorkoutOccurance newW =  new WorkoutOccurance();

			unsafe
			{
				// The clone gets its own record, so later edits to it do not reach this one.
				GarXface4.Util.QuickWrkOccur(newW.m_pW, this.m_pW);
			}

			return newW;
		}

		#endregion

		#region WorkoutOccurance Properties

		public unsafe UInt32 Day
		{
			get
			{
				return GarXface4.WorkoutOccurance.Day_get(m_pW);
			}
			set
			{
				GarXface4.WorkoutOccurance.Day_set(this.m_pW, value);
			}
		}

		public unsafe string WorkoutName
		{
			set
			{
				// Null leaves the stored name unchanged; the ANSI copy is freed after the native
				// setter returns.
				IntPtr strName = Marshal.StringToHGlobalAnsi(value);

				if (strName != IntPtr.Zero)
				{
					unsafe
					{
						GarXface4.WorkoutOccurance.sWorkoutName_set(this.m_pW, (sbyte *)strName);
					}
					Marshal.FreeHGlobal(strName);
				}
			}
		    get
		    {
		        return new String(GarXface4.WorkoutOccurance.sWorkoutName_get(this.m_pW));
		    }
		}
		#endregion


		private unsafe GarXface4.WorkoutOccurance *m_pW;

		private bool m_bCreatedInternal;
	}
}
