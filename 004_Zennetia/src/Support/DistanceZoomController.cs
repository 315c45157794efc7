using System;
using System.Collections.Generic;

namespace Support
{
    /// <summary>
    /// Zoom levels by distance to the next navigation event: a level applies once the event is
    /// nearer than its distance, the nearest applying threshold winning.
    /// </summary>
    internal class DistanceZoomController : ZoomTableBase
    {
        private readonly List<ZoomLevelDistance> levels = new List<ZoomLevelDistance>();

        /// <summary>Adds a level of zoomPercent % that applies within distanceMeters of the event.</summary>
        internal void AddLevel(int zoomPercent, double distanceMeters, TimeSpan duration)
        {
            levels.Add(new ZoomLevelDistance { Zoom = zoomPercent / 100d, Duration = duration, Distance = distanceMeters });
            // Nearest threshold first, so the first match is the tightest one.
            levels.Sort(delegate(ZoomLevelDistance first, ZoomLevelDistance second) { return first.Distance.CompareTo(second.Distance); });
        }

        internal void ClearLevels()
        {
            levels.Clear();
        }

        /// <summary>Selects the level for the given distance to the event, in metres.</summary>
        internal void SelectLevel(double distanceMeters)
        {
            ZoomLevelBase selected = levels.Find(delegate(ZoomLevelDistance level) { return distanceMeters < level.Distance; });
            SetLevel(selected ?? DefaultLevel);
        }

        protected class ZoomLevelDistance : ZoomLevelBase
        {
            internal double Distance;
        }
    }
}
