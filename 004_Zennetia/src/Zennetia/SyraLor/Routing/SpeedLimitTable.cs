using System;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// The speeds of the speed categories of a region's roads (RouteFlag.SPEED_CAT, '1' fastest to
    /// '8' slowest): the speed a category stands for when a road has no posted limit. A
    /// repository gives one per country; the category of a speed follows the usual bands.
    /// </summary>
    internal class SpeedLimitTable
    {
        /// <summary>Speeds (km/h) above which categories '1' to '7' begin; '8' is the rest.</summary>
        private static readonly double[] categoryFloorsKph = { 130, 100, 90, 70, 50, 30, 10 };

        /// <summary>Speed of each category '1' to '8', in km/h.</summary>
        private readonly double[] limitsKph;

        internal SpeedLimitTable(double[] limitsKph)
        {
            if (limitsKph == null || limitsKph.Length != categoryFloorsKph.Length + 1)
            {
                throw new ArgumentException("A speed limit table needs one speed for each of the 8 categories.", "limitsKph");
            }
            this.limitsKph = (double[])limitsKph.Clone();
        }

        /// <summary>The speed of a category in the unit asked.</summary>
        internal double GetSpeedLimit(char speedCat, SpeedUnit unit)
        {
            int index = speedCat - '1';
            if (index < 0 || index >= limitsKph.Length)
            {
                throw new ArgumentOutOfRangeException("speedCat", "Speed categories run from '1' to '8'.");
            }
            return MathUtil.ConvertUnits(limitsKph[index], SpeedUnit.KilometersPerHour, unit);
        }

        /// <summary>The category of a speed given in the unit shown.</summary>
        internal static char GetSpeedCat(uint speed, SpeedUnit unit)
        {
            double kph = MathUtil.ConvertUnits(speed, unit, SpeedUnit.KilometersPerHour);
            for (int i = 0; i < categoryFloorsKph.Length; i++)
            {
                if (kph > categoryFloorsKph[i])
                {
                    return (char)('1' + i);
                }
            }
            return '8';
        }
    }
}
