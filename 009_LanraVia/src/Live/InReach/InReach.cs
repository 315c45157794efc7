/*
 * Fetches a KML position feed for a MapShare id and turns the name/value fields of its placemarks
 * into waypoints, track segments and labels. Each public entry point resolves a comma-separated
 * key into an InReachSource. It then calls ReadData for the newest placemark or ReadDatas for all
 * placemarks since a date, and maps the fields through RecordToTrp, RecordToWp or
 * UpdateWpFromRecord. Parsed sources are cached per key in _allSources so that their LastCheck
 * time persists, which ReadData uses to skip requests made within 120 seconds of the previous one.
 */
using static LanraVia.HelperWeb;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Live.InReach.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Live.InReach
{
	public class InReach : ILiveLocation
	{
		/// <summary>
		/// Parses a three-field key whose first field equals the InReach enum name, or a two-field
		/// key of password then MapShare id; e.g. "a,b" gives Password "a" and MapshareId "b",
		/// while any other shape leaves Valid false.
		/// </summary>
		private class InReachSource
		{
			// InReach,password,mapshareid or password,mapshareid

			internal InReachSource(string key)
			{
				string[] ss = key.Split(',');
				if (ss.Length == 3)
				{
					if (ss[0] == eLiveLocationServer.InReach.ToString())
					{
						MapshareId = ss[2];
						Password = ss[1];
						Valid = true;
						return;
					}
				}
				if (ss.Length == 2)
				{
					MapshareId = ss[1];
					Password = ss[0];
					Valid = true;
					return;
				}
				Valid = false;
			}

			internal bool Valid;
			internal string MapshareId;
			internal string Password;

			/// <summary>
			/// Starts at DateTime.MinValue, so the first ReadData call for a source never waits.
			/// </summary>
			internal DateTime LastCheck;

			/// <summary>
			/// Always rebuilds the three-field form, so a two-field key becomes the
			/// InReach-prefixed key that RecordToWp stores on new waypoints.
			/// </summary>
			internal string Source
			{
				get { return eLiveLocationServer.InReach.ToString() + "," + Password + "," + MapshareId; }
			}
		}

		private Dictionary<string, InReachSource> _allSources = new Dictionary<string,InReachSource>();
		/// <summary>
		/// Cached by exact key text, so a two-field key and its three-field equivalent get separate
		/// entries and separate throttle timers; invalid keys are cached as well.
		/// </summary>
		private InReachSource GetInReachSource(string key)
		{
			if (!_allSources.ContainsKey(key))
			{
				_allSources.Add(key, new InReachSource(key));
			}
			return _allSources[key];
		}

		public async Task DownloadTrack(WaypointEx wpex, TrackEx desttrack, DateTime fromdate, ReportProgressDelegate reportprogress)
		{
			Waypoint wp = wpex.Mark as Waypoint;
			InReachSource conn = GetInReachSource(wp.Source);

			Segment newSeg = new Segment();
			// ReadDatas returns null on any download or parse failure, in which case no segment is
			// added and statistics are left unchanged.
			List<kmlDocumentFolderPlacemarkData[]> list = await ReadDatas(fromdate, conn, reportprogress);

			if (list != null)
			{
				foreach (kmlDocumentFolderPlacemarkData[] d in list)
				{
					Trackpoint trp = RecordToTrp(d);
					if (trp != null)
						newSeg.Add(trp);
				}

				// The whole download becomes one new segment appended to the track, and the totals
				// are recalculated only after it is in place.
				desttrack.Track.Add(newSeg);
				desttrack.UpdaeStatistik(); // werte wie TotalTime jetzt neu bestimmen
			}
		}

		public async Task<bool> UpdateWaypoint(WaypointEx wpex, ReportProgressDelegate reportprogress)
		{
			try
			{
				reportprogress?.Invoke("Updating InReach " + wpex.Mark.Name, eReportStatus.Busy, 0);
				Waypoint wp = wpex.Mark as Waypoint;
				InReachSource conn = GetInReachSource(wp.Source);

				// A default DateTime has year 1, so ReadData sends no d1 filter; a null result
				// from throttling or an error makes UpdateWpFromRecord return false without
				// touching the waypoint.
				var data = await ReadData(new DateTime(), conn, reportprogress);

				return UpdateWpFromRecord(wp, data);
			}
			catch (Exception ex)
			{
				reportprogress?.Invoke(HelperX.CreateExeptionMessage(ex, false), eReportStatus.Error, 0);
				return false;
			}
		}

		public async Task<List<Waypoint>> GetAllShared(string key, ReportProgressDelegate reportprogress)
		{
			List<Waypoint> wps = new List<Waypoint>();

			// Uses a fresh InReachSource instead of the cache, so the throttle does not apply
			// here; the list holds at most one waypoint, the latest placemark, with category 0.
			InReachSource conn = new InReachSource(key);
			if (!conn.Valid)
			{
				reportprogress?.Invoke("Username, password wrong syntax", eReportStatus.Error, 0);
			}
			else
			{
				var data = await ReadData(new DateTime(), conn, reportprogress);
				Waypoint wp = RecordToWp(data, key, 0);
				if (wp != null)
					wps.Add(wp);
			}

			return wps;
		}

		public string GetLabel(Waypoint wp)
		{
			string s = wp.Name + " " + Units.ToStringAge(wp.Datetime);

			// Tag holds the raw field array only after UpdateWpFromRecord has run, so a waypoint
			// without it gets no emergency suffix.
			kmlDocumentFolderPlacemarkData[] data = wp.Tag as kmlDocumentFolderPlacemarkData[];
			if (data != null)
			{
				var emergency = data.First(e => e.name == "In Emergency");
				if (emergency?.value == "True")
					s += " EMERGENCY";
			}

			return s;
		}

		private async Task<List<kmlDocumentFolderPlacemarkData[]>> ReadDatas(DateTime fromdate, InReachSource conn, ReportProgressDelegate reportprogress)
		{
			try
			{
				reportprogress?.Invoke("", eReportStatus.Busy, 0);

				// The "u" format yields "yyyy-MM-dd HH:mm:ssZ"; replacing the space gives the ISO
				// form with a T separator.
				string d1 = fromdate.ToString("u").Replace(" ", "T");
				string url = Uri.EscapeUriString(string.Format(AppSettings.UrlInReach + "/feed/Share/{0}?d1=" + d1, conn.MapshareId));

				// Get the XML
				string creds = "user:" + conn.Password;
				DownloadResult res = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text, creds);

				if (res.IsOk)
				{
					kml gpx = HelperX.DeserialiseXmlString<kml>(res.ResultAsString, out Exception ex);
					if (gpx == null) throw new Exception("Error: no kml returned.");

					// Only placemarks carrying ExtendedData are kept; a missing Folder or
					// Placemark yields a null list, which DownloadTrack treats like a failure.
					var k = gpx.Document.Folder?.Placemark?.Where(pm => pm.ExtendedData != null);
					var l = k?.Select(pm => pm.ExtendedData).ToList();

					reportprogress?.Invoke("", eReportStatus.Done, 0);
					return l;
				}
				else
				{
					reportprogress?.Invoke(res.ErrorMessage, eReportStatus.Error, 0);
					return null;
				}
			}
			catch (Exception e)
			{
				reportprogress?.Invoke(e.Message, eReportStatus.Error, 0);
				return null;
			}
		}

		private async Task<kmlDocumentFolderPlacemarkData[]> ReadData(DateTime fromdate, InReachSource conn, ReportProgressDelegate reportprogress)
		{
			try
			{
				int SEC = 120;
				// E.g. 45 seconds after the last check this reports "75 sec till next check" and
				// returns null.
				if ((DateTime.UtcNow - conn.LastCheck).TotalSeconds < SEC)
				{
					reportprogress?.Invoke(string.Format("{0} sec till next check", (SEC - (DateTime.UtcNow - conn.LastCheck).TotalSeconds).ToString("0")), eReportStatus.DoneClear, 0);
					return null;
				}
				// Set before the download, so a failed request also starts the 120-second wait.
				conn.LastCheck = DateTime.UtcNow;

				string url;
				// Separates real start dates from the default DateTime that UpdateWaypoint and
				// GetAllShared pass.
				if (fromdate.Year > 2010)
				{
					string d1 = fromdate.ToString("u").Replace(" ", "T");
					url = Uri.EscapeUriString(string.Format(AppSettings.UrlInReach + "/feed/Share/{0}?d1=" + d1, conn.MapshareId));
				}
				else
					url = Uri.EscapeUriString(string.Format(AppSettings.UrlInReach + "/feed/Share/{0}", conn.MapshareId));

				// Get the XML
				string creds = "user:" + conn.Password;
				DownloadResult res = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text, creds);

				if (res.IsOk)
				{
					kml gpx = HelperX.DeserialiseXmlString<kml>(res.ResultAsString, out Exception ex);
					if (gpx == null) throw new Exception("Error: no kml returned.");

					var k = gpx.Document.Folder?.Placemark?.Where(pm => pm.ExtendedData != null);
					// When several placemarks qualify, the last one is treated as the current
					// position.
					var data = k?.Last().ExtendedData;  // get last mark if there are more

					reportprogress?.Invoke("", eReportStatus.Done, 0);
					return data;
				}
				else
				{
					reportprogress?.Invoke(res.ErrorMessage + " " + res.ResultAsString, eReportStatus.Error, 0);
					return null;
				}
			}
			catch (Exception e)
			{
				reportprogress?.Invoke(e.Message, eReportStatus.Error, 0);
				return null;
			}
		}

		/// <summary>
		/// Looks up each field by its name; the time goes through ParseTime, the numbers through
		/// Units.StringToDouble and the text through GetInfo.
		/// </summary>
		private Trackpoint RecordToTrp(kmlDocumentFolderPlacemarkData[] data)
		{
			if (data == null)
				return null;

			// Time UTC
			// Latitude
			// Longitude
			// Elevation
			// Velocity

			DateTime datetime = ParseTime(data.First(e => e.name == "Time UTC")?.value);

			Trackpoint trp = new Trackpoint()
			{
				Info = GetInfo(data),
				Lat = Units.StringToDouble(data.First(e => e.name == "Latitude")?.value),
				Lon = Units.StringToDouble(data.First(e => e.name == "Longitude")?.value),
				Alt = Units.StringToDouble(data.First(e => e.name == "Elevation")?.value),
				Speed = Units.StringToDouble(data.First(e => e.name == "Velocity")?.value),
				Course = Units.StringToDouble(data.First(e => e.name == "Course")?.value),
				Datetime = datetime
			};

			return trp;
		}

		private Waypoint RecordToWp(kmlDocumentFolderPlacemarkData[] data, string key, int idcat)
		{
			if (data == null)
				return null;

			Waypoint wp = new Waypoint()
			{
				IdCat = idcat,
				Flags = 6,
				Symbol = GarminSymbols.g16a_arrow2.ToString(),
				Source = GetInReachSource(key).Source,
				Color1 = HelperX.Argb2Color(255, 255, 0, 0),
			};

			UpdateWpFromRecord(wp, data);
			return wp;
		}

		private bool UpdateWpFromRecord(Waypoint existing_wp, kmlDocumentFolderPlacemarkData[] data)
		{
			if (data == null)
				return false;

			DateTime datetime = ParseTime(data.First(e => e.name == "Time UTC")?.value);

			// An unchanged timestamp means no new fix, so nothing is overwritten and false reaches
			// UpdateWaypoint's caller.
			if (datetime != existing_wp.Datetime)
			{
				var mapdisplayname = data.First(e => e.name == "Map Display Name")?.value;
				var name = data.First(e => e.name == "Name")?.value;
				// Prefers the map display name and falls back to the device name.
				existing_wp.Name = (!string.IsNullOrEmpty(mapdisplayname) ? mapdisplayname : name).Trim();
				existing_wp.Info = GetInfo(data);
				existing_wp.Lat = Units.StringToDouble(data.First(e => e.name == "Latitude")?.value);
				existing_wp.Lon = Units.StringToDouble(data.First(e => e.name == "Longitude")?.value);
				existing_wp.Alt = Units.StringToDouble(data.First(e => e.name == "Elevation")?.value);
				existing_wp.Speed = Units.StringToDouble(data.First(e => e.name == "Velocity")?.value);
				existing_wp.Course = Units.StringToDouble(data.First(e => e.name == "Course")?.value);
				existing_wp.Datetime = datetime;
				existing_wp.Tag = data;  // for emergency info
				return true;
			}

			return false;
		}

		/// <summary>
		/// Any parse error leaves the default DateTime, because the exception is swallowed.
		/// </summary>
		private DateTime ParseTime(string timestring)
		{
			DateTime result = new DateTime();

			try
			{
				if (!string.IsNullOrEmpty(timestring))
				{
					// MM/dd/yyyy hh:mm:ss AM/PM
					string[] parts = timestring.Split(' ');
					string d = parts[0];
					string t = parts[1];
					// A third part containing "p" in any case marks PM.
					int addhours = Extensions.ContainsCaseInvariant(parts[2], "p") ? 12 : 0;

					string[] da = d.Split('/');
					string[] ta = t.Split(':');
					int h = Convert.ToInt32(ta[0]) + addhours;
					// Examples: "12:05:00 AM" gives 12, reset to 0; "12:30:00 PM" gives 24, reset
					// to 12; "3:00:00 PM" gives 15.
					if (h == 12 && addhours == 0)
						h = 0;
					if (h == 24 && addhours == 12)
						h = 12;
					if (h >= 24)
						h -= 24;

					// The date parts are month/day/year, so index 2 is the year, 0 the month and 1
					// the day.
					result = new DateTime(Convert.ToInt32(da[2]), Convert.ToInt32(da[0]), Convert.ToInt32(da[1]), h, Convert.ToInt32(ta[1]), Convert.ToInt32(ta[2]));
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		private string GetInfo(kmlDocumentFolderPlacemarkData[] data)
		{
			var emergency = data.First(e => e.name == "In Emergency")?.value;
			var message = data.First(e => e.name == "Text")?.value;
			var eventt = data.First(e => e.name == "Event")?.value;
			// E.g. emergency "True", event "Msg" and text "Hi" give "EMERGENCY Msg Hi"; with no
			// emergency and empty text, Trim reduces the result to "Msg".
			string s = (emergency == "True" ? "EMERGENCY " : "") + eventt + " " + message;
			return s.Trim();
		}
	}
}
