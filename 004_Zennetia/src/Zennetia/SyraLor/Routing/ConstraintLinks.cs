/*
 * Holds one speed constraint: a starting link id, the links that follow it, a speed in miles per
 * hour, an optional time penalty, start and end positions and a set of condition blocks, all
 * marked for JSON serialization. The internal constructor turns raw inputs into these fields, and
 * ToString renders them as one readable line, decoding vehicle-type, day-mask and
 * custom-access-key conditions into text.
 */
namespace Zennetia.SyraLor.Routing {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Zennetia.SyraLor.Internal;
    
    /// <summary>
    ///   Represents a set of one or more links in the same
    ///   direction that have the same set of restrictions on them.
    ///   Used to specify speed profiles for an area.
    ///   Like with LinkEdits. If the links are identified by ID the positions should be set to LatLon.Awful.
    ///   <para/>
    ///   Use the length of links to determine if start and end locations are needed.
    /// </summary>
    [JSONSerializable]
    public class ConstraintLinks {
        [Serialize]
        public UInt64 fromLinkId;
        
        [Serialize]
        public UInt32 milesPerHour;
        
        [OptionalMember]
        [Serialize]
        public TimeSpan TimePenalty;
        
        [Serialize]
        public UInt64[] links;
        
        [Serialize]
        public LatLon startLocation;
        
        [Serialize]
        public LatLon endLocation;
        
        [Serialize]
        public ConditionBlock[] conditions;
        
        protected internal ConstraintLinks() {}
        
        /// <summary>
        /// The penalty arrives in hundredths of a second, e.g. 250 becomes a TimePenalty of 2.5
        /// seconds; conditions must be non-null because it is copied into an array.
        /// </summary>
        internal ConstraintLinks(UInt64 fromLinkId, UInt32 milesPerHour, UInt32 penaltyCentiseconds, UInt64[] links, LatLon startLocation, LatLon endLocation, List<ConditionBlock> conditions) {
            this.fromLinkId = fromLinkId;
            this.milesPerHour = milesPerHour;
            this.links = links;
            this.startLocation = startLocation;
            this.endLocation = endLocation;
            this.conditions = conditions.ToArray();
            this.TimePenalty = TimeSpan.FromSeconds(penaltyCentiseconds / 100.0);
        }
        
        /// <summary>
        /// Expects links and conditions to be non-null; the start location is never printed, and
        /// the end location only when there is more than one link.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append("Start Link Id: ");
            sb.Append(fromLinkId);
            sb.Append(", ");
            foreach (ulong link in links) {
                sb.Append("->");
                sb.Append(link);
            }
            sb.Append(" Speed: ");
            sb.Append(milesPerHour);
            sb.Append("mph, ");
            if (links.Length > 1) {
                sb.Append("End Location: (");
                sb.Append(endLocation);
                sb.Append("), ");
            }
            sb.Append("Conditions: {");
            for (int i = 0; i < conditions.Length; i++) {
                sb.Append(conditions[i].blockType);
                sb.Append(": ");
                if (conditions[i].blockType == ConstraintBlockType.VehicleType) {
                    sb.Append((VehicleType)conditions[i].blockValue);
                }
                else if (conditions[i].blockType == ConstraintBlockType.DayMask) {
                    // The third byte from BitConverter holds one bit per day, 64 for Sun down to 1
                    // for Sat, and every set bit appends its day name with no separator.
                    string hours = "";
                    byte[] bytes = BitConverter.GetBytes(conditions[i].blockValue);
                    if ((bytes[2] & 64) > 0)
                        hours += "Sun"; // Sun
                    if ((bytes[2] & 32) > 0)
                        hours += "Mon"; // Mon
                    if ((bytes[2] & 16) > 0)
                        hours += "Tue"; // Tue
                    if ((bytes[2] & 8) > 0)
                        hours += "Wed"; // Wed
                    if ((bytes[2] & 4) > 0)
                        hours += "Thu"; // Thu
                    if ((bytes[2] & 2) > 0)
                        hours += "Fri"; // Fri
                    if ((bytes[2] & 1) > 0)
                        hours += "Sat"; // Sat
                    // The first time comes from byte 1 and the second from byte 0, each counted in
                    // 15-minute steps; e.g. 34 gives 510 minutes, shown as 8:30, and 32 gives 480,
                    // shown as 8:0 because minutes are not zero-padded.
                    hours += " " + (bytes[1] * 15 / 60) + ":" + ((bytes[1] * 15) % 60);
                    hours += "-" + (bytes[0] * 15 / 60) + ":" + ((bytes[0] * 15) % 60);
                    sb.Append(hours);
                }
                else if (conditions[i].blockType == ConstraintBlockType.CustomRoutingAccessKey) {
                    // The key is passed as a one-element array to the Route helper, and the first
                    // string of its result is appended.
                    sb.Append(Route.ConvertCustomRoutingAccessKeysToStrings(new[]{(uint)conditions[i].blockValue})[0]);
                }
                else {
                    // Any other block type prints its raw value.
                    sb.Append(conditions[i].blockValue);
                }
                if (i < conditions.Length - 1) {
                    sb.Append(", ");
                }
            }
            sb.Append('}');
            return sb.ToString();
        }
    }
}
