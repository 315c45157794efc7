namespace Support
{
    /// <summary>
    /// A table of zoom levels for the navigation map, one of which is current. Subclasses pick
    /// the level from a measured value (speed, distance to the next event); the map zoom is
    /// multiplied by <see cref="CurrentPercentZoom"/>.
    /// </summary>
    internal abstract class ZoomTableBase
    {
        /// <summary>The level used when no other level applies: 100 %.</summary>
        protected readonly ZoomLevelBase DefaultLevel = new ZoomLevelBase { Zoom = 1d, Duration = System.TimeSpan.Zero };

        private ZoomLevelBase currentLevel;

        protected ZoomTableBase()
        {
            currentLevel = DefaultLevel;
        }

        /// <summary>The level selected last.</summary>
        protected ZoomLevelBase CurrentLevel
        {
            get { return currentLevel; }
        }

        protected void SetLevel(ZoomLevelBase level)
        {
            currentLevel = level ?? DefaultLevel;
        }

        /// <summary>The zoom of the current level as a fraction (1 = 100 %).</summary>
        internal double CurrentPercentZoom
        {
            get { return currentLevel.Zoom; }
        }

        protected internal class ZoomLevelBase
        {
            /// <summary>Zoom as a fraction (1 = 100 %).</summary>
            internal double Zoom;

            /// <summary>Time the change to this level takes.</summary>
            internal System.TimeSpan Duration;
        }
    }
}
