/*
 * Wraps a native track point record behind managed properties. The public constructor allocates
 * and constructs its own 48-byte record, while the internal constructor wraps a pointer supplied
 * by internal callers. Every property passes m_pTrkPt, or the address of its embedded location
 * struct, to native accessors. Dispose hands cleanup to ReleaseNative only on the explicit path.
 */
using System ;
using System.Runtime.InteropServices ;

using GarXface4 ;
using Trackpoint4 = GarXface4.Trackpoint ;

namespace GarXface
{		
	public partial class Trackpoint : IDisposable
	{
		#region Instance Variables

		unsafe private Trackpoint4* m_pTrkPt = (Trackpoint4*)IntPtr.Zero;
		/// <summary>
		/// Set true only by the pointer-wrapping constructor; it stays false when this class
		/// allocated the storage itself.
		/// </summary>
		private bool m_bCreatedInternal = false;

		#endregion Instance Variables

		#region Instance Methods

		unsafe public Trackpoint(){			
			unsafe{
				m_pTrkPt = (Trackpoint4*)IntPtr.Zero;
				m_bCreatedInternal = false;
				
				Trackpoint4* pTrkPt = (Trackpoint4*)IntPtr.Zero;
				// save stays false only if Memory.New or construct throws, and the finally block
				// then deletes the allocation so it does not leak. A null allocation leaves
				// m_pTrkPt null and deletes nothing.
				bool save = false;
				try
				{
					// Allocate
					pTrkPt = (Trackpoint4*)Memory.New(48u);
					if (pTrkPt != null)
					{
						// Initialize
						m_pTrkPt = Trkpt4.construct(pTrkPt);
						save = true;
					}
					else{
						m_pTrkPt = null;
						save = true;
					}
				}
				finally
				{
					if (false == save)
						Memory.Delete(pTrkPt);
				}
			}
		}
		
		unsafe internal Trackpoint(Trackpoint4* pTrkPt) {
			m_bCreatedInternal = true;
			m_pTrkPt = pTrkPt;
		}
		
		unsafe internal Trackpoint4* GetInternalPtr(){
			return m_pTrkPt;
		}
				
		#endregion Instance Methods

		#region Properties
		
		unsafe public float Altitude
		{			
			get { return Loc4.altitude_get(&(this.m_pTrkPt->location)); }    
			set { Loc4.altitude_set(&(this.m_pTrkPt->location), value); }
		}
		
		unsafe public float Depth
		{			
			get { return Loc4.depth_get(&(this.m_pTrkPt->location)); }    
			set { Loc4.depth_set(&(this.m_pTrkPt->location), value); }
		}
		
		unsafe public int Cadence
		{			
			get { return Trkpt4.cadence_get(m_pTrkPt); }    
			set { Trkpt4.cadence_set(m_pTrkPt, value); }
		}
		
		unsafe public float Distance
		{			
			get { return Trkpt4.distance_get(m_pTrkPt); }    
			set { Trkpt4.distance_set(m_pTrkPt, value); }
		}
		
		unsafe public bool HasSensor
		{			
			get { return Trkpt4.has_sensor_get(m_pTrkPt); }    
		}

		unsafe public int HeartRate
		{			
			get { return Trkpt4.heart_rate_get(m_pTrkPt); }    
			set { Trkpt4.heart_rate_set(m_pTrkPt, value); }
		}

		unsafe public bool IsNewTrack
		{			
			get { return Trkpt4.isNewTrk_get(m_pTrkPt); }    
			set { Trkpt4.isNewTrk_set(m_pTrkPt, value); }
		}
		
		/// <summary>
		/// Like Altitude, Depth and DateTime, latitude and longitude live in the embedded location
		/// struct, reached here through its coordinate rather than through Trkpt4.
		/// </summary>
		unsafe public int Latitude
		{			
			get { return Coord4.latitude_get(Loc4.coord_get(&(this.m_pTrkPt->location))); }    
			set { Coord4.latitude_set(Loc4.coord_get(&(this.m_pTrkPt->location)), value); }
		}
		
		unsafe public int Longitude
		{			
			get { return Coord4.longitude_get(Loc4.coord_get(&(this.m_pTrkPt->location))); }    
			set { Coord4.longitude_set(Loc4.coord_get(&(this.m_pTrkPt->location)), value); }
		}
		
		unsafe public float Temperature
		{			
			get { return Trkpt4.temperature_get(m_pTrkPt); }    
			set { Trkpt4.temperature_set(m_pTrkPt, value); }
		}
		
		/// <summary>
		/// The native time is a signed int and the casts reinterpret its bits in an unchecked
		/// context: setting 3000000000 stores -1294967296, and reading converts it back to
		/// 3000000000.
		/// </summary>
		unsafe public UInt32 DateTime
		{			
			get { return (UInt32)(Loc4.time_get(&(this.m_pTrkPt->location))); }    
			set { Loc4.time_set(&(this.m_pTrkPt->location), (int)value); }
		}

		#endregion Properties

		// Implement IDisposable
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Dispose(false) does nothing; only the explicit Dispose call releases native storage.
			if (disposing)
			{	
				ReleaseNative();
			}
		}

		public void Dispose(){
	      	Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
