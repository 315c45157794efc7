/*
 * Requests a truck route from an HTTP key-value service and converts the reply into a Directions
 * object. Save writes a form-encoded body with the config name, an optional MD5 signature, each
 * stop's coordinates and fixed service options. Load reads the reply as key=value lines.
 * ParseResponse then turns the DirN_ entries into DirectionLeg objects in _directions, and
 * CreateFinalDirections merges them into one point array with movements and cumulative times
 * before passing the result to the callback. Save must therefore run before Load, and Load fills
 * shared state that CreateFinalDirections reads.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Routing;

#endregion

namespace Support
{
    internal class TruckRouteRequest : IStreamSerializer
    {
        private RouteStop[] _stops;
        private string _configName;
        private string _secret;
        /// <summary>
        /// Zero means no size has been set, and Version falls back to a value based on the stop
        /// count.
        /// </summary>
        private int _expectedSize;
        private Action<Directions> _callback;
        /// <summary>
        /// Filled by ParseResponse and read by CreateFinalDirections. Nothing clears it, so a
        /// second Load appends to the legs already present.
        /// </summary>
        private List<DirectionLeg> _directions;

        public TruckRouteRequest(RouteStop[] stops, string configName, string secret, Action<Directions> callback)
        {
            _configName = configName;
            _secret = secret;
            _stops = stops;
            _expectedSize = 0;
            _callback = callback;
            _directions = new List<DirectionLeg>(); 
        }

        /// <summary>
        /// Builds a new dictionary on every access, so callers cannot change the options sent by
        /// later Save calls.
        /// </summary>
        private Dictionary<string, string> Parameters
        {
            get
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["Service"] = "Route::GetTruckRoute";
                parameters["OutputTurnAngles"] = "Enable";
                parameters["OutputPointList"] = "Enable";
                parameters["PointListFormat"] = "Big";
                parameters["RouteType"] = "custom";
                parameters["Units"] = "Metric";
                return parameters;
            }
        }

        /// <summary>
        /// Concatenates every leg's points into one array. movementIndex tracks where each leg
        /// starts in that array, so movement ranges are global point indices.
        /// </summary>
        private Directions CreateFinalDirections()
        {
            List<LatLon> points = new List<LatLon>();
            foreach (DirectionLeg part in _directions)
            {
                points.AddRange(part.Points);
            }
            DirectionsFactory directionsFactory = new DirectionsFactory(points.ToArray());
            int movementIndex = 0;
            foreach (DirectionLeg directionPart in _directions)
            {
                // A departure leg gets a single-point Depart movement at its first point, followed
                // by a Turn over its remaining points if it has any. For legs of 3, 4 and 2
                // points, this gives Depart 0..0 and Turn 1..2, then 3..6, then 7..8.
                if (directionPart.Type == MovementType.Depart)
                {
                    directionsFactory.AddMovement(movementIndex,
                                                  movementIndex,
                                                  directionPart.Type,
                                                  directionPart.Info);
                    if (directionPart.Points.Count > 1)
                    {
                        directionsFactory.AddMovement(movementIndex + 1,
                                                      movementIndex + directionPart.Points.Count - 1,
                                                      MovementType.Turn,
                                                      directionPart.Info);
                    }
                }
                else
                {
                    directionsFactory.AddMovement(movementIndex,
                                                  movementIndex + directionPart.Points.Count - 1,
                                                  directionPart.Type,
                                                  directionPart.Info);
                }
                movementIndex += directionPart.Points.Count;
            }
            Directions directions = directionsFactory.GenerateDirections();

            var totalTime = 0u;
            
            // Each entry's Duration is the leg Length divided by GetAverageSpeed. LastLink.Time
            // holds a running total in hundredths of that time unit, rounded half up. A travelTime
            // of 12.345 adds 1235.
            for (int i = 0; i < _directions.Count; i++)
            {
                double speedMetersPerSecond = GetAverageSpeed(i);
                double travelTime = (_directions[i].Length / speedMetersPerSecond);
                (directions.directs[i] as Direction).Dir.Duration = travelTime;
                totalTime += (uint)(travelTime * 100.0 + 0.5);
                (directions.directs[i] as Direction).Dir.LastLink.Time = totalTime;
            }
            int countOfDirections = directions.directs.Count;
            // With a single entry, its own cumulative time is kept.
            if (countOfDirections > 1)
            {
                //time for last is time for 2nd last
                var firstDirection = (directions.directs[countOfDirections - 1] as Direction);
                var secondToLastDirection = (directions.directs[countOfDirections - 2] as Direction);
                firstDirection.Dir.LastLink.Time = secondToLastDirection.Dir.LastLink.Time;
            }
            
            return directions;

        }

        /// <summary>
        /// Passes the leg's speed limit in km/h through MathUtil.UnitsToRadians and then
        /// MathUtil.SpeedToUnits with SpeedUnit.MetersPerSecond. A leg with no speed in the reply
        /// carries the 1 km/h default set in ParseResponse.
        /// </summary>
        private double GetAverageSpeed(int index)
        {
            var speedLimitInMetersPerSecond = 
                MathUtil.SpeedToUnits(
                    MathUtil.UnitsToRadians(
                        _directions[index].Info.GetSpeedLimit(SpeedUnit.KilometersPerHour),
                        SpeedUnit.KilometersPerHour),
                    SpeedUnit.MetersPerSecond);
            return speedLimitInMetersPerSecond;
        }

        private static string GetMd5Hash(string input)
        {
// Create a new instance of the MD5CryptoServiceProvider object.
            MD5 md5Hasher = MD5.Create();

// Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hasher.ComputeHash(Encoding.ASCII.GetBytes(input));

// Create a new Stringbuilder to collect the bytes
// and create a string.
            StringBuilder sBuilder = new StringBuilder();

// Loop through each byte of the hashed data 
// and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // The "x2" format pads each byte to two lowercase hex digits, so 0x0a becomes "0a"
                // and the 16-byte hash yields 32 characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

// Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// Produces an ASCII form body such as
        /// Config=c&amp;Signature=...&amp;ClientId=c&amp;Addr0_Lon=..&amp;Addr0_Lat=.. followed by
        /// each entry from Parameters. Values are inserted as they are, without URL encoding.
        /// </summary>
        public void Save(Stream stream)
        {
            StringBuilder sb1 = new StringBuilder(String.Format("Config={0}",_configName));
            // An empty config name skips the signature, but Config and ClientId are still sent,
            // both empty.
            if (_configName.Length > 0)
            {
                var timeSince1970 = DateTime.UtcNow - new DateTime(1970, 01, 01);
                // Whole seconds since 1970 UTC, written as lowercase hex without padding; 255
                // seconds would give "ff". The same hex string is both hashed and sent as the
                // signature prefix.
                var hexEpochTime = ((int) timeSince1970.TotalSeconds).ToString("x");
                string concatenatedString = _secret + hexEpochTime + _configName;
                string hashedString = GetMd5Hash(concatenatedString);
                sb1.Append(String.Format("&Signature={0}{1}", hexEpochTime, hashedString));

            }
            sb1.Append(String.Format("&ClientId={0}", _configName));

            // Stops are numbered from zero in array order, so three stops give Addr0 to Addr2,
            // each with its Lon before its Lat.
            for (int i = 0; i < _stops.Length; i++)
            {
                sb1.Append(String.Format("&Addr{0}_Lon={1}", i, _stops[i].Point.Lon.ToString()))
                   .Append(String.Format("&Addr{0}_Lat={1}", i, _stops[i].Point.Lat.ToString()));
            }

            foreach (KeyValuePair<string, string> entry in Parameters)
            {
                sb1.Append(String.Format("&{0}={1}", entry.Key, entry.Value));
            }
            var bytes = Encoding.ASCII.GetBytes(sb1.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Parses the reply, builds the directions and invokes the callback synchronously.
        /// Exceptions from parsing reach the caller, and the callback is not invoked.
        /// </summary>
        public void Load(Stream stream)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            using (var srr = new StreamReader(stream))
            {
                while (srr.Peek() >= 0)
                {
                    var lineString = srr.ReadLine();
                    // Splits at the first '=' only, so values may contain '='. Lines with no '=',
                    // or with '=' as the first character, are ignored, and a repeated key keeps
                    // its last value.
                    var splitPoint = lineString.IndexOf("=");
                    if (splitPoint > 0)
                    {
                        var key = lineString.Substring(0, splitPoint);
                        var value = lineString.Substring(splitPoint + 1);
                        result[key] = value;
                    }
                }
            }
            ParseResponse(result);
            _callback(CreateFinalDirections()); 
        }

        private void ParseResponse(Dictionary<string, string> keyValuePairs)
        {
            // A reply carrying ErrorMessage is rejected before any legs are read.
            if (keyValuePairs.ContainsKey("ErrorMessage"))
            {
                throw new NavigoServiceFailedException(keyValuePairs["ErrorMessage"]);
            }
            // Legs are read from Dir0 upward and stop at the first missing DirN_Type. If Dir0 and
            // Dir2 exist but Dir1 does not, only Dir0 is read.
            for (int i = 0; keyValuePairs.ContainsKey(string.Format("Dir{0}_Type", i)); i++)
            {
                DirectionLeg navigationInstruction = new DirectionLeg();
                // Type matching ignores case, so "Origin" and "ORIGIN" both map to Depart. Any
                // value other than origin, navigation or destination aborts the parse.
                var directionType = keyValuePairs[string.Format("Dir{0}_Type", i)].ToLower();
                if(directionType.Equals("origin"))
                {
                    navigationInstruction.Type = MovementType.Depart;
                }
                else if (directionType.Equals("navigation"))
                {
                    navigationInstruction.Type = MovementType.Turn;
                }
                else if(directionType.Equals("destination"))
                {
                    navigationInstruction.Type = MovementType.Arrive;
                }
                else
                {
                    throw new NavigoServiceFailedException("Response contained an unknown direction type \"" + directionType +"\"");
                }
                // A point list takes precedence over a single DirN_Lat/DirN_Lon pair. If neither
                // is present, the leg has no points.
                if (keyValuePairs.ContainsKey(string.Format("Dir{0}_PointList", i)))
                {
                    var pointList = keyValuePairs[string.Format("Dir{0}_PointList", i)];
                    // Points are separated by spaces, and the two comma-separated parts of each
                    // are swapped before LatLon parses them, so "10,20" is passed as "20,10".
                    var splitOnSpaces = pointList.Split(' ');
                    foreach (var individualPoint in splitOnSpaces)
                    {
                        var splitOnCommas = individualPoint.Split(',');
                        navigationInstruction.Points.Add(new LatLon(splitOnCommas[1] + "," + splitOnCommas[0]));
                    }
                    
                }else if (keyValuePairs.ContainsKey(string.Format("Dir{0}_Lat", i)) && keyValuePairs.ContainsKey(string.Format("Dir{0}_Lon", i)))
                {
                    LatLon point = new LatLon(string.Format("{0},{1}", keyValuePairs[string.Format("Dir{0}_Lat", i)],
                                                  keyValuePairs[string.Format("Dir{0}_Lon", i)]));
                    navigationInstruction.Points.Add(point);
                }
                if (keyValuePairs.ContainsKey(string.Format("Dir{0}_Speed", i)))
                {
                    navigationInstruction.Info.SetSpeedLimit(Int32.Parse(keyValuePairs[string.Format("Dir{0}_Speed", i)]), SpeedUnit.KilometersPerHour);
                }
                else
                {
                    // A missing speed defaults to 1 km/h.
                    navigationInstruction.Info.SetSpeedLimit(1, SpeedUnit.KilometersPerHour);                    
                }
                if (keyValuePairs.ContainsKey(string.Format("Dir{0}_Length", i)))
                {
                    // Int32.Parse throws a FormatException on a non-integer value. That applies to
                    // Speed, Length and both bearings.
                    navigationInstruction.Length = Int32.Parse(keyValuePairs[string.Format("Dir{0}_Length", i)]);
                }
                if (keyValuePairs.ContainsKey(string.Format("Dir{0}_ArrivalBearing", i)))
                {
                    navigationInstruction.Info.EntryHeading = Int32.Parse(keyValuePairs[string.Format("Dir{0}_ArrivalBearing", i)]);   
                }
                if (keyValuePairs.ContainsKey(string.Format("Dir{0}_DepartureBearing", i)))
                {
                    navigationInstruction.Info.ExitHeading = Int32.Parse(keyValuePairs[string.Format("Dir{0}_DepartureBearing", i)]);   
                }
                _directions.Add(navigationInstruction);
            }
            // After the loop there must be at least one leg, and the final one must be a
            // destination.
            if (_directions.Count == 0)
            {
                throw new NavigoServiceFailedException("Could not parse a route from the server's response");
            }
            if (_directions[_directions.Count - 1].Type != MovementType.Arrive)
            {
                throw new NavigoServiceFailedException("Last direction was not a destination");
            }
            LatLon lastPoint = LatLon.Empty;
            // Consecutive legs are stitched together by overwriting each leg's first point with
            // the previous leg's last point whenever they differ, so the merged array repeats the
            // junction point exactly.
            foreach (DirectionLeg directionPart in _directions)
            {
                if (lastPoint != LatLon.Empty && directionPart.Points[0] != lastPoint)
                {
                    directionPart.Points[0] = lastPoint;
                }
                lastPoint = directionPart.Points[directionPart.Points.Count - 1];
            }
        }

        /// <summary>
        /// Returns the explicitly set size if one was given, and otherwise 20000 per stop, so 3
        /// stops give 60000. Setting it to 0 restores the per-stop default.
        /// </summary>
        public int Version
        {
            get
            {
                if (_expectedSize != 0)
                    return _expectedSize;

                return _stops.Length*20000;
            }
            set { _expectedSize = value; }
        }
    }
}
