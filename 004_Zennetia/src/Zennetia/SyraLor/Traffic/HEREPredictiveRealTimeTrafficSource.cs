/*
 * Builds a predictive traffic source from TrafficML XML. The constructor scans every element. The
 * TRAFFICML_PREDICTIVE element sets the creation time. Each FLOW_ITEM goes to ReadFlowItem, which
 * collects the item's TMC locations and eight predicted speeds per LANE_TYPE element, then adds
 * one native real-time entry per location and slot. The timestamp element must come before the
 * flow items, since entry times are offsets from the creation time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Support;

namespace Zennetia.SyraLor.Traffic
{
    public class HEREPredictiveRealTimeTrafficSource : TMCTrafficBase, ITrafficSource, IGenericTrafficSource
    {
        public HEREPredictiveRealTimeTrafficSource(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (reader.Name.Equals("TRAFFICML_PREDICTIVE"))
                {
                    var time_stamp = reader.GetAttribute("TIMESTAMP");

                    // The last three characters of TIMESTAMP are cut off before parsing with the
                    // invariant culture, and the result is marked as UTC.
                    m_CreatedTime = DateTime.SpecifyKind(
                        DateTime.Parse(time_stamp.Substring(0, time_stamp.Length - 3), CultureInfo.InvariantCulture.DateTimeFormat),
                        DateTimeKind.Utc);
                }
                else if ((reader.Name == "FLOW_ITEM"))
                {
                    ReadFlowItem(reader);
                }
            }

            // The reader is closed here, so the caller cannot use it afterwards.
            reader.Close();
        }

        private void ReadFlowItem(XmlReader reader)
        {
            var startName = reader.Name;
            var epochtime = (ulong)TimeConverter.DateTimeToUTCTime(m_CreatedTime);
            reader.ReadStartElement("FLOW_ITEM");
            TmcCode[] locations = null;
            var speedLevels = new List<double>();
            bool hasSpeed = false;

            // Loops until the end element matching the FLOW_ITEM start; skipping unknown children
            // keeps their nested end elements from ending the loop early.
            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != startName)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "RDS_LINK")
                    {
                        reader.ReadToDescendant("LOCATION");
                        locations = TrafficLocationParser.ReadLocations(reader);
                    }
                    else if (reader.Name == "LANE_TYPE")
                    {
                        reader.ReadToDescendant("PREDICTIVE_FLOW_AVERAGE_SPEED");

                        // Reads attributes MIN15, MIN30 through MIN120, eight in all, one for each
                        // 15-minute slot.
                        const int startOffset = 15, endOffset = 120, interval = 15;
                        for (int offsetTime = startOffset; offsetTime <= endOffset; offsetTime += interval)
                        {
                            var speedAttr = reader.GetAttribute("MIN" + offsetTime);
                            if (speedAttr != null && speedAttr != "0")
                            {
                                speedLevels.Add(double.Parse(speedAttr, CultureInfo.InvariantCulture));
                                hasSpeed = true;
                            }
                            else
                            {
                                // A missing or "0" speed stores -1, so list positions stay aligned
                                // with their time slots.
                                speedLevels.Add(-1);
                            }
                        }
                    }
                    else
                    {
                        reader.Skip();
                    }
                }
                else
                {
                    reader.Read();
                }

                // Stops at end of input so a truncated document cannot loop forever.
                if (reader.NodeType == XmlNodeType.None)
                {
                    break;
                }
            }

            // Entries are added only when locations were found and at least one slot had a real
            // speed.
            if (locations != null)
            {
                if (hasSpeed)
                {
                    foreach (var location in locations)
                    {
                        for (int i = 0; i < speedLevels.Count; ++i)
                        {
                            // Slot i spans epochtime + 900 × i to epochtime + 900 × (i + 1), so i
                            // = 0 spans 0 to 900 and i = 7 spans 6300 to 7200 past creation;
                            // speeds are truncated to int, and empty slots pass -1.
                            NativeTrafficMethods.AddRealTimeEntry(native, epochtime + (ulong)(15 * 60 * i), epochtime + 15 * 60 * ((ulong)i + 1), LinkIdToTMC.PackTMC(location.ToString()), (int)speedLevels[i]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>Represents a TMC traffic data element. NavteqPredictiveRealTimeTrafficSource is not used, please use HEREPredictiveRealTimeTrafficSource</summary>
    [Obsolete("NavteqPredictiveRealTimeTrafficSource is not used, please use Zennetia.SyraLor.Traffic.HEREPredictiveRealTimeTrafficSource")]
    // ReSharper disable once UnusedMember.Global
    public class NavteqPredictiveRealTimeTrafficSource : HEREPredictiveRealTimeTrafficSource
    {
        /// <summary>
        /// Passes the reader straight to the base constructor and adds no behavior of its own.
        /// </summary>
        public NavteqPredictiveRealTimeTrafficSource(XmlReader reader) : base(reader)
        {
        }
    }
}
