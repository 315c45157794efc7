/*
 * Fetches a routing profile by id and turns the JSON reply into a RoutingStrategy and a
 * VehicleSpec, which it hands to the callback given at construction. ReadJsonResponse first
 * rejects a reply that carries an error or lacks the required objects and Type fields.
 * ParseStrategy and ParseVehicleSpec then build the two values, and any optional field that is
 * absent keeps the new object's own default. Problems surface as exceptions, and the callback is
 * reached only after both parts have parsed.
 */
using System;
using System.IO;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Exceptions;

namespace Support
{
    class ProfileManifestRequest :
        ApiRequest
    {
        private readonly Guid profileId;
        /// <summary>
        /// Receives the parsed strategy and vehicle, and is invoked at most once per call of
        /// ReadJsonResponse, as its last step.
        /// </summary>
        private readonly Action<RoutingStrategy, VehicleSpec> onProfileLoaded;

        internal ProfileManifestRequest(Guid profileId, Action<RoutingStrategy, VehicleSpec> 
                                                   onProfileLoaded) :
            base(null)
        {
            this.profileId = profileId;
            this.onProfileLoaded = onProfileLoaded;
        }

        public override int TimeoutMilliseconds 
        {
            get 
            {
                return 5000; 
            }
        }
      
        public override string RelativePath 
        {
            get 
            {
                // Concatenating the Guid uses its default hyphenated form, so the path is
                // /manifest/ followed by 36 characters.
                return "/manifest/" + profileId; 
            }
        }
      
        public override PlaybackState Format 
        {
            get 
            { 
                return PlaybackState.Playing; 
            }
        }
      
        public override string HttpMethod 
        {
            get 
            { 
                return "GET"; 
            }
        }
            
        public override void ReadContent(Stream stream) 
        {}
            
        internal override void ReadJsonResponse(JsonDocument json) 
        {
            // An error reported by the server wins over every other check, and its text becomes
            // the exception message.
            if (json.Contains("error"))
            {
                throw new ServerException((string)json["error"]);
            }

            // All presence checks run before any parsing, so a reply missing either object or
            // either Type field fails before any value is built.
            if (!json.Contains("Strategy")) 
            {
                throw new ServerException("Profile response does not contain Strategy");
            }
            
            if (!((JsonDocument)json["Strategy"]).Contains("Type")) 
            {
                throw new ServerException("Strategy does not contain Type attribute");
            }
                
            if (!json.Contains("VehicleSpec")) 
            {
                throw new ServerException("Profile response does not contain VehicleSpec");
            }

            if (!((JsonDocument)json["VehicleSpec"]).Contains("Type")) 
            {
                throw new ServerException("VehicleSpec object does not contain Type attribute");
            }

            JsonDocument strategy = json.Get<JsonDocument>("Strategy");
            RoutingStrategy routingStrategy = ParseStrategy(strategy);

            JsonDocument vehicle = json.Get<JsonDocument>("VehicleSpec");
            VehicleSpec vs = ParseVehicleSpec(vehicle);

            // Exceptions from the parse methods propagate, so the callback runs only when every
            // field read above parsed.
            onProfileLoaded(routingStrategy, vs);
        }
        
        private RoutingStrategy ParseStrategy(JsonDocument strategyJson) 
        {
            RoutingStrategy routingStrategy;
    
            string strategyType = strategyJson.Get<string>("Type");
            // Matching is exact and case-sensitive, so a lowercase type name is rejected as
            // unknown, unlike the enum fields below, which ignore case.
            if (strategyType.Equals("Fastest")) 
            {
                routingStrategy = new RoutingStrategyFastest();
            } 
            else if (strategyType.Equals("Shortest")) 
            {
               routingStrategy = new RoutingStrategyShortest();
            } 
            else 
            {
                throw new ServerException(string.Format("Server returned unknown strategy type {0}", strategyType));
            }

            // Each optional field falls back to the string form of the property's current value,
            // so an absent key leaves the class default unchanged. bool.Parse accepts True or true
            // in any casing, and anything else throws FormatException.
            routingStrategy.AllowUTurns = bool.Parse(strategyJson.GetOrDefault<string>("AllowUTurns", routingStrategy.AllowUTurns.ToString()));
            routingStrategy.UseTollRoads = bool.Parse(strategyJson.GetOrDefault<string>("UseTollRoads", routingStrategy.UseTollRoads.ToString()));
            routingStrategy.ObeyPreferredConstraints = bool.Parse(strategyJson.GetOrDefault<string>("ObeyPreferredConstraints", routingStrategy.ObeyPreferredConstraints.ToString()));


            // The JSON flag is the inverse of the stored property, so true here sets
            // CrossAtTrafficSignalsUnpenalized to false. The value is parsed for both strategy
            // types, so a malformed one still throws, but only Fastest keeps it.
            bool penalizeCrossingAtTrafficSignals = bool.Parse(strategyJson.GetOrDefault<string>("PenalizeCrossingAtTrafficSignals", (!routingStrategy.CrossAtTrafficSignalsUnpenalized).ToString()));
            if (routingStrategy is RoutingStrategyFastest)
            {
                ((RoutingStrategyFastest)routingStrategy).CrossAtTrafficSignalsUnpenalized = !penalizeCrossingAtTrafficSignals;
            }

            string strval = strategyJson.GetOrDefault<string>("RoadCrossingBehavior", routingStrategy.RoadCrossingBehavior.ToString());
            // The name is matched ignoring case, and an unknown name makes Enum.Parse throw
            // ArgumentException.
            routingStrategy.RoadCrossingBehavior = (RoadCrossingBehavior)Enum.Parse(typeof(RoadCrossingBehavior), strval, true);

            //Convert from seconds to centiseconds.
            var uturnpen = uint.Parse(strategyJson.GetOrDefault<string>("UTurnPenalty", (routingStrategy.InternalUTurnPenaltyCentiseconds / 100).ToString())) * 100;
            // The JSON holds whole seconds and the default is the current value expressed in
            // seconds. For example, "7" is stored as 700, and a negative or fractional value
            // throws from uint.Parse.
            routingStrategy.InternalUTurnPenaltyCentiseconds = uturnpen;

            var crossingpen = uint.Parse(strategyJson.GetOrDefault<string>("CrossingTurnPenalty", (routingStrategy.InternalCrossingTurnPenaltyCentiseconds/100).ToString()))* 100;
            routingStrategy.InternalCrossingTurnPenaltyCentiseconds = crossingpen;

            return routingStrategy;
        }

        private VehicleSpec ParseVehicleSpec(JsonDocument vehicleJson) 
        {
            VehicleSpec vc;
            vc = new VehicleSpec();
            
            string vehicleType = vehicleJson.Get<string>("Type");
            vc.VehicleType = (VehicleType)Enum.Parse(typeof(VehicleType), vehicleType, true);

            vc.Height_cm = int.Parse(vehicleJson.GetOrDefault<string>("Height", "0"));
            vc.Width_cm = int.Parse(vehicleJson.GetOrDefault<string>("Width", "0"));
            vc.Length_cm = int.Parse(vehicleJson.GetOrDefault<string>("Length", "0"));
            vc.GrossWeight_kg = int.Parse(vehicleJson.GetOrDefault<string>("GrossWeight", "0"));

            // Load types
            int i = 0;
            // Every key other than the five fixed fields is treated as a load type name, and its
            // value is read as the load in kilograms.
            foreach (string loadType in vehicleJson.Keys)
            {
                if (loadType.Equals("Type") || 
                    loadType.Equals("Height") || 
                    loadType.Equals("Width") ||
                    loadType.Equals("Length") || 
                    loadType.Equals("GrossWeight"))
                {
                    continue;
                } 
                
                LoadType lt;
                try
                {
                    // An unrecognised key is logged and skipped instead of failing the whole
                    // profile.
                    lt = (LoadType)Enum.Parse(typeof(LoadType), loadType, true);
                }
                catch
                {
                    Zennetia.SyraLor.Diagnostics.Log.Info(string.Format("Failed to parse attribute {0} while reading JSON VehicleSpec", loadType));
                    continue;
                }
                var load_kg = uint.Parse(vehicleJson.GetOrDefault<string>(loadType, "0"));
                // Slots are filled consecutively in key order and count only accepted load types.
                // With keys Type, Height, X and Y, where only Y names a LoadType, Y goes to slot
                // 0.
                vc.SetLoadInfo(i, lt, load_kg);
                i++;
            }

            return vc;
        }
    }
}
