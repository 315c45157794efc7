/*
 * Turns Inrix traffic XML into real-time speed entries. The Inrix element sets the created time.
 * Each RoadSpeedResults subtree writes its TMC speeds for 25 minutes from its timestamp, except
 * TMCs with a nested Incident, which are stored by incident id instead. When an Incident element
 * is read, each of its TMCs is written for the incident's own start–end span, using the stored
 * speed for that code or 1. Speeds reach incidents only if RoadSpeedResults comes before Incident.
 * The licence check runs on construction and again before parsing.
 */
namespace Zennetia.SyraLor.Traffic {
    using Support;
    using System;
    using System.Collections.Generic;
    using System.Security;
    using System.Xml;
    
    public class InrixV2TrafficSource :TMCTrafficBase {
        public InrixV2TrafficSource(XmlReader reader) {
            Internal.SyraLorLicense.CheckCanUseTraffic();
            parseTraffic(reader);
        }

        private void parseTraffic(XmlReader traffic){
            Internal.SyraLorLicense.CheckCanUseTraffic();
            var incidents = new Dictionary<string, List<IncidentEntry>>();
            while(traffic.Read()){
                if (traffic.NodeType==XmlNodeType.Element) {
                   if(traffic.Name.Equals("Inrix")){
                       m_CreatedTime = DateTime.Parse(traffic.GetAttribute("createdDate"));
                   }
                
                    if(traffic.Name.Equals("RoadSpeedResults")){
                        // The subtree reader moves the main reader along, so elements inside
                        // RoadSpeedResults are handled only by parseSpeedResults.
                        parseSpeedResults(traffic.ReadSubtree(),incidents);
                    }
                
                    if(traffic.Name.Equals("Incident")){
                        parseIncident(traffic,incidents);
                    }
                }

            }
            traffic.Close();
        }

        private void parseSpeedResults(XmlReader reader,Dictionary<string,List<IncidentEntry>> incidents) {
            int val = 0;
            // Moves onto the RoadSpeedResults element itself so its timestamp attribute can be
            // read.
            reader.Read();
            var start = DateTime.Parse(reader.GetAttribute("timestamp"));
            // For example, a timestamp of 10:00 gives entries valid 10:00–10:25, stored as epoch
            // values.
            var end = start.AddMinutes(25);
            var tstart = (ulong)TimeConverter.ToEpoch(start);
            var tend = (ulong)TimeConverter.ToEpoch(end);

            while (reader.Read()) {
                // Reset on every node, so a TMC without a speed attribute gets 1.
                val = 1;
                if (reader.NodeType== XmlNodeType.Element && reader.Name.Equals("TMC")) {
                    TmcCode tmc = TmcCode.parseTMCData(reader.GetAttribute("code"));
                    if (reader.GetAttribute("speed")!=null) {
                        val = int.Parse(reader.GetAttribute("speed"));
                    }
                 
                  
                    // Moves into the TMC element. A TMC with an Incident child is deferred into
                    // the map, and one without is written straight away.
                    if (reader.ReadToDescendant("Incident")) {
           
                        string in_id = reader.GetAttribute("id");
                        // Several TMCs can share one incident id, so entries are collected in a
                        // list per id.
                        if (!incidents.ContainsKey(in_id)) {
                            incidents[in_id] = new List<IncidentEntry>();
                        }
                        
                        incidents[in_id].Add(new IncidentEntry(in_id,tmc,val));
                    }else{
                        NativeTrafficMethods.AddRealTimeEntry(native,tstart,tend,LinkIdToTMC.PackTMC(tmc.ToString()),val);
                    }
                }
                
            }
        }
        private void parseIncident(XmlReader traffic,Dictionary<string,List<IncidentEntry>> incidents) {
            var id = traffic.GetAttribute("id");
            var start = DateTime.Parse(traffic.GetAttribute("startTime"));
            var end = DateTime.Parse(traffic.GetAttribute("endTime"));
            var tstart =(ulong)TimeConverter.ToEpoch(start);
            var tend =(ulong)TimeConverter.ToEpoch(end);
            int val=0;
            // Walks the incident's TMC children in order. An incident with no TMC children writes
            // nothing.
            if (traffic.ReadToDescendant("TMC")) {
                do{
                    val=1;
                    var tmc = TmcCode.parseTMCData(traffic.GetAttribute("code"));
                    if (incidents.ContainsKey(id)) {
                        foreach (var seg in incidents[id]) {
                            // Codes are compared by their string form, and the first match sets
                            // the speed.
                            if (seg.Tmc.ToString().Equals(tmc.ToString())) {
                                val = seg.Speed;
                                break;
                            }
                        }
                    }
                    
                    NativeTrafficMethods.AddRealTimeEntry(native,tstart,tend,LinkIdToTMC.PackTMC(tmc.ToString()),val);
                }while (traffic.ReadToNextSibling("TMC"));
            }
            
   
        }

        /// <summary>
        /// Holds a speed read for a TMC inside an incident until that incident's own element gives
        /// its time span.
        /// </summary>
        private class IncidentEntry{
            private string id;
            private TmcCode tmc;
            private int speed;
            public IncidentEntry(string id,TmcCode tmc,int speed) {
                this.id=id;
                this.tmc=tmc;
                this.speed=speed;
            }
    
            public string Id {get{return id;}}
            public TmcCode Tmc {get{return tmc;}}
            public int Speed {get{return speed;}}
        }
    }
    
}
