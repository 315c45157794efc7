namespace Zennetia.SyraLor
{
    /// <summary>
    /// A altitude value to give an approixmate mapping to specific zoom levels.
    /// </summary>
    public sealed class ZoomLevel
    {
        private ZoomLevel()
        {
        }

        /// <summary>
        /// Street level zoom.
        /// </summary>
        public static double StreetLevel
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// City level zoom.
        /// </summary>
        public static double CityLevel
        {
            get
            {
                return 50;
            }
        }

        /// <summary>
        /// Zoom level that encompasses all of the USA. Not guaranteed across map sizes/aspect ratios.
        /// </summary>
        public static double AllUSA
        {
            get
            {
                return 3500;
            }
        }

        /// <summary>
        /// Zoom level that encompases the whole world.
        /// </summary>
        public static double World
        {
            get
            {
                return 18000;
            }
        }
    }
}
