/*
 * Plans routes through the Google Directions XML service and turns the answer into a navigation
 * track and turn-by-turn waypoints. CalcRoute or CalcRouteAsync resets all cached results, keeps
 * only the station waypoints, and for 2 to 23 stations builds a request URL, then deserializes the
 * XML into DirectionsResponse. ResultTrack and ResultDirectons are built lazily from that response
 * and cached until the next calculation. ProcessNewLocation and NewLocation then wrap both in a
 * DirectionsOnroad that shares _status. Each public step reports through the shared NaviStatus:
 * returned, passed to a callback, or sent via StatusAction.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace LanraVia.Navi
{
  public class NaviGoogle : INavi, IDisposable
  {
    #region INavi

    /// <summary>
    /// Callback that CalcRoute and DoCalcRoute use to report each status change; CalcRoute calls it
    /// without a null check, so it must be set before CalcRoute is used.
    /// </summary>
    public Action<NaviStatus> StatusAction { get; set; }
    public NaviStatus Status { get { return _status; } }

    public OptionFlags Engine
    {
      get
      {
        return OptionFlags.EngineOnroadGoogle;
      }
    }

    #endregion INavi

    /// <summary>
    /// Wraps an already computed route instead of querying Google: the given waypoints go through
    /// the ResultDirectons setter and the track is copied from route.Navitrack. With no Navitrack,
    /// the status stays not OK and nothing is cached.
    /// </summary>
    public NaviGoogle(Route route, List<RouteWaypoint> rwps)
    {
      if (route != null && route.Navitrack != null)
      {
        this._status.ResultOk = true;
        this._status.ResultSummary = route.Summary;
        this.ResultDirectons = rwps;
        this._resultTrack = new Segment(route.Navitrack);
      }
    }

    public List<Profile> GetSupportedProfiles()
    {
      return new List<Profile>
      {
        new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleFastest),
        new Profile(Engine| OptionFlags.VehicleWalking),
        new Profile(Engine | OptionFlags.VehicleBicycle)
      };
    }

    /// <summary>
    /// The profile argument is not consulted; avoiding traffic is offered only when
    /// PlatformDependant.IsAdminTesting is set, and it maps to departure_time=now in DoCalcRoute.
    /// </summary>
    public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
    {
      if (PlatformDependant.IsAdminTesting)
        return new List<MoreOptionFlags>
        {
          MoreOptionFlags.OptionAvoidFerries,
          MoreOptionFlags.OptionAvoidToll,
          MoreOptionFlags.OptionAvoidHighway,
          MoreOptionFlags.OptionAvoidTraffic
        };

      return new List<MoreOptionFlags>
      {
        MoreOptionFlags.OptionAvoidFerries,
        MoreOptionFlags.OptionAvoidToll,
        MoreOptionFlags.OptionAvoidHighway
      };
    }

    /// <summary>
    /// Shared result state. Each calculation replaces this object rather than resetting it, so a
    /// DirectionsOnroad built earlier keeps its old instance; that is why _directions is cleared
    /// alongside it.
    /// </summary>
    NaviStatus _status = new NaviStatus();

    DirectionsResponse _googleResult;
    /// <summary>
    /// Stations of the last calculation; ResultDirectons maps legs onto them by index, so leg n
    /// starts at station n.
    /// </summary>
    List<RouteWaypoint> _stations;
    List<RouteWaypoint> _resultDirectons;
    Segment _resultTrack;
    IDirections _directions;

    /// <summary>
    /// Only after a successful calculation, the first call creates DirectionsOnroad from the lazily
    /// built ResultTrack and ResultDirectons. Later calls reuse it until a new calculation clears
    /// _directions. When ResultOk is false, the status comes back unchanged.
    /// </summary>
    public NaviStatus ProcessNewLocation(Coordinate newlocation)
    {
      if (_status.ResultOk)
      {
        if (_directions == null)
          _directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
        _directions.NewLocation(newlocation);
      }
      return _status;
    }
    /// <summary>
    /// Same flow as ProcessNewLocation, but the status goes to the callback, which is invoked even
    /// when no route exists.
    /// </summary>
    public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
    {
      if (_status.ResultOk)
      {
        if (_directions == null)
          _directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
        _directions.NewLocation(newlocation);
      }
      locationaction.Invoke(_status);
    }

    /// <summary>
    /// All cached results are dropped first, so the lazy getters rebuild from the new response.
    /// Zero stations and one station both count as success without any request; more than 23 leaves
    /// ResultOk false with a message. With QuickCalc, NaviOffroad fills status, directions and
    /// track through the ref arguments instead of Google.
    /// </summary>
    public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
    {
      this._resultDirectons = null;
      this._resultTrack = null;
      this._directions = null;

      this._googleResult = null;

      this._status = new NaviStatus() { ResultOk = false };

      this._stations = rwps.JustStations();

      int MaxWp = 23;
      if (_stations.Count == 0)
      {
        this._status.ResultSummary = AppResources.TextEmpty;
        this._status.ResultOk = true;
      }
      else if (_stations.Count == 1)
      {
        _status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
        _status.ResultOk = true;
        _status.CountPoints = 1;
      }
      else if (_stations.Count <= MaxWp)
      {
        _status.IsBusy = true;
        progress(String.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Google"), eReportStatus.Busy, 0);
        if (profile.QuickCalc)
        {
          NaviOffroad.QuickCalc(rwps, profile, progress, ref _status, ref _resultDirectons, ref _resultTrack);
        }
        else
        {
          await DoCalcRoute(_stations, profile);
        }
      }
      else
      {
        this._status.ResultSummary = String.Format("not more then {0} stations.", MaxWp);
      }

      return _status;
    }

    /// <summary>
    /// Same branching as CalcRouteAsync, but each branch reports through StatusAction. In the
    /// Google branch, DoCalcRoute is started without awaiting, so this method returns after the
    /// busy notice; the final status arrives later from DoCalcRoute's finally block.
    /// </summary>
    public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
    {
      this._resultDirectons = null;
      this._resultTrack = null;
      this._directions = null;

      this._googleResult = null;

      this._status = new NaviStatus() { ResultOk = false };

      this._stations = rwps.JustStations();

      int MaxWp = 23;
      if (_stations.Count == 0)
      {
        this._status.ResultSummary = AppResources.TextEmpty;
        this._status.ResultOk = true;
        StatusAction.Invoke(_status);
      }
      else if (_stations.Count == 1)
      {
        _status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
        _status.ResultOk = true;
        _status.CountPoints = 1;
        StatusAction.Invoke(_status);
      }
      else if (_stations.Count <= MaxWp)
      {
        _status.IsBusy = true;
        _status.ResultSummary = String.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Google");
        StatusAction.Invoke(_status);
        DoCalcRoute(_stations, profile);
      }
      else
      {
        this._status.ResultSummary = String.Format("not more then {0} stations.", MaxWp);
        StatusAction.Invoke(_status);
      }
    }

    /// <summary>
    /// Fills the URL template by string replacement, downloads the XML and deserializes it. Either
    /// the route summary or the service's status or download error goes into _status. The early
    /// return still runs the finally block, so IsBusy is cleared and StatusAction fires on every
    /// path, including exceptions.
    /// </summary>
    async Task DoCalcRoute(List<RouteWaypoint> rwps, Profile profile)
    {
      try
      {
        string url = AppSettings.UrlGoogleApis + "/maps/api/directions/xml?origin=%lat1,%lon1&destination=%lat2,%lon2&%waypoints&%mode&%avoid&%more&language=%lang&key=YOUR_API_KEY";
        url = url.Replace("%lang", AppResources.ResourceLanguage);

        // First and last stations become origin and destination; only those in between go into the
        // waypoints parameter.
        int imax = (rwps.Count) - 1;
        url = url.Replace("%lat1", rwps[0].Lat.FormatDouble5US());
        url = url.Replace("%lon1", rwps[0].Lon.FormatDouble5US());
        url = url.Replace("%lat2", rwps[imax].Lat.FormatDouble5US());
        url = url.Replace("%lon2", rwps[imax].Lon.FormatDouble5US());

        // Walking is tested first, so a profile carrying both walking and car flags requests
        // walking. With no vehicle flag, the placeholder collapses to a bare '&'.
        if (profile.HasFlag(OptionFlags.VehicleWalking))
          url = url.Replace("%mode&", "mode=walking&");
        else if (profile.HasFlag(OptionFlags.VehicleCar))
          url = url.Replace("%mode&", "mode=driving&");
        else if (profile.HasFlag(OptionFlags.VehicleBicycle))
          url = url.Replace("%mode&", "mode=bicycling&");
        else
          url = url.Replace("%mode&", "&");

        // Avoid names are added in a fixed order with '|' separators; for example, toll plus
        // highway gives "avoid=tolls|highways&". With no avoid option, the placeholder is removed
        // entirely.
        string s = "";
        if (profile.HasOption(MoreOptionFlags.OptionAvoidToll))
          HelperX.AddToString(ref s, "|", "tolls");
        if (profile.HasOption(MoreOptionFlags.OptionAvoidFerries))
          HelperX.AddToString(ref s, "|", "ferries");
        if (profile.HasOption(MoreOptionFlags.OptionAvoidHighway))
          HelperX.AddToString(ref s, "|", "highways");
        if (s != "")
          s = "avoid=" + s + "&";
        url = url.Replace("%avoid&", s);

        string s1 = "";
        if (profile.HasOption(MoreOptionFlags.OptionAvoidTraffic))
          s1 = s1 + "departure_time=now&";
        url = url.Replace("%more&", s1);

        // With 4 stations, imax is 3 and i runs over 1 and 2, giving
        // "&waypoints=lat1,lon1|lat2,lon2". With exactly 2 stations, wayp stays empty and
        // "&%waypoints" is simply erased.
        string wayp = "";
        for (int i = 1; i <= imax - 1; i++)
        {
          string wp = rwps[i].Lat.FormatDouble5US() + "," + rwps[i].Lon.FormatDouble5US();
          if (String.IsNullOrEmpty(wayp))
            wayp = "&waypoints=" + wp;
          else
            wayp = wayp + "|" + wp;
        }
        url = url.Replace("&%waypoints", wayp);

        HelperWeb.DownloadResult r = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);

        if (r.IsOk)
        {
          XmlSerializer ser = new XmlSerializer(typeof(DirectionsResponse));
          System.IO.StringReader reader = new System.IO.StringReader(r.ResultAsString);
          _googleResult = (DirectionsResponse)ser.Deserialize(reader);
          // A parsed response is only a success when its status element reads "OK". Any other
          // status text becomes the summary, and ResultOk stays false.
          if (_googleResult.status == "OK")
          {
            this._status.ResultOk = true;
            this._status.ResultSummary = Summary;
          }
          else
          {
            this._status.ResultSummary = _googleResult.status;
          }
        }
        else
        {
          this._status.ResultSummary = r.ErrorMessage;
        }

        return;
      }
      catch (Exception ex)
      {
        _status.Error = ex;
      }
      finally
      {
        _status.IsBusy = false;
        StatusAction?.Invoke(_status);
      }
    }

    #region Resultate

    /// <summary>
    /// Reading this getter also writes length, duration and point count into _status, so
    /// DoCalcRoute relies on it as a side effect. Leg durations prefer duration_in_traffic when the
    /// response has it. The station count is legs + 1; for example, 3 legs means 4 stations.
    /// </summary>
    string Summary
    {
      get
      {
        _status.LengthMeters = _googleResult.routes[0].legs.Sum(l => l.distance.meter);
        _status.DurationSeconds = _googleResult.routes[0].legs.Sum(l => l.duration_in_traffic == null ? l.duration.seconds : l.duration_in_traffic.seconds);
        _status.CountPoints = _googleResult.routes[0].legs.Sum(l => l.steps.Length);
        return string.Format(AppResources.TextRouteSummary + " ({3})",
          Units.ToStringDist(_status.LengthMeters),
          Units.ToStringDuration(TimeSpan.FromSeconds(_status.DurationSeconds)),
          _googleResult.routes[0].legs.Length + 1, _status.CountPoints);
      }
    }

    /// <summary>
    /// Decodes every step's polyline of the first route into one Segment. Each point gets the
    /// step's average speed, the course from the previous kept point, and running totals. Time is
    /// spread by distance share: 100 m of a 500 m step lasting 50 s adds 10 s. Points within 1 m of
    /// the last kept point are not added.
    /// </summary>
    public Segment ResultTrack
    {
      get
      {
        if (_resultTrack == null)
        {
          if (_googleResult?.routes != null)
          {
            _resultTrack = new Segment();
            StringBuilder temp = new StringBuilder();
            double speed = 0;
            double course = 0;
            double totalm = 0;
            TimeSpan totalt = new TimeSpan();

            IMarkPoint lp = null;
            foreach (gmLeg leg in _googleResult.routes[0].legs)
            {
              foreach (gmStep step in leg.steps)
              {
                // A step with zero duration keeps the speed of the previous step, and zero step
                // distance skips the time share, avoiding a division by zero.
                if (step.duration.seconds > 0)
                  speed = ((double)step.distance.meter / step.duration.seconds) * Units.MS2KMH;
                temp.Append(step.polyline.points + "\n");
                foreach (IMarkPoint markpoint in GooglePoly.DecodePolyline(step.polyline.points))
                {
                  bool insert = true;
                  if (lp != null)
                  {
                    double dist = Calculations.CalcDistanceMeter(lp.Coordinate, markpoint.Coordinate);
                    totalm += dist;
                    if (step.distance.meter > 0)
                    {
                      double ttt = (dist / step.distance.meter) * step.duration.seconds;
                      totalt += TimeSpan.FromSeconds(ttt);
                    }
                    course =Calculations.CalcCourse(lp.Coordinate, markpoint.Coordinate);
                    insert = dist > 1;
                  }
                  if (insert)
                  {
                    markpoint.Speed = speed;
                    markpoint.Course = course;
                    markpoint.TotalMeters = totalm;
                    markpoint.TotalSeconds = totalt.TotalSeconds;
                    _resultTrack.Add(markpoint);
                    lp = markpoint;
                  }
                }
              }
            }
          }
        }
        // Without a response, nothing is cached, so a later successful calculation can still build
        // the track; callers always get a Segment, possibly empty.
        return _resultTrack ?? new Segment();
      }
    }

    /// <summary>
    /// Same construction as ResultTrack, except that it caches an empty Segment when no response
    /// exists, so it stays empty until a new calculation clears _resultTrack. It also divides by
    /// the step distance without a zero check.
    /// </summary>
    public Segment ResultTrack_0
    {
      get
      {
        if (_resultTrack == null)
        {
          _resultTrack = new Segment();
          StringBuilder temp = new StringBuilder();

          if (_googleResult != null && _googleResult.routes != null)
          {
            double speed = 0;
            double course = 0;
            double totalm = 0;
            TimeSpan totalt = new TimeSpan();

            IMarkPoint lp = null;
            foreach (gmLeg leg in _googleResult.routes[0].legs)
            {
              foreach (gmStep step in leg.steps)
              {
                if (step.duration.seconds > 0)
                  speed = ((double)step.distance.meter / step.duration.seconds) * Units.MS2KMH;
                temp.Append(step.polyline.points + "\n");
                foreach (IMarkPoint markpoint in GooglePoly.DecodePolyline(step.polyline.points))
                {
                  bool insert = true;
                  if (lp != null)
                  {
                    double dist = Calculations.CalcDistanceMeter(lp.Coordinate, markpoint.Coordinate);
                    totalm += dist;
                    double ttt = (dist / step.distance.meter) * step.duration.seconds;
                    totalt += TimeSpan.FromSeconds(ttt);
                    course = Calculations.CalcCourse(lp.Coordinate, markpoint.Coordinate);
                    insert = dist > 1;
                  }
                  if (insert)
                  {
                    markpoint.Speed = speed;
                    markpoint.Course = course;
                    markpoint.TotalMeters = totalm;
                    markpoint.TotalSeconds = totalt.TotalSeconds;
                    _resultTrack.Add(markpoint);
                    lp = markpoint;
                  }
                }
              }
            }
          }
        }
        return _resultTrack;
      }
    }

    /// <summary>
    /// Builds one entry per step, plus a final destination entry. The first step of each leg reuses
    /// that leg's start station, updated in place; the other steps become hidden "rwp_" points at
    /// the step start. Totals are those before the step begins. Example: legs of 3 and 2 steps give
    /// station0, rwp_2, rwp_3, station1 as via point, rwp_5, then station2 as destination. Without
    /// a response, the list holds the single station or nothing.
    /// </summary>
    public List<RouteWaypoint> ResultDirectons
    {
      get
      {
        if (_resultDirectons == null)
        {
          double m = 0;
          int s = 0;
          _resultDirectons = new List<RouteWaypoint>();
          RouteWaypoint wp = null;

          if (_googleResult != null && _googleResult.routes != null)
          {
            int ilegs = _googleResult.routes[0].legs.Length - 1;
            int istation = 0;
            for (int ileg = 0; ileg <= ilegs; ileg++)
            {
              int isteps = _googleResult.routes[0].legs[ileg].steps.Length - 1;

              for (int istep = 0; istep <= isteps; istep++)
              {
                gmStep step = _googleResult.routes[0].legs[ileg].steps[istep];

                // The name number is the entry's 1-based position in the list, so the names skip
                // the numbers taken by stations.
                int irwp = _resultDirectons.Count + 1;

                if (ileg == 0 && istep == 0)
                {
                  istation = 0;
                  wp = _stations[istation];
                  wp.Info = GetInstruction(step.html_instructions);
                  // The starting step is given an empty instruction for the fallback, so a missing
                  // maneuver there resolves to Straight.
                  wp.Maneuver = (int)GetManeuverSymbol(step.maneuver, "");
                }
                else if (istep == 0)
                {
                  istation++;
                  wp = _stations[istation];
                  wp.Info = GetInstruction(step.html_instructions);
                  wp.Maneuver = (int)eManeuver.ViaPoint;
                }
                else
                {
                  wp = new RouteWaypoint() { Name = "rwp_" + irwp, Lat = step.start_location.lat, Lon = step.start_location.lng, Flags = (int)EnumsConsts.eFlags.RouteWPDontShow };
                  wp.Info = GetInstruction(step.html_instructions);
                  wp.Maneuver = (int)GetManeuverSymbol(step.maneuver, wp.Info);
                }
                wp.TotalMeters = m;
                wp.TotalSeconds = s;
                _resultDirectons.Add(wp);
                m += step.distance.meter;
                s += step.duration.seconds;

                // After the last step of the last leg, the final station is appended with the full
                // route totals; the break only ends the inner loop, which would end here anyway.
                if (ileg == ilegs && istep == isteps)
                {
                  istation = _stations.Count - 1;
                  wp = _stations[istation];
                  wp.Info = AppResources.NaviTextDest;
                  wp.TotalMeters = m;
                  wp.TotalSeconds = s;
                  wp.Maneuver = (int)eManeuver.Destination;
                  _resultDirectons.Add(wp);
                  break;
                }
              }
            }

          }
          else
          {
            if (_stations?.Count == 1)
              _resultDirectons.Add(_stations[0]);
          }
        }
        return _resultDirectons;
      }
      set
      {
        _resultDirectons = value;
      }
    }

    /// <summary>
    /// Removes every tag by skipping characters between '&lt;' and '&gt;'. A nested div is first
    /// prefixed with ", " so its text stays apart: "Turn &lt;b&gt;left&lt;/b&gt;&lt;div&gt;Toll
    /// road&lt;/div&gt;" becomes "Turn left, Toll road".
    /// </summary>
    string GetInstruction(string html_instruction)
    {
      if (html_instruction.Contains("<div "))
        html_instruction = html_instruction.Replace("<div ", ", <div ");
      string sResult = "";
      bool iex = true;
      foreach (char c in html_instruction)
      {
        if (c == '<')
          iex = false;
        else if (c == '>')
          iex = true;
        else if (iex)
          sResult += c;
      }
      return sResult;
    }

    /// <summary>
    /// When the service gives no maneuver, the plain instruction is searched for German or English
    /// left and right words, with left tested first. Roundabouts take the exit number from ordinal
    /// words in the instruction. Unknown or still-missing values map to Straight.
    /// </summary>
    eManeuver GetManeuverSymbol(string maneuver, string instruction)
    {
      if (maneuver == null)
      {
        if (instruction.Contains("links") || instruction.Contains("left"))
          maneuver = "turn-left";
        else if (instruction.Contains("rechts") || instruction.Contains("right"))
          maneuver = "turn-right";
      }
      switch (maneuver)
      {
        case "turn-sharp-left":
          return eManeuver.SharpLeft;
        case "turn-left":
          return eManeuver.Left;
        case "turn-sharp-right":
          return eManeuver.SharpRight;
        case "turn-right":
          return eManeuver.Right;
        case "uturn-right":
          return eManeuver.UTurnRight;
        case "uturn-left":
          return eManeuver.UTurnLeft;
        case "turn-slight-right":
          return eManeuver.HalfRight;
        case "turn-slight-left":
          return eManeuver.HalfLeft;
        case "ramp-right":
          return eManeuver.RampRight;
        case "ramp-left":
          return eManeuver.RampLeft;
        case "roundabout-left":
          if (instruction.Contains("erste ") || instruction.Contains("first "))
            return eManeuver.RoundAboutLeft1;
          if (instruction.Contains("zweite ") || instruction.Contains("second "))
            return eManeuver.RoundAboutLeft2;
          if (instruction.Contains("dritte ") || instruction.Contains("third "))
            return eManeuver.RoundAboutLeft3;
          return eManeuver.RoundAbout;
        case "roundabout-right":
          if (instruction.Contains("erste ") || instruction.Contains("first "))
            return eManeuver.RoundAboutRight1;
          if (instruction.Contains("zweite ") || instruction.Contains("second "))
            return eManeuver.RoundAboutRight2;
          if (instruction.Contains("dritte ") || instruction.Contains("third "))
            return eManeuver.RoundAboutRight3;
          return eManeuver.RoundAbout;
        case "fork-right":
          return eManeuver.ForkRight;
        case "fork-left":
          return eManeuver.ForkLeft;
        case "merge":
          return eManeuver.Merge;
        case "ferry-train":
          return eManeuver.FerryTrain;
        case "ferry":
          return eManeuver.Ferry;
        case "keep-left":
          return eManeuver.KeepLeft;
        case "keep-right":
          return eManeuver.KeepRight;
        default:
          return eManeuver.Straight;
      }
    }
    #endregion Resultate

    #region deserialize

    /// <summary>
    /// XmlSerializer maps public fields to child elements of the same name. The XmlElement arrays
    /// read repeated elements that sit directly under the parent, without a wrapper element.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class DirectionsResponse
    {
      public string status;

      [XmlElement("route")]
      public gmRoute[] routes;
    }

    [XmlType(AnonymousType = true)]
    public class gmRoute
    {
      public string summary;
      public string copyrights;

      [XmlElement("leg")]
      public gmLeg[] legs;
    }

    [XmlType(AnonymousType = true)]
    public class gmLeg
    {
      public string start_address;
      public string end_address;
      public gmLocation start_location;
      public gmLocation end_location;
      public gmDuration duration;
      public gmDuration duration_in_traffic;
      public gmDistance distance;

      [XmlElement("step")]
      public gmStep[] steps;
    }

    [XmlType(AnonymousType = true)]
    public class gmStep
    {
      public string travel_mode;
      public gmLocation start_location;
      public gmLocation end_location;
      public gmPolyline polyline;
      public gmDuration duration;
      public gmDistance distance;
      public string html_instructions;
      public string maneuver;

    }

    /// <summary>
    /// Reads the numeric "value" child of a distance element as whole meters.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class gmDistance
    {
      [XmlElement("value")]
      public int meter;
    }

    /// <summary>
    /// Reads the numeric "value" child of a duration element as whole seconds.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class gmDuration
    {
      [XmlElement("value")]
      public int seconds;
    }

    /// <summary>
    /// Latitude and longitude in degrees; only step start points are used, for the hidden direction
    /// waypoints.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class gmLocation
    {
      public double lat;
      public double lng;
    }

    /// <summary>
    /// The encoded polyline string that GooglePoly.DecodePolyline turns into track points.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class gmPolyline
    {
      public string points;
      public string levels;
    }
    #endregion deserialize

    public void Dispose()
    {
    }
  }
}
