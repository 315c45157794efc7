/*
 * Manages one native GarXface4.TrackLog: the public constructor allocates and constructs one that
 * this wrapper owns, while the internal constructor wraps a pointer owned elsewhere. Properties
 * read and write its color, map display flag, identifier and trackpoint list through Module1
 * calls, and Clone and CopyTo copy native contents with trklogcpy1. Dispose releases the native
 * object only when this wrapper created it.
 */
namespace GarXface {
using System;

public class TrackLog : ICloneable, IDisposable
{
	unsafe private GarXface4.TrackLog* m_pTL;

	/// <summary>
	/// True when the native track log belongs to another object, so Dispose must leave it alone.
	/// </summary>
	private bool m_bCreatedInternal;
	unsafe public TrackLog() {
		m_bCreatedInternal = false;
		// Raw 24-byte allocation, then trklog_ctor1 constructs in place; if construction throws,
		// the memory is released and the exception rethrown.
		GarXface4.TrackLog* pTL = (GarXface4.TrackLog*)GarXface4.Module1.@new(24u);
		try {
			m_pTL = (pTL != null) ? GarXface4.Module1.trklog_ctor1(pTL) : null;
		} catch {
			GarXface4.Module1.delete(pTL);
			throw;
		}
	}
	
	unsafe internal TrackLog(GarXface4.TrackLog* pTL) {
		m_bCreatedInternal = true;
		m_pTL = pTL;
	}
	
	unsafe internal GarXface4.TrackLog* GetInternalPtr() {
		return m_pTL;
	}
	
	unsafe public int Color {
		get {
			return GarXface4.Module1.trklog_color1(m_pTL);
		}
		set {
			// Truncated to a byte: Default 255 stays 255, but 256 would store 0.
			GarXface4.Module1.set_trklog_color1(m_pTL,(byte)value);	
		}
	}
	
	unsafe public System.Boolean DisplayOnMap {

		get {

			return GarXface4.Module1.trklog_displayonmap1(m_pTL);

		}

		set {
			GarXface4.Module1.set_trklog_displayonmap1(m_pTL,value);
		}
	}
	
	unsafe public String Identifier {
		

		set {
			// ANSI copy in unmanaged memory, freed right after set_trklog_identifier1 returns, so
			// it lives only for that call.
			IntPtr pString = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
            if (pString != IntPtr.Zero) {
            	GarXface4.Module1.set_trklog_identifier1(m_pTL,(sbyte*)pString.ToPointer());
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pString);
            }
		}
		
		get {
			return new String(GarXface4.Module1.trklog_identifier1(m_pTL));
		}
	}
	
	unsafe public Collections.Trackpoints Trackpoints {
		get {
			// Each get builds a new collection view over this log's native list; the view holds
			// only the pointer.
			return new Collections.Trackpoints(GarXface4.Module1.trklog_trackpoints1(m_pTL));
		}
	}
	
	unsafe public override String ToString() {
		return new String(GarXface4.Module1.trklog_identifier1(m_pTL));
	}
	
	virtual unsafe public Object Clone() {
		TrackLog newTL = new TrackLog();
		// Destination first, source second; Clone and CopyTo both copy from this log.
		GarXface4.Module1.trklogcpy1(newTL.m_pTL,m_pTL);
		return newTL;
	}
	
	unsafe public void CopyTo(TrackLog other) {
		GarXface4.Module1.trklogcpy1(other.m_pTL,m_pTL);
	}
	
	unsafe protected virtual void Dispose(bool disposing) {
		// Clearing the pointer makes a second Dispose do nothing.
		if (disposing && !m_bCreatedInternal && m_pTL != null) {
			GarXface4.Module1.trklog_dtor1(m_pTL);
			GarXface4.Module1.delete(m_pTL);
			m_pTL = null;
		}
	}
	
	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	
	public enum Colors_312 : int
    {
        Default = 255,
        White = 15,
        Cyan = 14,
        Magenta = 13,
        Blue = 12,
        Yellow = 11,
        Green = 10,
        Red = 9,
        Dark_Gray = 8,
        Light_Gray = 7,
        Dark_Cyan = 6,
        Dark_Magenta = 5,
        Dark_Blue = 4,
        Dark_Yellow = 3,
        Dark_Green = 2,
        Dark_Red = 1,
        Black = 0
    }
}
}
