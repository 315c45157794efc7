/*
 * Presents one native position-velocity-time record as read-only .NET properties. Each getter
 * forwards straight to a native accessor on the stored pointer on every read, so values are never
 * cached and reflect whatever the native record holds at that moment. Latitude and Longitude reach
 * the record through the native Position accessors instead of PVT-specific ones.
 */
using System.Runtime.InteropServices;

namespace GarXface
{
    public class PVTdata
    {
        /// <summary>
        /// Native record read by every property; set only by the pointer constructor and left null
        /// by the parameterless one.
        /// </summary>
        unsafe private GarXface4.PVTdata *m_pPVT;
        unsafe internal PVTdata(GarXface4.PVTdata *d)
        {
            m_pPVT = d;
        }
        internal PVTdata()
        {
        }

        /// <summary>
        /// Numeric codes as returned by the native fix-type accessor. FixType casts without
        /// checking, so a code outside 0 to 5 comes back as an unnamed FixTypes value.
        /// </summary>
        public enum FixTypes
        {
            ThreeD_Diff = 5,
            TwoD_Diff = 4,
            ThreeD = 3,
            TwoD = 2,
            invalid = 1,
            unusable = 0
        }

        unsafe public float Altitude
        {
            get
            {
                return GarXface4.Free.PVTdata_get_alt(m_pPVT);
            }
        }

        unsafe public float EpeHorizontalOnly
        {
            get
            {
                return GarXface4.Free.PVTdata_get_epe_hf(m_pPVT);
            }
        }

        unsafe public float EpeVerticalOnly
        {
            get
            {
                return GarXface4.Free.PVTdata_get_epe_vf(m_pPVT);
            }
        }

        unsafe public float EstimatedPositionError
        {
            get
            {
                return GarXface4.Free.PVTdata_get_epe(m_pPVT);
            }
        }

        unsafe public FixTypes FixType
        {
            get
            {
                return (FixTypes) GarXface4.Free.PVTdata_get_fix_type(m_pPVT);
            }
        }

        unsafe public double Latitude
        {
            get
            {
                // Reinterprets the PVT pointer as a Position pointer so the shared position
                // accessor can read it; this holds only while the native PVT record can be
                // addressed as a Position.
                return GarXface4.Free.Position_get_lat((GarXface4.Position*) m_pPVT);
            }
        }

        unsafe public double Longitude
        {
            get
            {
                return GarXface4.Free.Position_get_lon((GarXface4.Position*) m_pPVT);
            }
        }

        unsafe public int LeapSeconds
        {
            get
            {
                return GarXface4.Free.PVTdata_get_leap_sec(m_pPVT);
            }
        }

        unsafe public float MslHeight
        {
            get
            {
                return GarXface4.Free.PVTdata_get_msl_hght(m_pPVT);
            }
        }

        unsafe public double TimeOfWeek
        {
            get
            {
                return GarXface4.Free.PVTdata_get_tow(m_pPVT);
            }
        }

        unsafe public bool ValidData
        {
            // Marks the getter's result to marshal as a one-byte boolean when the property is used
            // across interop.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return GarXface4.Free.PVTdata_get_valid(m_pPVT);
            }
        }

        unsafe public float VelocityEast
        {
            get
            {
                return GarXface4.Free.PVTdata_get_east(m_pPVT);
            }
        }

        unsafe public float VelocityNorth
        {
            get
            {
                return GarXface4.Free.PVTdata_get_north(m_pPVT);
            }
        }

        unsafe public float VelocityUp
        {
            get
            {
                return GarXface4.Free.PVTdata_get_up(m_pPVT);
            }
        }

        unsafe public int WeekNumberDays
        {
            get
            {
                return GarXface4.Free.PVTdata_get_wn_days(m_pPVT);
            }
        }
    }//class
}//namespace
