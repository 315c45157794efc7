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

        public FlightBookRecord()
        {
            m_pRecord = Module1.FlightBookRecordCreate((GarXface4.FlightBookRecord*)Marshal.AllocHGlobal(sizeof(GarXface4.FlightBookRecord)));
            m_bCreatedInternal = false;
        }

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
            get { return Module1.FlightBookRecordGetUInt1(m_pRecord); }
            set { Module1.FlightBookRecordSetUInt1(m_pRecord, value); }
        }

        public uint LandingTime
        {
            get { return Module1.FlightBookRecordGetUInt2(m_pRecord); }
            set { Module1.FlightBookRecordSetUInt2(m_pRecord, value); }
        }

        public float MaxAltitude
        {
            get { return Module1.FlightBookRecordGetFloat1(m_pRecord); }
            set { Module1.FlightBookRecordSetFloat1(m_pRecord, value); }
        }

        public int NumberOfLandings
        {
            get { return Module1.FlightBookRecordGetInt2(m_pRecord); }
            set { Module1.FlightBookRecordSetInt2(m_pRecord, value); }
        }

        public string DepartureName
        {
            get { return new String(Module1.FlightBookRecordGetText1(m_pRecord)); }
            set
            {
                IntPtr p = Marshal.StringToHGlobalAnsi(value);
                if (p != IntPtr.Zero)
                {
                    Module1.FlightBookRecordSetText1(m_pRecord, (sbyte*)p);
                    Marshal.FreeHGlobal(p);
                }
            }
        }

        public string ArrivalName
        {
            get { return new String(Module1.FlightBookRecordGetText3(m_pRecord)); }
            set
            {
                IntPtr p = Marshal.StringToHGlobalAnsi(value);
                if (p != IntPtr.Zero)
                {
                    Module1.FlightBookRecordSetText3(m_pRecord, (sbyte*)p);
                    Marshal.FreeHGlobal(p);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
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
