using System;
using GarXface4;
using System.Runtime.InteropServices;


namespace GarXface
{
	/// <summary>
	/// Simplifies getting and setting data in a GarXface4::LapData object.
	/// </summary>
	/// <remarks>
	/// In unmanaged this class is represented by GarXface4::LapData.
	/// </remarks>
	public unsafe class LapData : ICloneable, IDisposable
    {
		/// <summary>
		///	Trigger methods available to the user, though it is not enforced by the classes, and so conceivably a 
		///LapData object may have trigger method other than the values in the enum.
		/// </summary>
		public enum TriggerMethods
		{
			/// <summary>
			/// These numbers pass straight to and from the native lap, so each member must keep its
			/// value even though they are not declared in order.
			/// </summary>
			Manual = 0, 

			///<summary>
			///In a timed lap.
			///</summary>
			Time = 3,
			Location = 2,
			HeartRate = 4,

			///<summary>
			///Lap by distance.
			///</summary>
			Distance = 1
		}

		private GarXface4.LapData* m_pLapData;
		private bool m_bCreatedInternal;
				
		/// <summary>
		/// Converted to the native enum by number, so Rest must stay 1 and Active 0.
		/// </summary>
		public enum IntensityTypes
		{
			Rest = 1,
			Active = 0
		}//IntensityTypes

		/// <summary>
		/// This constructor is public but does not take ownership. Dispose never frees this
		/// pointer, so the caller keeps it alive and frees it.
		/// </summary>
		public LapData(GarXface4.LapData* pRte)
		{
			m_pLapData = pRte;
			m_bCreatedInternal = true;
		}
		public LapData()
		{
			// Construct builds the native lap inside this raw 76-byte buffer.
			GarXface4.LapData* pNew = (GarXface4.LapData*)Marshal.AllocHGlobal(76);
			try
			{
				m_pLapData = pNew->Construct();
			}
			catch
			{
				// Frees the buffer if Construct throws, then rethrows the original exception.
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
			GarXface4.LapData* pRte = m_pLapData;

			if (pRte != null && !m_bCreatedInternal)
			{
				m_pLapData->Close();
				Marshal.FreeHGlobal((IntPtr)m_pLapData);
			}	
		}//AfterOpen Method and dtor


		///<summary>Buffer a destination LapData object with this object's data.</summary>
		///<param name="other">Destination LapData object.</param>
		public void CopyTo(LapData other)
		{
			// other must be non-null and not yet disposed. Its native data is overwritten with
			// this lap's.
			other.m_pLapData->Copy(m_pLapData);
		}//Copy Method
		public virtual object Clone()
		{
			// The clone owns a fresh native lap, so disposing it never frees this one.
			LapData lapData = new LapData();
			lapData.m_pLapData->Copy(m_pLapData);
			return lapData;
		}

		///<summary>
		///Average cadence in the lap.
		///</summary>
		public System.Int32 AvgCadence
		{
			get
			{
				return m_pLapData->AvgCadence();
			}
			set
			{
				m_pLapData->AvgCadence(value);
			}//set
		}//AvgCadence Property

		///<summary>
		///Average heart rate in the lap.
		///</summary>
		public System.Int32 AvgHeartRate
		{
			get
			{
				return (int)m_pLapData->AvgHeartRate();
			}
			set
			{
				// In an unchecked context a negative value wraps, e.g. -1 is stored as 4294967295.
				// The getter turns stored values above int.MaxValue back into negatives.
				m_pLapData->AvgHeartRate((uint)value);
			}//set
		}//AvgHeartRate Property

		///<summary>
		///Starting latitude of the lap.
		///</summary>
		public System.Int32 BeginLatitude
		{
			get
			{
				return m_pLapData->BeginPos()->Lat();
			}
			set
			{
				m_pLapData->BeginPos()->Lat(value);
			}//set
		}//BeginLatitude Property


		///<summary>
		///Starting longitude of the lap.
		///</summary>
		public System.Int32 BeginLongitude
		{
			get
			{
				return m_pLapData->BeginPos()->Long();
			}
			set
			{
				m_pLapData->BeginPos()->Long(value);
			}//set
		}//BeginLongitude Property

		 
		///<summary>
		///Ending latitude of the lap.
		///</summary>
		public System.Int32 EndLatitude
		{
			get
			{
				return m_pLapData->EndPos()->Lat();
			}
			set
			{
				m_pLapData->EndPos()->Lat(value);
			}//set
		}//EndLatitude Property


		///<summary>
		///Ending Longitude 
		///</summary>
		public System.Int32 EndLongitude
		{
			get
			{
				return m_pLapData->EndPos()->Long();
			}
			set
			{
				m_pLapData->EndPos()->Long(value);
			}//set
		}//EndLongitude Property


		///<summary>
		///Return a value indicating the calories used during the lap.
		///</summary>
		public System.Int32 Calories
		{
			get
			{
				return m_pLapData->Calories();
			}
			set
			{
				m_pLapData->Calories(value);
			}//set
		}//Calories Property


		public System.Int32 CourseIndex
		{
			get
			{
				return m_pLapData->CourseIndex();
			}
			set
			{
				m_pLapData->CourseIndex(value);
			}//set
		}//CourseIndex Property

		///<summary>
		///Return a value indicating the index (in the run data) of this lap.
		///</summary>
		public System.Int32 Index
		{
			get
			{
				return m_pLapData->Index();
			}
			set
			{
				m_pLapData->Index(value);
			}//set
		}//Index

		public IntensityTypes Intensity
		{
			get
			{
				// Casts by number, so a native value outside the enum comes back as an undefined
				// IntensityTypes value rather than throwing.
				return (IntensityTypes)m_pLapData->Intensity();
			}
			set
			{
				m_pLapData->Intensity((GarXface4.LapData.IntensityTypes)value);
			}
		}

		/// <summary>
		/// Returns the Maximum Heart Rate in the activity.
		/// </summary>
		public System.UInt32 MaxHeartRate
		{
			get
			{
				return m_pLapData->MaxHeartRate();
			}
			set
			{
				m_pLapData->MaxHeartRate(value);
			}
		}


		/// <summary>
		/// Returns the maximum speed in the lap.
		/// </summary>
		public float MaxSpeed
		{
			get
			{
				return m_pLapData->MaxSpeed();
			}
			set
			{
				m_pLapData->MaxSpeed(value);
			}
		}//_MaxSpeed


		public System.Int32 StartTime
		{
			get
			{
				return m_pLapData->StartTime();
			}
			set
			{
				m_pLapData->StartTime(value);
			}
		}//StartTime


		/// <summary>
		///Return a value indicating this LapData's distance.
		///</summary>
		public float Distance
		{
			get
			{
				return m_pLapData->Distance();
			}
			set
			{
				m_pLapData->Distance(value);
			}

		}//Distance Property
		public System.Int32 TotalTime
		{
			get
			{
				return m_pLapData->TotalTime();
			}
			set
			{
				m_pLapData->TotalTime(value);
			}
		}//TotalTime

		/// <summary>
		/// Return a value indicating the track index for the lap.  
		/// </summary>
		public System.Int32 TrackIndex
		{
			get
			{
				return m_pLapData->TrackIndex();
			}
			set
			{
				m_pLapData->TrackIndex(value);
			}
		}//TrackIndex


		/// <summary>
		/// The method that triggered the lap.
		/// </summary>
		/// <seealso cref="TriggerMethods"/>
		/// <seealso cref="TrackIndex"/>
		public TriggerMethods TriggerMethod
		{
			get
			{
				return (TriggerMethods)m_pLapData->TriggerMethod();
			}
			set
			{
				m_pLapData->TriggerMethod((GarXface4.LapData.TriggerMethods)value);
			}
		}

        /// <summary>
        /// The pointer stays valid only until an owning wrapper is disposed.
        /// </summary>
        internal GarXface4.LapData* GetInternalPtr()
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
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{

			if (disposing)
			{
				GarXface4.LapData* pRte = m_pLapData;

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
    }//Class LapData
}//Namespace
