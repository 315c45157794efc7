using GarXface4;
using System;
using System.Runtime.InteropServices;

namespace GarXface
{

	/// <summary>
	/// C# workalike for RunData. Used to retrieve run data.
	/// </summary>
	/// <remarks>
	/// In unmanaged code this class is represented by RunData.
	/// </remarks>
	public unsafe class RunData : ICloneable, IDisposable
    {
		/// <summary>
		///Sport types recognized by garmin programs.
		/// </summary>
		public enum SportTypes
		{
			/// <summary>
			/// These values are cast to and from the native enum by number, so they must not
			/// change.
			/// </summary>
			running = 0,
			biking = 1,
			other = 2
		}
		/// <summary>
		/// Program types of a run.
		/// </summary>
		public enum ProgramTypes
		{
			/// <summary>
			/// The implicit values 0 to 3 are cast to the native enum by number, so inserting or
			/// reordering members changes what is stored.
			/// </summary>
			none,
			virtualPartner,
			workout,
			autoMultiSport
		}

		/// <summary>
		/// Possible values for indicating whether a run is multi-sport.
		/// </summary>
		///
		public enum MultiSportTypes
		{
			/// <summary>
			/// Cast to and from the native enum by number, so these values must stay as they are.
			/// </summary>
			no = 0, 
			yes = 1, 
			yesAsnInLastGroup = 2
		}

		private GarXface4.RunData* m_pLapData;
		private bool m_bCreatedInternal;

		/// <summary>
		/// This constructor is public but does not take ownership. Dispose never frees this
		/// pointer, so the caller must keep it alive.
		/// </summary>
		public RunData(GarXface4.RunData* pRte)
		{
			m_pLapData = pRte;
			m_bCreatedInternal = true;
		}
		public RunData()
		{
			// Construct builds the native run inside this raw 48-byte buffer. If it throws, the
			// buffer is freed and the exception rethrown.
			GarXface4.RunData* pNew = (GarXface4.RunData*)Marshal.AllocHGlobal(48);
			try
			{
				m_pLapData = pNew->Construct();
			}
			catch
			{
				Marshal.FreeHGlobal((IntPtr)pNew);
				throw;
			}
			m_bCreatedInternal = false;
		}


		/// <summary>
		/// Clean up our mess.
		/// </summary>
		///<remarks>
		///Frees the unmanaged object unless it was created internally.
		///</remarks>
		private void AfterOpen()
		{
			GarXface4.RunData* pRte = m_pLapData;

			if (pRte != null && !m_bCreatedInternal)
			{
				m_pLapData->Close();
				Marshal.FreeHGlobal((IntPtr)m_pLapData);
			}	
		}//AfterOpen Method and dtor


		///<summary>Buffer a destination RunData object with this object's data.</summary>
		///<param name="other">Destination RunData object.</param>
		public void CopyTo(RunData other)
		{
			// other must be non-null and not yet disposed. Its native data is overwritten with
			// this run's.
			other.m_pLapData->Copy(m_pLapData);
		}//Copy Method
		public virtual object Clone()
		{
			// The clone owns a fresh native run, so disposing it never frees this one.
			RunData runData = new RunData();
			runData.m_pLapData->Copy(m_pLapData);
			return runData;
		}

		///<summary>
		///The index of the first lap in this run.
		///</summary>
		public System.UInt32 FirstLapIndex
		{
			get
			{
				return m_pLapData->FirstLapIndex();
			}
			set
			{
				m_pLapData->FirstLapIndex(value);
			}
		}
		public System.UInt32 LastLapIndex
		{
			get
			{
				return m_pLapData->LastLapIndex();
			}
			set
			{
				m_pLapData->LastLapIndex(value);
			}
		}

		///<summary>
		///Possible values for indicating whether a run is multi-sport.
		///</summary>
		public MultiSportTypes MultiSportType
		{
			get
			{
				// A native value outside the enum is returned as an undefined MultiSportTypes
				// value, not an exception.
				return (MultiSportTypes)m_pLapData->MultiSportType();
			}
			set
			{
				m_pLapData->MultiSportType((GarXface4.RunData.MultiSportTypes)value);
			}
		}//MultiSportType Property
		public ProgramTypes ProgramType
		{
			get
			{
				return (ProgramTypes)m_pLapData->ProgramType();
			}
			set
			{
				m_pLapData->ProgramType((GarXface4.RunData.ProgramTypes)value);
			}
		}
		public SportTypes SportType
		{
			get
			{
				return (SportTypes)m_pLapData->SportType();
			}
			set
			{
				m_pLapData->SportType((GarXface4.RunData.SportTypes)value);
			}
		}
		public System.UInt32 TrackIndex
		{
			get
			{
				return m_pLapData->TrackIndex();
			}
			set
			{
				m_pLapData->TrackIndex(value);
			}
		}
		public float VirtualPartnerDistance
		{
			get
			{
				return m_pLapData->VirtualPartnerDistance();
			}
			set
			{
				m_pLapData->VirtualPartnerDistance(value);
			}
		}
		public System.UInt32 VirtualPartnerTime
		{
			get
			{
				return m_pLapData->VirtualPartnerTime();
			}
			set
			{
				m_pLapData->VirtualPartnerTime(value);
			}
		}
		public float QuickWorkoutDistance
		{
			get
			{
				return m_pLapData->QuickWorkoutDistance();
			}
			set
			{
				m_pLapData->QuickWorkoutDistance(value);
			}
		}
		public System.UInt32 QuickWorkoutTime
		{
			get
			{
				return m_pLapData->QuickWorkoutTime();
			}
			set
			{
				m_pLapData->QuickWorkoutTime(value);
			}
		}

        internal GarXface4.RunData* GetInternalPtr()
        {
            return m_pLapData;
        }

		/// <summary>
		/// Frees unmanaged memory if the instance is being disposed through the IDisposable.Dispose
		/// method.
		/// </summary>
		/// <param name="disposing">
		/// Determines whether IDisposable.Dispose freed the memory.
		/// </param>
		///
		protected virtual  void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				GarXface4.RunData* pRte = m_pLapData;

				// Frees only what the default constructor allocated. Close runs before the buffer
				// is released.
				if (pRte != null && !m_bCreatedInternal)
				{
					m_pLapData->Close();
					Marshal.FreeHGlobal((IntPtr)m_pLapData);
					m_pLapData = null;
				}
			}
		}
		public void Dispose()
		{
			// Do not re-order Dispose methods

			// Call our own method
			Dispose(true);

			// Tell the GC that the Finalize process no longer needs
			// to be run for this object.
			GC.SuppressFinalize(this);
		}

    }//Class RunData
}//Namespace
