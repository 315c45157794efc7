using System;
using System.Runtime.InteropServices;

namespace GarXface
{
    /// <summary>
    /// One flight of the device's flight book. In unmanaged this class is represented by
    /// GarXface4::FlightBookRecord.
    /// </summary>
    public unsafe class FlightBookRecord : IDisposable
    {
        private GarXface4.FlightBookRecord* m_pRecord;
        private bool m_bCreatedInternal;

        /// <summary>
        /// The record is constructed in place in a global heap block. m_bCreatedInternal false
        /// makes Dispose destroy it and free that block.
        /// </summary>
        public FlightBookRecord()
        {
            m_pRecord = Module1.FlightBookRecordCreate((GarXface4.FlightBookRecord*)Marshal.AllocHGlobal(sizeof(GarXface4.FlightBookRecord)));
            m_bCreatedInternal = false;
        }

        /// <summary>
        /// This wraps a record owned elsewhere. m_bCreatedInternal true means Dispose neither
        /// destroys nor frees it.
        /// </summary>
        internal FlightBookRecord(GarXface4.FlightBookRecord* pRecord)
        {
            m_pRecord = pRecord;
            m_bCreatedInternal = true;
        }

        internal GarXface4.FlightBookRecord* GetInternalPtr()
        {
            return m_pRecord;
        }

        public uint TakeoffTime
        {
            get { return Module1.FlightBookRecordGetTakeoffTime(m_pRecord); }
            set { Module1.FlightBookRecordSetTakeoffTime(m_pRecord, value); }
        }

        public uint LandingTime
        {
            get { return Module1.FlightBookRecordGetLandingTime(m_pRecord); }
            set { Module1.FlightBookRecordSetLandingTime(m_pRecord, value); }
        }

        public float MaxAltitude
        {
            get { return Module1.FlightBookRecordGetMaxAltitude(m_pRecord); }
            set { Module1.FlightBookRecordSetMaxAltitude(m_pRecord, value); }
        }

        public int NumberOfLandings
        {
            get { return Module1.FlightBookRecordGetNumberOfLandings(m_pRecord); }
            set { Module1.FlightBookRecordSetNumberOfLandings(m_pRecord, value); }
        }

        public string DepartureName
        {
            get { return new String(Module1.FlightBookRecordGetDepartureName(m_pRecord)); }
            set
            {
                // A null value gives a zero pointer, so the departure name stays as it was.
                IntPtr p = Marshal.StringToHGlobalAnsi(value);
                if (p != IntPtr.Zero)
                {
                    Module1.FlightBookRecordSetDepartureName(m_pRecord, (sbyte*)p);
                    Marshal.FreeHGlobal(p);
                }
            }
        }

        public string ArrivalName
        {
            get { return new String(Module1.FlightBookRecordGetArrivalName(m_pRecord)); }
            set
            {
                // As with DepartureName, null leaves the name unchanged. The ANSI copy is freed
                // right after the native setter returns.
                IntPtr p = Marshal.StringToHGlobalAnsi(value);
                if (p != IntPtr.Zero)
                {
                    Module1.FlightBookRecordSetArrivalName(m_pRecord, (sbyte*)p);
                    Marshal.FreeHGlobal(p);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Records passed in through the internal constructor are never released here. The
            // destructor must run before the block goes back to the heap.
            if (disposing && !m_bCreatedInternal && m_pRecord != null)
            {
                Module1.FlightBookRecordDestroy(m_pRecord);
                Marshal.FreeHGlobal((IntPtr)m_pRecord);
                m_pRecord = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
