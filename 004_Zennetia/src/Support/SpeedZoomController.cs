/*
 * Picks a map zoom level from the current speed. Levels are kept sorted fastest first, and a
 * hysteresis band keeps a speed just under a level's threshold from flipping away from it.
 */
using System;

namespace Support {
	internal class SpeedZoomController : ZoomTableBase {
	
		private System.Collections.Generic.List<SpeedZoomController.ZoomLevel2> levels = new System.Collections.Generic.List<SpeedZoomController.ZoomLevel2>();
		internal double HysteresisLimit = 10;
		public SpeedZoomController() {
		}
		private void InsertLevel(SpeedZoomController.ZoomLevel2 level) {
			levels.Add(level);
			levels.Sort(delegate(SpeedZoomController.ZoomLevel2 first, SpeedZoomController.ZoomLevel2 second) {
				return second.Speed.CompareTo(first.Speed);
			});
			// Each level's speed minus HysteresisLimit must stay at or above the next slower
			// level's speed: with limit 10, levels 80 and 75 throw because 70 < 75.
			for (int i = 0; i < levels.Count - 1; i++) {
				if (ZoomOutSpeed(levels[i]) < levels[i + 1].Speed) {
					throw new Zennetia.SyraLor.Exceptions.ConfigurationException("Zoom out speed must be greater than NavigationManger.HysteresisLimit above the next lowest zoomout level.");
				}
			}
		}
		internal void AddLevel(int zoomPercent, double speed, System.TimeSpan duration) {
			SpeedZoomController.ZoomLevel2 level = new SpeedZoomController.ZoomLevel2();
			level.Zoom = zoomPercent / 100d;
			level.Duration = duration;
			level.Speed = speed;
			InsertLevel(level);
		}
		internal void ClearLevels() {
			levels.Clear();
		}
		private double ZoomOutSpeed(SpeedZoomController.ZoomLevel2 level) {
			return level.Speed - HysteresisLimit;
		}
		internal void SelectLevel(double speed) {
			ZoomTableBase.ZoomLevelBase selected = DefaultLevel;
			// Speeds of 5 or less always use DefaultLevel.
			if (speed > 5) {
				ZoomTableBase.ZoomLevelBase candidate = levels.Find(delegate(SpeedZoomController.ZoomLevel2 level) {
					return speed > level.Speed;
				});
				if (candidate == null) {
					candidate = DefaultLevel;
				}
				// Keeps the current level while speed sits inside its band: with levels 80 and 60
				// and limit 10, a speed of 75 stays on the 80 level, while 69 moves to the 60
				// level.
				if (CurrentLevel is SpeedZoomController.ZoomLevel2 && (object)candidate != (object)CurrentLevel && ZoomOutSpeed((SpeedZoomController.ZoomLevel2)CurrentLevel) < speed && ((SpeedZoomController.ZoomLevel2)CurrentLevel).Speed > speed) {
					selected = CurrentLevel;
				} else {
					selected = candidate;
				}
			}
			SetLevel(selected);
		}
		protected class ZoomLevel2 : ZoomTableBase.ZoomLevelBase {
			internal double Speed;
		}
	}
}
