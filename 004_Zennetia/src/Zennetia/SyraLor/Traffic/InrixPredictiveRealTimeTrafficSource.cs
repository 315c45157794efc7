/*
 * Builds a traffic source from two XML readers. The definition reader is read first into a map
 * from TMC code to reference speed. The traffic reader then gives one real-time speed entry per
 * TMC element. When a TMC also has nextHourColors and its code is in the map, one forecast entry
 * is added per color, each shifted 15 minutes further and set to the reference speed scaled by
 * coef. The Inrix element fixes the time window, so it must come before the TMC elements. Both
 * readers are closed when done.
 */
namespace Zennetia.SyraLor.Traffic {
    using Support;
    using System;
    using System.Collections.Generic;
    using System.Security;
    using System.Xml;
    
    public class InrixPredictiveRealTimeTrafficSource :TMCTrafficBase,ITrafficSource, IGenericTrafficSource {
        public InrixPredictiveRealTimeTrafficSource(XmlReader trafficData,XmlReader dataDefinition) {
            
                    var ds="";
                    var region="";
                    var dir="";
                    string tc="";
                    string colors="";
                    ulong start =0;
                    ulong end = 0;
                    
                    // load definition file
                    var tmcList = new Dictionary<TmcCode, int>();
                    while(dataDefinition.Read()){
                        if (dataDefinition.NodeType==XmlNodeType.Element) {
                            // Groups are chosen by their second attribute by position, so the
                            // selection depends on attribute order.
                            if (dataDefinition.Name.Equals("TmcGroup") && dataDefinition.AttributeCount>0 && dataDefinition.GetAttribute(1).Equals("1")) {
                                
                                tc= dataDefinition.GetAttribute("Code");
                                ds= dataDefinition.GetAttribute("Country");
                                region=dataDefinition.GetAttribute("Region");
                                dir=dataDefinition.GetAttribute("Direction");
                                
                                string refSpeed=dataDefinition.GetAttribute("referenceSpeed");
                                
                                var tmc=new TmcCode("",ds,region,dir,tc);
                                // A repeated code overwrites the earlier speed. A missing or
                                // non-numeric referenceSpeed makes int.Parse throw.
                                tmcList[tmc]=int.Parse(refSpeed);
                            }
                            
                        }
                    }
                    dataDefinition.Close();
                    
                    while (trafficData.Read()) {
                        if (trafficData.NodeType== XmlNodeType.Element) {
                            
                            if (trafficData.Name.Equals("Inrix")) {
                                
                               // The created time is read from the fourth attribute by position
                               // and marked as UTC.
                               m_CreatedTime = DateTime.SpecifyKind(DateTime.Parse(trafficData.GetAttribute(3)),DateTimeKind.Utc);
                                    
                               var start2=m_CreatedTime;
                               var delaydataset = 15; // minutes
                               // Start is pulled back to at most 15 minutes before now, while end
                               // is always created plus 15 minutes. For example, created 10:00 and
                               // now 10:05 gives 09:50–10:15, but created 09:00 keeps 09:00–09:15.
                               if (start2 > DateTime.UtcNow-TimeSpan.FromMinutes(delaydataset)) {
                                    start2 = DateTime.UtcNow-TimeSpan.FromMinutes(delaydataset);
                               }
                               start =  (ulong)TimeConverter.ToEpoch(start2);
                               end =  (ulong)TimeConverter.ToEpoch(m_CreatedTime.AddMinutes(15));
                            }
                            
                            if (trafficData.Name.Equals("TMC") && trafficData.AttributeCount>0) {
                             
                                tc=trafficData.GetAttribute("Code");
                                region=trafficData.GetAttribute("Region");
                                dir=trafficData.GetAttribute("Direction");
                                string speed = trafficData.GetAttribute("speed");
                                
                               // A region up to 35 gets "1" and any higher one gets "C"; for
                               // example, "12" gives "1" and "40" gives "C". A non-numeric region
                               // throws.
                               ds = int.Parse(region) <=35 ? "1" : "C"; 
                                                                 

                                try {
                                    // A missing attribute yields null, which the IsNullOrEmpty
                                    // check below treats like no colors.
                                    colors=trafficData.GetAttribute("nextHourColors");
                                }catch(Exception) {
                                    colors="";
                                }
                                
                                
                                // Built the same way as the definition keys, so the map lookup
                                // below depends on TmcCode equality.
                                var tmc1=new TmcCode("",ds,region,dir,tc);
                                var tmc = LinkIdToTMC.PackTMC(tmc1.ToString());
                                NativeTrafficMethods.AddRealTimeEntry(native,start,end,tmc,int.Parse(speed));
                                
                                if(!String.IsNullOrEmpty(colors) && tmcList.ContainsKey(tmc1)){
                                    var all = colors.Split(',');
                                    for(int i=0;i<all.Length;i++){
                                        
                                        int id1 = int.Parse(all[i]);
                                         // Entry i is shifted by 900·(i+1) seconds. For example,
                                         // color "2" at i = 0 with reference speed 80 gives
                                         // start+900 to end+900 at (int)(0.77·80) = 61. A color
                                         // outside 0–3 throws IndexOutOfRangeException.
                                         NativeTrafficMethods.AddRealTimeEntry(native,start+900*((ulong)i+1),end+900*((ulong)i+1) ,tmc,(int)(coef[id1]*tmcList[tmc1]));
                                        
                                        
                                    }
                                }
                            }
                        }
                    }
                    trafficData.Close();
        }
        
        /// <summary>
        /// Factors indexed by color value 0–3, multiplied by a code's reference speed.
        /// </summary>
        private static double[] coef = new double[]{0.155,0.465,0.77,0.96};
    }
    
    
}
