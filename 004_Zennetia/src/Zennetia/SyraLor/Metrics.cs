namespace Zennetia.SyraLor
{
    using System;

    /// <summary>
    /// Speed value structure comprising of a value and units.
    /// </summary>
    public class SpeedValue
    {
        public Int32 Value;
        public SpeedUnit Units;
        public SpeedValue(Int32 Value, SpeedUnit Units)
        {
            this.Value = Value;
            this.Units = Units;
        }
    }

    /// <summary>
    /// Hours minutes value class.
    /// </summary>
    public class HoursMinsValue
    {
        /// <summary>
        /// The hours.
        /// </summary>
        public Int32 Hours;

        /// <summary>
        /// The minutes.
        /// </summary>
        public Int32 Minutes;

        /// <summary>
        /// Initializes a new instance of the <see cref="HoursMinsValue"/> class.
        /// </summary>
        /// <param name="Hours">
        /// The Hours.
        /// </param> 
        /// <param name="Minutes">
        /// The Minutes.
        /// </param>
        public HoursMinsValue(Int32 Hours, Int32 Minutes)
        {
            // Negative inputs are clamped to zero; values are otherwise not normalised, so Minutes
            // can be 60 or more.
            this.Hours = Math.Max(Hours, 0);
            this.Minutes = Math.Max(Minutes, 0);
        }
    }
}
