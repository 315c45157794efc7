/*
 * Reads a HERE real-time traffic XML feed once, in the constructor, and loads each reported speed
 * into the native real-time source created by TMCTrafficBase. ParseRealTimeXml walks the elements
 * in document order and carries state between them: the road location, country code and table id
 * set by earlier elements decide the TMC codes that a later speed element is stored under. Two
 * layouts are handled, one built from RWS, RW, TMC and CF elements and one from ID, LOCATION,
 * TRAVEL_TIME and AVERAGE_SPEED, and CheckVersion records which version the feed was read as.
 */
#region

using System;
using System.Globalization;
using System.Xml;
using Support;

#endregion

namespace Zennetia.SyraLor.Traffic
{
	public class HERERealTimeTrafficSource : TMCTrafficBase
	{
        /// <summary>
        /// Seconds: each entry is valid from 900 seconds before to 900 seconds after parse time,
        /// e.g. a parse time of 1,000,000 gives 999,100 to 1,000,900.
        /// </summary>
        private const ulong expireCheckDelta = 15 * 60;
        private Version realReadVersion;
        private Version baseVersion = new Version("2.0");
        private Version syraLorVersion = new Version("3.0");

		public HERERealTimeTrafficSource(XmlReader reader) {
			ParseRealTimeXml(reader);
			reader.Close();
		}

        /// <summary>
        /// The first version seen is kept; a later one with a different major number only logs a
        /// warning and is otherwise ignored.
        /// </summary>
        void CheckVersion(Version version) {
            if (realReadVersion != null && realReadVersion.Major != version.Major) {
                Diagnostics.Log.Warn("Version missmatch while fetching traffic");
                return;
            }
            if (realReadVersion == null) {
                realReadVersion = version;
            }
        }

		void ParseRealTimeXml(XmlReader xml) {
			string RWLI = null;
			string EBU_COUNTRY_CODE = null;
			string TABLE_ID = null;

            string TMCPC = null;
            string TMCQD = null;

            ulong thisTime = 0;

            TmcCode[] tmcs = null;
            bool isCurrent = false;
            // Cleared so that the root VERSION attribute, or else the first layout-specific
            // element, decides the version for this parse.
            realReadVersion = null;
            while (xml.Read()) {
				if (xml.NodeType != XmlNodeType.Element)
					continue;
				switch (xml.Name) {
					case "TRAFFICML_REALTIME": {
						string strVersion = xml.GetAttribute("VERSION");
						if (!String.IsNullOrEmpty(strVersion)) {
							CheckVersion(new Version(strVersion));
						}
						DateTime time;
                        // Without a VERSION attribute the version is still unset here, so the
                        // older TIMESTAMP attribute is read instead.
                        if (realReadVersion != null && realReadVersion.Major >= syraLorVersion.Major) {
                            string creationTimeProp = xml.GetAttribute("CREATED_TIMESTAMP");
                            time = DateTime.Parse(creationTimeProp, CultureInfo.InvariantCulture);
                        }
                        else {
                            // Remove 3 last characters: "UTC"
                            string creationTimeProp = xml.GetAttribute("TIMESTAMP");
                            time = DateTime.Parse(creationTimeProp.Substring(0, creationTimeProp.Length - 3), CultureInfo.InvariantCulture.DateTimeFormat);
                        }

						m_CreatedTime = DateTime.SpecifyKind(time, DateTimeKind.Utc);
                        // Entry validity is anchored at the current clock, not at the feed's own
                        // timestamp.
                        thisTime = (ulong)TimeConverter.DateTimeToUnixTime(DateTime.UtcNow);
					}
					break;
					case "RWS":
						EBU_COUNTRY_CODE = xml.GetAttribute("EBU_COUNTRY_CODE");
						TABLE_ID = xml.GetAttribute("TABLE_ID");
						CheckVersion(syraLorVersion);
						break;
					case "RW":
						RWLI = xml.GetAttribute("LI");
						CheckVersion(syraLorVersion);
						break;
					case "TMC":
						TMCPC = xml.GetAttribute("PC");
						TMCQD = xml.GetAttribute("QD");
						string location = TrafficLocationParser.ApplyDirectionFlags(RWLI, TMCQD);
						if (!String.IsNullOrEmpty(location)) {
                            // Two codes are stored for each location: the one with direction flags
                            // applied and the one TrafficLocationParser.SwapSide makes from it, so
                            // every speed is written under both.
                            tmcs = new[] {
                                new TmcCode(String.Empty, 
                                EBU_COUNTRY_CODE,
                                TABLE_ID,
                                location, 
                                TMCPC),
                            new TmcCode(String.Empty, 
                                EBU_COUNTRY_CODE,
                                TABLE_ID,
                                TrafficLocationParser.SwapSide(location),
                                TMCPC),
                            };
                        }
                        else {
                            tmcs = new TmcCode[0];
                        }
						CheckVersion(syraLorVersion);
						break;
					case "CF":
                        // Only CF elements with TY "TR" carry a speed; it is truncated to an int,
                        // so 47.9 becomes 47, and stored under the codes built by the preceding
                        // TMC element.
                        if (xml.GetAttribute("TY") == "TR") {
                            var speed = double.Parse(xml.GetAttribute("SP"), CultureInfo.InvariantCulture);
                            foreach (var tmc in tmcs) {
                                NativeTrafficMethods.AddRealTimeEntry(native, thisTime - expireCheckDelta, thisTime + expireCheckDelta, LinkIdToTMC.PackTMC(tmc.ToString()), (int)speed);
                            }
                        }
                        CheckVersion(syraLorVersion);
						break;
					case "ID":
						using (XmlReader idReader = xml.ReadSubtree()) {
							idReader.Read();
							RWLI = idReader.ReadElementContentAsString();
						}
						CheckVersion(baseVersion);
						break;
					case "LOCATION":
						tmcs = TrafficLocationParser.ReadLocations(RWLI, xml);
						CheckVersion(baseVersion);
						break;
					case "TRAVEL_TIME":
                        // Currently it is impossible to calculate the estimated speed from confidence and current travel time
                        if (xml.GetAttribute(0).Equals("current")) {
                            isCurrent = true;
                        }
						CheckVersion(baseVersion);
						break;
                    case "AVERAGE_SPEED":
                        if (isCurrent) {
                            var averageSpeed = double.Parse(xml.ReadElementContentAsString(), CultureInfo.InvariantCulture);
                            foreach (var tmc in tmcs) {
                                NativeTrafficMethods.AddRealTimeEntry(native, thisTime - expireCheckDelta, thisTime + expireCheckDelta, LinkIdToTMC.PackTMC(tmc.ToString()), (int)averageSpeed);
                            }
                            isCurrent = false;
                        }
                        CheckVersion(baseVersion);
						break;
				}
			}
		}

	}
}
