/*
 * Wraps a native workout record and its nested step record as managed objects whose properties
 * read and write the native fields directly. A wrapper either owns its record, allocated by the
 * public constructor and released by the finalizer, or borrows one handed in by collection code
 * through the internal constructor, which the finalizer leaves alone. Strings cross as ANSI
 * copies, and enums are converted by numeric value. Clone and CopyTo duplicate the native data
 * into another record.
 */
using System;
using System.Runtime.InteropServices;

namespace GarXface
{
	/// <summary>
	/// Summary description for Workout.
	/// </summary>
	public class Workout : ICloneable
	{
		public Workout()
		{
			unsafe
			{
				m_pW = GarXface4.Workout.New();
				// false marks the native record as owned by this wrapper, which is what lets the
				// finalizer delete it.
				m_bCreatedInternal = false;
			}
		}
		
		~Workout()
		{
			unsafe
			{
				// Borrowed records belong to the native list they came from, so deleting them here
				// would free storage the list still uses.
				if (this.m_bCreatedInternal == false)
					GarXface4.Workout.Delete(m_pW);
			}
		}

		#region Conversion to internal data

		internal unsafe Workout(GarXface4.Workout *pW)
		{
			m_pW = pW;
			// true marks the record as borrowed, so the finalizer will not delete it.
			m_bCreatedInternal = true;
		}

		/// <summary>
		/// An owned record is deleted when this wrapper is finalized, so keep the wrapper reachable
		/// for as long as the returned pointer is in use.
		/// </summary>
		internal unsafe GarXface4.Workout* GetInternalPtr()
		{
			return m_pW;
		}
		#endregion

		internal unsafe void CopyTo(Workout other)
		{
			// Writes this workout's data into other's existing record; other keeps its own
			// ownership flag.
			GarXface4.Util.QuickWrk(other.m_pW, this.m_pW);
		}

		#region ICloneable Members

		public virtual object Clone()
		{
			// The new wrapper owns a fresh native record, so the clone stays valid after this
			// one's record is deleted or removed from a list.
			Workout newW = new Workout();

			unsafe
			{
				GarXface4.Util.QuickWrk(newW.m_pW, this.m_pW);
			}

			return newW;
		}

		#endregion

		#region Workout Properties

		public unsafe string Name
		{
		    get
		    {
				// Builds a managed string from the native null-terminated character buffer on
				// every read.
				return new String(GarXface4.Workout.sName_get(this.m_pW));
			}
			set
			{
				// A null value yields IntPtr.Zero, so assigning null skips the native call and
				// keeps the previous name.
				IntPtr strName = Marshal.StringToHGlobalAnsi(value);

				if (strName != IntPtr.Zero)
				{
					unsafe
					{
						GarXface4.Workout.sName_set(this.m_pW, (sbyte *)strName);
					}
					// The unmanaged copy is released right after the call, so the native setter
					// must already have copied the characters.
					Marshal.FreeHGlobal(strName);
				}
			}
		}
		
		public unsafe UInt32 ValidSteps
		{
			get
			{
				return GarXface4.Workout.validSteps_get(this.m_pW);
			}
			set
			{
				GarXface4.Workout.validSteps_set(this.m_pW, value);
			}
		}
		
		public unsafe SportTypes SportType
		{
			get
			{
				// The conversion goes by numeric value, so SportTypes must list its members in the
				// native order.
				return (SportTypes)(GarXface4.Workout.sport_get(this.m_pW));
			}
			set
			{
				GarXface4.Workout.sport_set(this.m_pW, (GarXface4.Workout.SportTypes)value);
			}
		}
		#endregion

		/// <summary>
		/// Running is 0, Biking 1 and Other 2, and these are the values that pass to and from the
		/// native record.
		/// </summary>
		public enum SportTypes
		{
			Running,
			Biking,
			Other
		};


		#region Step
		/// <summary>
		/// Uses the same split as Workout: New for a record this wrapper allocates, the internal
		/// constructor for one borrowed from elsewhere, and the flag to tell them apart.
		/// </summary>
		public class Step : ICloneable
		{
			public Step() 
			{
				unsafe
				{
					m_pStep = GarXface4.Workout.Step.New();
					m_bCreatedInternal = false;
				}
			}

			#region Conversion to internal data

			internal unsafe Step(GarXface4.Workout.Step *pStep)
			{
				m_pStep = pStep;
				m_bCreatedInternal = true;
			}

			internal unsafe GarXface4.Workout.Step* GetInternalPtr()
			{
				return m_pStep;
			}

			internal unsafe void CopyTo(Workout.Step other)
			{
				GarXface4.Util.QuickStep(other.m_pStep, this.m_pStep);
			}
			#endregion


			#region ICloneable Members

			public virtual object Clone()
			{
				Workout.Step newStep =  new Workout.Step();

                unsafe
				{
					// Fills the new step's own record from this one, as Workout.Clone does for a
					// workout.
					GarXface4.Util.QuickStep(newStep.m_pStep, this.m_pStep);
				}

				return newStep;
			}

			#endregion


			#region Step properties
			public unsafe string CustomName
			{
				set
				{
					// As with Workout.Name, null is ignored and the ANSI buffer is freed as soon
					// as the native setter returns.
					IntPtr strName = Marshal.StringToHGlobalAnsi(value);

					if (strName != IntPtr.Zero)
					{
						unsafe
						{
							GarXface4.Workout.Step.garCustomName_set(this.m_pStep, (sbyte *)strName);
						}
						Marshal.FreeHGlobal(strName);
					}
				}
			    get
			    {
			        return new String(GarXface4.Workout.Step.garCustomName_get(this.m_pStep));
			    }
			}
			
			
			public unsafe DurationTypes DurationType
			{
				set
				{
					GarXface4.Workout.Step.durationType_set(this.m_pStep, 
						(GarXface4.Workout.Step.DurationTypes)value);
				}
				get
				{
					return (DurationTypes)GarXface4.Workout.Step.durationType_get(this.m_pStep);
				}
			}
			
			public unsafe UInt32 DurationValue
			{
				set
				{
					GarXface4.Workout.Step.durationValue_set(this.m_pStep, value);
				}
				get
				{
					return GarXface4.Workout.Step.durationValue_get(this.m_pStep);
				}
			}

			public unsafe IntensityTypes Intensity
			{
				set
				{
					GarXface4.Workout.Step.intensity_set(this.m_pStep, 
						(GarXface4.Workout.Step.IntensityTypes)value);
				}
				get
				{
					return (IntensityTypes)GarXface4.Workout.Step.intensity_get(this.m_pStep);
				}
			}

			public unsafe float TargetCustomZoneHigh
			{
				set
				{
					GarXface4.Workout.Step.fTargetCustomZoneHigh_set(this.m_pStep, value);
				}
				get
				{
					return GarXface4.Workout.Step.fTargetCustomZoneHigh_get(this.m_pStep);
				}
			}

			public unsafe float TargetCustomZoneLow
			{
				set
				{
					GarXface4.Workout.Step.fTargetCustomZoneLow_set(this.m_pStep, value);
				}
				get
				{
					return GarXface4.Workout.Step.fTargetCustomZoneLow_get(this.m_pStep);
				}
			}
			
			/// <summary>
			/// Carries the raw native value with no enum conversion, unlike DurationType and
			/// Intensity.
			/// </summary>
			public unsafe UInt32 TargetType
			{
				set
				{
					GarXface4.Workout.Step.targetType_set(this.m_pStep, value);
				}
				get
				{
					return GarXface4.Workout.Step.targetType_get(this.m_pStep);
				}
			}

			public unsafe UInt32 TargetValue
			{
				set
				{
					GarXface4.Workout.Step.targetValue_set(this.m_pStep, value);
				}
				get
				{
					return GarXface4.Workout.Step.targetValue_get(this.m_pStep);
				}
			}
			#endregion

			#region Step Enums

			/// <summary>
			/// Active is 0 and Rest is 1; the Intensity property casts these values straight to the
			/// native type.
			/// </summary>
			public enum IntensityTypes
			{
				Active,
				Rest
			};

			/// <summary>
			/// Values run from Time = 0 to Repeat = 6 and are cast straight to the native duration
			/// type, so their order matters.
			/// </summary>
			public enum DurationTypes
			{
				Time,
				Distance,
				HeartRateLessThan,
				HeartRateGreaterThan,
				CaloriesBurned,
				Open,
				Repeat
			};
			#endregion


			private unsafe GarXface4.Workout.Step *m_pStep;

			private bool m_bCreatedInternal;
		};
		#endregion


		private unsafe GarXface4.Workout *m_pW;

		private bool m_bCreatedInternal;

	}
}
