using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;


namespace LanraVia.Navi
{
	/// <summary>
	/// Follows a GPS position along a planned track, keeps the shared NaviStatus up to date with
	/// the next maneuver, distances, times, zoom and speech text.
	/// </summary>
	public class DirectionsOnroad : IDirections
	{
		private Segment _track;
		private List<RouteWaypoint> _maneuvers;
		NaviStatus _status;
		bool _hasTime;

		RouteWaypoint _currentManeuver;

		float Q__Settings__assi_gpsonline__offroutemeter = 50f;


		public DirectionsOnroad(Segment track, List<RouteWaypoint> maneuvers, NaviStatus status)
		{
			_maneuvers = maneuvers;
			_track = track;

			// Distances and courses must be recalculated before times, since RecalcTimes is given
			// the maneuvers and works on the same track.
			_track.RecalcDistanceCourse();
			_track.RecalcTimes(_maneuvers);

			_status = status;
			_status.OffroadNavi = false;

			// The track has times only if its last point carries a positive cumulative time;
			// otherwise the destination time stays zero.
			_hasTime = _track[_track.Count - 1].TotalSeconds > 0;

			if (_maneuvers != null && _maneuvers.Count > 0)
			{
				// The last maneuver holds the cumulative totals, so it gives the route length and
				// duration.
				_status.TotalDistMeter = _maneuvers[_maneuvers.Count - 1].TotalMeters;
				_status.TotalSeconds = _maneuvers[_maneuvers.Count - 1].TotalSeconds;
			}
		}


		///<summary>
		/// Called whenever a new GPS position was received.
		///</summary>
		///<param name="newlocation">GPS position</param>
		public void NewLocation(Coordinate newlocation)
		{
			// NextCalc must run first: speech, zoom and texts all read the indices and distances
			// it sets.
			NextCalc(newlocation);
			newlocation.More.Pos = this._status.NextTrpIndex;


			// set voice output...
			if (!_status.DontTalk)
			{
				SetAnweisungSpeech((float)newlocation.Speed);
			}


			// Speed rounded to tens, e.g. 47 km/h gives 50 and 44 km/h gives 40.
			double step = Math.Round(newlocation.Speed / 10, 0) * 10;
			// Zoom is left alone when slow and already zoomed in to 15 or more, so a stopped car
			// keeps the user's zoom.
			if (step > 10 || _status.Autozoom < 15) 
			{
				// Close to a maneuver or at the route start the map zooms in tight regardless of
				// speed.
				if (_status.NextSeconds < 10 || _status.NextTrpIndex == 0)
				{
					_status.Autozoom = step < 50 ? 18 : 17;
				}
				else
				{
					_status.Autozoom =
						step < 30 ? 17 :
						step < 60 ? 16 :
						step < 110 ? 15 :
						step < 190 ? 14 : 13;
				}
			}
			if (_status.NextSeconds < 10)
			{
				if (_status.AutozoomAreaWidth == 0)
				{
					// The zoom area is fixed once per maneuver, at least 150 m wide, e.g. 60 m to
					// go gives 150 and 100 m gives 200.
					_status.AutozoomAreaWidth = Math.Max(_status.NextDistMeter * 2, 150);
					autozoommanoeverindex = _status.NextManeuverIndex;
				}
			}
			else if (newlocation.Speed > 5 && _status.NextManeuverIndex > autozoommanoeverindex
				|| _status.LostRoute)
			{
				_status.AutozoomAreaWidth = 0;
			}


			_status.Symbol = (eManeuver)_currentManeuver.Maneuver;
			_status.NextDirectionText = _currentManeuver.Info;

			_status.NextInfo1 = Units.ToStringSpeed(newlocation.Speed, false, false);
			_status.NextInfo2 = Units.ToStringDuration(_status.NextSeconds);
			_status.NextInfo3 = Units.ToStringDist(_status.NextDistMeter, false, true, false, false);

			
			// The destination distance is hidden when it is no greater than the next-maneuver
			// distance, i.e. the next maneuver is the destination.
			if (_status.DestDistMeter > _status.NextDistMeter)
			{
				_status.DestDistanceText = Units.ToStringDist(_status.DestDistMeter, false, true, false, false);
			}
			else
			{
				_status.DestDistanceText = string.Empty;
			}
			
			if (_status.DestSeconds > 0)
			{
				DateTime zieltime = DateTime.Now + TimeSpan.FromSeconds(_status.DestSeconds);
				_status.DestArrivalText = string.Format(AppResources.NaviTextArrival, Units.ToStringDuration(_status.DestSeconds), zieltime.ToString("HH:mm"));
			}
			else
			{
				_status.DestArrivalText = string.Empty;
			}

			_status.DestArrivalTextShort = Units.ToStringDist(_status.DestDistMeter, false, true, false, false) + " " + Units.ToStringDuration(_status.DestSeconds);

		}







		/// <summary>
		/// calculates next arrow on navi screen
		/// </summary>
		private void NextCalc(Coordinate mposcoo)
		{
			 bool isveryfirst = false;

			if (!_status.Arrived)
			{
				dist2track_nav(mposcoo, ref isveryfirst);
			}

			// The maneuver index is clipped so a track index past the last maneuver cannot index
			// out of the list.
			int nextmaneuver = _track.GetNextRwpIdx(_status.NextTrpIndex);
			HelperX.Clip(ref nextmaneuver, 0, _maneuvers.Count - 1);

			// Near the first track point navigation restarts from maneuver 0.
			if (isveryfirst)
			{
				// clear all hints:
				_status.Clear();

				_status.NextManeuverIndex = 0;
				_status.LastRwpPosPassed = 0;
				_currentManeuver = _maneuvers[0];

			}
			else if (_status.NextManeuverIndex != nextmaneuver || _currentManeuver == null)
			{
				if (_currentManeuver != null
					&& _currentManeuver.Pos > 0)
				{
					// Remembers where the maneuver just passed lay on the track before the hints
					// are cleared.
					_status.LastRwpPosPassed = _currentManeuver.Pos;
				}

				// clear all hints:
				_status.Clear();

				_status.NextManeuverIndex = nextmaneuver;
				_currentManeuver = _maneuvers[nextmaneuver];
			}



			// calculate remaining distance to next maneuver		
			// distance from prev trackpoint to current position:
			double step = Calculations.CalcDistanceMeter(new Coordinate(_track[_status.NextTrpIndex].Lat, _track[_status.NextTrpIndex].Lon), mposcoo);
			




			// Remaining meters = cumulative meters at the maneuver minus those at the matched
			// track point plus the gap from that point to the position, e.g. 1200 - 900 + 15 =
			// 315.
			_status.NextDistMeter = _currentManeuver.TotalMeters - _track[_status.NextTrpIndex].TotalMeters + step;

			_status.DestDistMeter = _status.TotalDistMeter - _track[_status.NextTrpIndex].TotalMeters + step;




			// calculate remaining time to next maneuver		

			if (mposcoo.Speed > 1 && _track[_status.NextTrpIndex].TotalMeters > 0)
				_status.NextSeconds = (int)(_status.NextDistMeter / (mposcoo.Speed / Units.MS2KMH));
			else
				_status.NextSeconds = 60;			// assume 1 min when not moving





			// calculate remaining time to destination
			if (_hasTime)
			{
				_status.DestSeconds = _status.TotalSeconds - _track[_status.NextTrpIndex].TotalSeconds;
				try
				{
					// Only a range check: TimeSpan.FromSeconds throws on values it cannot hold,
					// which are then treated as no time.
					TimeSpan.FromSeconds(_status.DestSeconds);
				}
				catch (Exception)
				{
					_status.DestSeconds = 0;
				}
			}
			else
			{
				_status.DestSeconds = 0;
			}



			// Arrived?

         // Letzter RWP ist immer eine 3 - wenn Ziel weniger als 100m entfernt -> arrived!
			if (_currentManeuver.Maneuver == (int)eManeuver.Destination
					&& _status.DestDistMeter < 100)
			{
				_status.Arrived = true;
				// für false muss neue Tour gestartet werden...

			}
		} // NextCalc









		void dist2track_nav(Coordinate curpos, ref bool isveryfirst)
		{
			// The search starts from the previous match, one point back and ten ahead, and widens
			// to the whole track only if no point there is within the off-route distance.
			int max = _track.Count - 1;

			// Note: nextidx may be far off...
			// so assume it is close...
			int idxmin = _status.NextTrpIndex - 1;
			HelperX.Clip(ref idxmin, 0, max);

			int idxmax = idxmin + 10;
			HelperX.Clip(ref idxmax, 0, max);



			int m;
			int nearest;
			bool isclosertotrack;

			double d;
			double dmin;
			double dsum;


			while (true)
			{
				nearest = -1;
				// Note: NextTrpIndex may be pointing to a node far off...
				// so assume we are pretty close to nextIdx...
				isclosertotrack = false;
				dmin = double.MaxValue;


				// Find closest trackpoint to curpos
				dsum = 0;
				for (m = idxmin; m <= idxmax; m++)
				{
					dsum = Calculations.CalcDistanceMeter(new Coordinate(_track[m].Lat, _track[m].Lon), curpos);
					if (dsum < dmin)
					{
						dmin = dsum;
						nearest = m;
					}

					if (dsum < Q__Settings__assi_gpsonline__offroutemeter)
					{
						isclosertotrack = true;
					}

					// Once on track, stops scanning at points more than 2 km away to avoid
					// matching a far later part of the route.
					if (isclosertotrack && dsum > 2000)
					{
						// DEBUG oder Error - ich sollte nicht so weit auf der Linie vor sein!
						break;
					}
				}

				if (isclosertotrack)
					break;

				// If the window already reached the end, a full rescan would repeat it, so the
				// loop ends.
				if (idxmax >= max)
					break;

				idxmin = 0;
				idxmax = max;

			} // while(true)
			
			
			if (isclosertotrack && nearest == 0) {
				_status.NextTrpIndex = 0;
				_status.NeedStartZoom = true;
				_status.TrpPointsToGo = _track.Count;

				isveryfirst = true;
				return;
			}
			


			// from calcdf_track - find track segment:

			// find nearest line between 2 trackpoints

			// Note: nextidx may be far off...
			// so assume it is close...
			
			// actually, I don't know WHICH curropoint is before and WHICH one is behind
			// does the trkindx point to the curr pt or to the previous pt?
			int idx0 = Math.Min(nearest, _status.NextTrpIndex) - 2;
			if (idx0 < 1) idx0 = 1;			// always accepted to be before the actually nextidx

			int idx1 = Math.Max(nearest, _status.NextTrpIndex) + 2;
			if (idx1 > max) idx1 = max;		// always accepted to be behind the actually nextidx

			if (idx0 == idx1)
			{
				// ok, lets give up - we are past last point or too far off..
				_status.LostRoute = true;
				return;
			}


			int iret2;
			int iret;
			int bestindex = -1;
			dmin = double.MaxValue;
			Coordinate schnittp = null;


			for (m = idx0; m <= idx1; m++)
			{
				iret = 0;
				d = Calculations.CalcDistancePointLine(_track[m - 1].Coordinate, _track[m].Coordinate, curpos, ref iret, ref schnittp);
				// Only segments whose perpendicular foot lies on the segment (iret 0) qualify;
				// otherwise the nearest point is used below.
				if (iret == 0 && d < dmin)
				{
					bestindex = m;
					dmin = d;
				}
			} // for m


			if (dmin == double.MaxValue)
			{
				// no point between the future points matched the schnittpunkt criterion!
				// so take neares point...
				for (iret2 = idx0; iret2 <= idx1; iret2++)
				{
					d = Calculations.CalcDistanceMeter(_track[iret2].Coordinate, curpos);
					if (d < dmin)
					{
						bestindex = iret2;
						dmin = d;
					}
				} // for m
			}


			// Beyond the off-route distance the route counts as lost; LostRoute only reports true
			// after two such fixes in a row.
			if (bestindex == -1 || dmin > Q__Settings__assi_gpsonline__offroutemeter)
			{
				_status.LostBackCourse = Calculations.CalcCourse(curpos, schnittp);
				_status.LostBackDist = dmin;
				_status.LostRoute = true;
				return;
			}
			else
			{
				_status.LostRoute = false;
			}

			_status.NextTrpIndex = bestindex;
			_status.TrpPointsToGo = _track.Count - _status.NextTrpIndex;

			Trackpoint tp = _track[_status.NextTrpIndex] as Trackpoint;
			tp.Passed = true;


			double dotprod = Calculations.CalcAngleBetween(_track[_status.NextTrpIndex].Course, curpos.Course);
			// Driving against the track course by more than 170 degrees while moving over 3 km/h
			// counts as wrong direction.
			if (dotprod > 170 && curpos.Speed > 3)
			{
				_status.navi_wrongdirection = true;
			}
			else
			{
				_status.navi_wrongdirection = false;
			}

		} // dist2track_nav





		/// <summary>
		/// calculates the text to speak in AnweisungSprachausgabe task...
		/// </summary>
		void SetAnweisungSpeech(float speed_kmh)
		{
			string speech = "";
			bool speak = false;
			double factor = 1;
			// Each hint level has a bs_ flag so it is spoken once per maneuver; SayitNow forces a
			// repeat. Clear resets the flags when the maneuver changes.
			double restsekunden = _status.NextSeconds * factor;
			double restmeter = _status.NextDistMeter;


			if (_currentManeuver != null)
			{
				// Maneuver 1 is treated as the route start.
				if (_currentManeuver.Maneuver == (int)eManeuver.Start)
				{
					// assume start point of route
					speech = _currentManeuver.Info;
					speak = true;
				}
				else if (_status.Arrived)
				{
					speech = _currentManeuver.Info;
					speak = true;
				}
				else if (_status.LostRoute)
				{
					//  on (every) gps missed
					speak = !_status.bs_offroute || _status.SayitNow;
					_status.bs_offroute = true;
					_status.bs_wrongdirection = true;
				}
				else if (_status.navi_wrongdirection)
				{
					// on (every) gps missed
					speech = AppResources.NaviMessWrongDirection;
					speak = !_status.bs_wrongdirection || _status.SayitNow;
					_status.bs_wrongdirection = true;
				}
				else if (restsekunden < 4 || restmeter < 50)
				{
					// now
					speech = AppResources.VoiceNow + " " + _currentManeuver.Info;
					speak = !_status.bs_jetzt || _status.SayitNow;
					_status.bs_jetzt = true;

					if (!_status.bs_closetodest
						&& _status.NextManeuverIndex == _maneuvers.Count - 1)
					{
						// last maneuver, arrive
						_status.bs_closetodest = true;
					}
				}
				else if (restsekunden < 15)
				{
					speech = "In " + Units.ToStringDistSpeech(_status.NextDistMeter, false) + " " + _currentManeuver.Info;
					speak = !_status.bs_100 || _status.SayitNow;
					_status.bs_100 = true;

					if (!_status.bs_closetodest
						&& _status.NextManeuverIndex == _maneuvers.Count - 1)
					{
						// last maneuver, arrive
						_status.bs_closetodest = true;
					}
				}
				else if (restsekunden < 60 && speed_kmh > 100)
				{
					speech = "In " + Units.ToStringDistSpeech(_status.NextDistMeter, false) + " " + _currentManeuver.Info;
					speak = !_status.bs_2000 || _status.SayitNow;
					_status.bs_2000 = true;
				}
				else if (_status.SayitNow)
				{
					speech = "In " + Units.ToStringDistSpeech(_status.NextDistMeter, false) + " " + _currentManeuver.Info;
					speak = true;
				}
			}


			if (speak && !string.IsNullOrEmpty(speech))
			{
				string repl = null;

				repl = "\\";
				// Slashes in road names are spoken as pauses rather than read out.
				if (speech.Contains(repl))
					speech = speech.Replace(repl, " ");
				repl = "/";
				if (speech.Contains(repl))
					speech = speech.Replace(repl, " ");

				_status.Blabla = Translate(speech);
			}
		} // SetAnweisungSpeech


		string[] _translate;
		

		/// <summary>
		/// Expands road abbreviations using the pipe-separated TextRoads resource, which needs at
		/// least four entries.
		/// </summary>
		string Translate(string bla)
		{
			if (_translate == null)
			{
				_translate = AppResources.TextRoads.Split('|');
			}

			// A trailing space lets an abbreviation at the very end match the space-bounded
			// patterns.
			bla += " ";
			bla = Regex.Replace(bla, " rd ", " " + _translate[0] + " ", RegexOptions.IgnoreCase);
			bla = Regex.Replace(bla, " st ", " " + _translate[1] + " ", RegexOptions.IgnoreCase);
			bla = Regex.Replace(bla, " av ", " " + _translate[2] + " ", RegexOptions.IgnoreCase);
			bla = Regex.Replace(bla, " dr ", " " + _translate[3] + " ", RegexOptions.IgnoreCase);

			if (Regex.IsMatch(bla, ".*?Kreisverkehr.*?Ausfahrt \\d\\."))
			{
				// Moves the word Ausfahrt after its number in roundabout instructions.
				bla = bla.Replace("Ausfahrt ", " ") + " Ausfahrt";
			}

			return bla;
		}


		private int autozoommanoeverindex;
	}
}
