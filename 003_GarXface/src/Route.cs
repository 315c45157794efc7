using System;
using GarXface4;
using GarXface.Collections;
using System.Runtime.InteropServices;


namespace GarXface
{
    /// <summary>
    /// Represents a route.
    /// </summary>
    /// <remarks>
    /// In unmanaged this class is represented by GarXface4::Route.
    /// </remarks>
    ///
  public unsafe class Route : ICloneable, IDisposable
	{
		private GarXface4.Route* m_pRte;
		private bool m_bCreatedInternal;


		///<summary>
		///Default constructor. Creates an instance.
		///</summary>
		public Route()
		{
			// Construct builds the native route inside this raw 20-byte buffer.
			GarXface4.Route* pNew = (GarXface4.Route*)Marshal.AllocHGlobal(20);
			try
			{
				m_pRte = pNew->Construct();
			}
			catch
			{
				// If Construct throws, the buffer would otherwise leak. The rethrow keeps the
				// original exception.
				Marshal.FreeHGlobal((IntPtr)pNew);
				throw;
			}
			m_bCreatedInternal = false;

		}//CTOR

		/// <summary>
		/// This route is not owned here. Dispose never frees it, so whoever supplied the pointer
		/// keeps it alive and frees it.
		/// </summary>
		internal Route(GarXface4.Route* pRte)
		{
			m_pRte = pRte;
			m_bCreatedInternal = true;
		}

		internal GarXface4.Route* GetInternalPtr()
		{
			return m_pRte;
		}

		private void AfterOpen()
		{
			GarXface4.Route* pRte = m_pRte;

			if (pRte != null && !m_bCreatedInternal)
			{
				m_pRte->Close();
				Marshal.FreeHGlobal((IntPtr)m_pRte);
			}	
		}//AfterOpen Method

		///<summary>Return a value indicating the route number.</summary>
 		public System.Int16 Number
		{
			get
			{
				return m_pRte->Number();
			}
			set
			{
				m_pRte->Number(value);
			}
		}

		public System.String Comment
		{
			set
			{
				// A null value gives IntPtr.Zero, so assigning null leaves the comment unchanged.
				// The buffer is freed right after the call, so the native side must not keep the
				// pointer.
				IntPtr pComment = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
				if (pComment != IntPtr.Zero)
				{
					m_pRte->Comment((SByte*)(void*)pComment);
					System.Runtime.InteropServices.Marshal.FreeHGlobal(pComment);
				}
			}//set

			get
			{
				return new String(m_pRte->Comment());
			}
		}

		///<summary>Return the waypoint collection.</summary>
		///<value>The Waypoint Collection</value>
		public GarXface.Collections.Waypoints Waypoints
		{
			get
			{
				// Hands the collection the int stored 8 bytes into the native route. This relies
				// on the native layout.
				return new GarXface.Collections.Waypoints(*(GarXface4.WaypointList**)((byte*)m_pRte + 8));
			}
		}

		///<summary>
		///Returns a string representing the route. Useful for debugging.
		///</summary>
		///<returns>
		///The route's comment, or the route number when the comment is empty.
		///</returns>
		public override System.String ToString()
		{
			// An empty comment falls back to the number, e.g. route 7 gives "Route # 7".
			if (new String(m_pRte->Comment()) == "")
			{
				return String.Format("Route # {0:D}", m_pRte->Number());
			}
			else
			{
				return new String(m_pRte->Comment());
			}

		}//ToString Method

		///<summary>
		///Copies the calling Route object's contents to another Route object.
		///</summary>
		///<param name="other">Destination Route object.</param>
		public void CopyTo(Route other)
		{
			other.m_pRte->Copy(m_pRte);
		}//CopyTo Method
		public virtual object Clone()
		{
			Route route = new Route();
			route.m_pRte->Copy(m_pRte);
			return route;
		}
 

		///<summary>
		///Frees unmanaged memory if the instance is being disposed through the IDisposable.Dispose
		///method.
		///</summary>
		///<param name="disposing">Determines whether IDisposable.Dispose freed the memory.</param>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{

			if (disposing)
			{
				GarXface4.Route* pRte = m_pRte;

				// Only memory from the default constructor is freed. Close runs first, while the
				// buffer is still valid.
				if (pRte != null && !m_bCreatedInternal)
				{
					m_pRte->Close();
					Marshal.FreeHGlobal((IntPtr)m_pRte);
					m_pRte = null;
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

	}
}
