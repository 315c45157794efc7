using System;

namespace Zennetia.SyraLor.Routing {
    /// <summary>
    /// Holds one manoeuvre's street, place and heading details; the speed limit is kept in the unit
    /// it was set in and converted on read.
    /// </summary>
    public class MovementInfo {
        public Country Country;
        public string ExitStreet = string.Empty;
        public string City       = string.Empty;
        public string Region     = string.Empty;

        /// <summary>
        /// -1 means no heading is known.
        /// </summary>
        public float EntryHeading = -1;
        public float ExitHeading  = -1;

        /// <summary>
        /// Defaults to 35 miles per hour until SetSpeedLimit is called.
        /// </summary>
        int _SpeedLimit  = 35;
        internal SpeedUnit SpeedLimitUnit = SpeedUnit.MilesPerHour;

        public MovementInfo() { }

        /// <summary>
        /// Sets the speed limit and the unit it is expressed in.
        /// </summary>
        /// <param name="speedLimit">A positive speed limit value.</param>
        /// <param name="unit">The unit of the speed limit value.</param>
        public void SetSpeedLimit(int speedLimit, SpeedUnit unit) {
            if(speedLimit > 0) {
                _SpeedLimit = speedLimit;
            } else { 
                throw new ArgumentOutOfRangeException("Speed limit must be set to a positive non-zero value");
            }
            // The limit is stored before the unit is checked, so a call with SpeedUnit.None still
            // replaces the value while keeping the old unit.
            if(unit != SpeedUnit.Unknown) {
                SpeedLimitUnit = unit;
            } else {
                throw new ArgumentOutOfRangeException("Speed unit must be set to a sensible unit");
            }
        }

        /// <summary>
        /// Returns SpeedLimit converted to the requested unit
        /// </summary>
        public int GetSpeedLimit(SpeedUnit unit) {
            // The cast truncates the converted value towards zero.
            return (int)MathUtil.ConvertUnits(_SpeedLimit, SpeedLimitUnit, unit);
        }
    }
}
