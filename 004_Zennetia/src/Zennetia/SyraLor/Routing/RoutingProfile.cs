namespace Zennetia.SyraLor.Routing
{
    using System;

    using Zennetia.SyraLor.Exceptions;
    using Zennetia.SyraLor.Internal;
    using Zennetia.SyraLor.Util;

    /// <summary>
    /// A wrapper class around an unmanaged routing profile, containing
    /// speed data for each road segment type.
    /// </summary>
    [JSONSerializable]
    public class RoutingProfile : IDisposable
    {
        /// <summary>
        /// Speeds form an 8 by 6 grid with 48 entries in all. Both indexes start at 1.
        /// </summary>
        internal const int NumberOfSupportedSpeedCategories = 8;
        internal const int NumberOfSupportedFunctionalClasses = 6;
        internal const int NumberOfRoutingProfileEntries = NumberOfSupportedFunctionalClasses * NumberOfSupportedSpeedCategories;

        /// <summary>
        /// One row of eight speed categories per functional class, in mph. Classes 4 to 6 differ
        /// only in category 7, which is 10 instead of 20.
        /// </summary>
        private static readonly double[] defaults = new[]
                                                        {
                                                            // FuncClass1
                                                            85.0, 65.0, 50.0, 40.0, 35.0, 25.0, 20.0, 5.0, 
                                                            // FuncClass2
                                                            85.0, 65.0, 50.0, 40.0, 35.0, 25.0, 20.0, 5.0, 
                                                            // FuncClass3
                                                            85.0, 65.0, 50.0, 40.0, 35.0, 25.0, 20.0, 5.0,
                                                            // FuncClass4
                                                            85.0, 65.0, 50.0, 40.0, 35.0, 25.0, 10.0, 5.0,
                                                            // FuncClass5
                                                            85.0, 65.0, 50.0, 40.0, 35.0, 25.0, 10.0, 5.0, 
                                                            // FuncClass6
                                                            85.0, 65.0, 50.0, 40.0, 35.0, 25.0, 10.0, 5.0, 
                                                        };

        private IntPtr unmanagedProfile;
        private double[] m_mph;

        /// <summary>
        /// Initializes a new instance of the RoutingProfile class that contains speed data 
        /// for the default routing profile.
        /// </summary>
        public RoutingProfile()
            : this(defaults, SpeedUnit.MilesPerHour)
        {
        }

        /// <summary>
        /// Initializes a new instance of the RoutingProfile class using the provided 
        ///  routing profile entries to populate speed data.
        /// </summary>
        /// <param name="speeds">The array of speeds in the specified units.</param>
        /// <param name="units">The units the speeds are specified as.</param>
        public RoutingProfile(double[] speeds, SpeedUnit units)
            : this(speeds, units, false)
        {
        }

        internal RoutingProfile(double[] speeds, SpeedUnit units, bool useAllSupers)
        {
            // Must be allocated before the mph setter runs, because SetSpeed writes into it.
            m_mph = new double[NumberOfRoutingProfileEntries];

            // Must come before the speeds are set. Otherwise SetSpeed would go through the lazy
            // getter and create a profile with useAllSupers false.
            unmanagedProfile = Support.RoutingNativeMethods.UnmanagedProfile(useAllSupers);

            // The setter sends every entry through SetSpeed, so both the managed copy and the
            // native profile get all 48 speeds.
            mph = ArrayUtils.ConvertAll(speeds, speed => MathUtil.ConvertUnits(speed, units, SpeedUnit.MilesPerHour));
        }

        /// <summary>
        /// Takes the given handle as is, and Dispose deletes it. Speeds go only into the managed
        /// copy, not to the native profile.
        /// </summary>
        internal RoutingProfile(double[] speeds, SpeedUnit units, IntPtr unmanaged)
        {
            m_mph = new double[NumberOfRoutingProfileEntries];

            unmanagedProfile = unmanaged;

            m_mph = ArrayUtils.ConvertAll(speeds, speed => MathUtil.ConvertUnits(speed, units, SpeedUnit.MilesPerHour));
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// RoutingProfile is reclaimed by garbage collection.
        /// </summary>
        ~RoutingProfile()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases all resources used by RoutingProfile.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases unmanaged resources and, if disposing, releases the managed resources 
        /// used by this instance of the RoutingProfile class.
        /// </summary>
        /// <param name="disposing">True to release all resources.  False to release unmanaged
        /// resources.</param>
        public void Dispose(bool disposing)
        {
            // Zeroing the handle makes a second Dispose do nothing.
            if (unmanagedProfile != IntPtr.Zero)
            {
                Support.RoutingNativeMethods.DeleteProfile(unmanagedProfile);
                unmanagedProfile = IntPtr.Zero;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets a speed for a particular speed and functional class combination.
        /// </summary>
        /// <param name="speedCat">The speed category of road segment.</param>
        /// <param name="funcClass">The functional class of road segment.</param>
        /// <param name="speed">The speed in <paramref name="units"/></param>
        /// <param name="units">The unit the speed is specified as.</param>
        public void SetSpeed(int speedCat, int funcClass, double speed, SpeedUnit units)
        {
            // Converted first so that both copies always hold mph.
            speed = MathUtil.ConvertUnits(speed, units, SpeedUnit.MilesPerHour);

            // GetIndex throws on out-of-range indexes before the native profile is touched.
            m_mph[GetIndex(speedCat, funcClass)] = speed;

            Support.RoutingNativeMethods.SetProfileSpeed(UnmanagedProfile, speedCat, funcClass, speed);
        }

        /// <summary>
        /// Gets a speed from the routing profile.
        /// </summary>
        /// <param name="speedCat">The speed category of road segment.</param>
        /// <param name="funcClass">The functional class of road segment.</param>
        /// <param name="units">The units you want the returned speed in.</param>
        /// <returns>The speed for that Speed-Functional combination in the selected units.</returns>
        public double GetSpeed(int speedCat, int funcClass, SpeedUnit units)
        {
            // Reads only the managed copy; the native profile is never queried.
            return MathUtil.ConvertUnits(mph[GetIndex(speedCat, funcClass)], SpeedUnit.MilesPerHour, units);
        }

        private static int GetIndex(int speedCat, int funcClass)
        {
            if (speedCat < 1 || speedCat > NumberOfSupportedSpeedCategories)
            {
                throw new InvalidSpeedCategoryException();
            }

            if (funcClass < 1 || funcClass > NumberOfSupportedFunctionalClasses)
            {
                throw new InvalidFunctionalClassException();
            }

            // Function-class major. For example, speedCat 3 and funcClass 2 give 1 * 8 + 3 - 1 =
            // 10. The range is 0 to 47.
            return (funcClass - 1) * NumberOfSupportedSpeedCategories + speedCat - 1;
        }

        internal IntPtr UnmanagedProfile
        {
            get
            {
                // After Dispose, the next access creates a new profile with useAllSupers false.
                if (unmanagedProfile == IntPtr.Zero)
                {
                    unmanagedProfile = Support.RoutingNativeMethods.UnmanagedProfile(false);
                }

                return unmanagedProfile;
            }
        }

        /// <summary>
        /// This is the serialized form of the profile: 48 mph values in GetIndex order.
        /// </summary>
        [Serialize]
        private double[] mph
        {
            get
            {
                return m_mph;
            }

            // The value needs at least 48 entries, and extra ones are ignored. Each entry is also
            // pushed to the native profile.
            set
            {
                for (var function = 1; function <= RoutingProfile.NumberOfSupportedFunctionalClasses; function++)
                {
                    for (var speed = 1; speed <= RoutingProfile.NumberOfSupportedSpeedCategories; speed++)
                    {
                        this.SetSpeed(speed, function, value[GetIndex(speed, function)], SpeedUnit.MilesPerHour);
                    }
                }
            }
        }
    }
}
