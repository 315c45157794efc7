/*
 * Loads real-time traffic speeds from an INRIX XML export into the native traffic store. The
 * reader is consumed to the end. The Inrix element sets the creation time and a validity window
 * around the current clock, and each TMC element adds one speed entry for that window.
 */
using System;
using System.Xml;
using Support;

namespace Zennetia.SyraLor.Traffic
{
    /// <summary>
    /// Implements an INRIX Real time Traffic Source.
    /// </summary>
    public class InrixRealTimeTrafficSource : TMCTrafficBase
    {
        private const int MinutesBeforeExpiration = 25;

        public DateTime validtime;

        #region Static Builders
        public InrixRealTimeTrafficSource(XmlReader reader)
        {
            // Runs before any parsing, so an unlicensed caller reads nothing.
            Internal.SyraLorLicense.CheckCanUseTraffic();
            
            string TMCCode;
            string FreewayType;
            string TMCRegion;
            string TMCDirection;
            UInt64 start = 0;
            UInt64 end = 0;

            // Parse the XML file
            while (reader.Read()) {
                switch (reader.NodeType) {
                        
                    // Get the XML Element that we want to pull information out of
                    case XmlNodeType.Element:

                        // Get the creation time of this INRIX export file
                        if (reader.Name.Equals("Inrix"))
                        {
                            m_CreatedTime = DateTime.SpecifyKind(DateTime.Parse(reader.GetAttribute("createdDateUTC")), DateTimeKind.Utc);
                            DateTime curTime = DateTime.UtcNow;
                            // The window is 25 minutes either side of now, not of the file's
                            // creation time: at 12:00 UTC, entries run from 11:35 to 12:25. TMC
                            // elements that appear before the Inrix element use 0 for both ends.
                            start = (UInt64)TimeConverter.ToEpoch(curTime.AddMinutes(-MinutesBeforeExpiration));
                            end = (UInt64)TimeConverter.ToEpoch(curTime.AddMinutes(MinutesBeforeExpiration));
                        }

                        if (reader.Name.Equals("TMC") && reader.AttributeCount > 0) {
                            TMCCode = reader.GetAttribute("Code");
                            TMCRegion = reader.GetAttribute("Region");
                            TMCDirection = reader.GetAttribute("Direction");
                            Int32 curSpeed = Int32.Parse(reader.GetAttribute("speed"));
                            // Regions up to 35 get freeway type "1" and higher ones "C"; a missing
                            // or non-numeric region or speed makes Int32.Parse throw and stops the
                            // load.
                            FreewayType = Int32.Parse(TMCRegion) <= 35 ? "1" : "C";
                            TmcCode skey = new TmcCode("", FreewayType, TMCRegion, TMCDirection, TMCCode);
                            
                            NativeTrafficMethods.AddRealTimeEntry(native, start, end, LinkIdToTMC.PackTMC(skey.ToString()), curSpeed);
                        }

                        break;
                }
            }
            // Clean up
            reader.Close();
        }
        #endregion
    }
}
