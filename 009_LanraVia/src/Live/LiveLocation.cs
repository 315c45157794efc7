/*
 * Hands out live-location clients by server kind, plus per-server key prompts and preset test
 * keys. GetServer(string) picks the kind from the start of a source string and passes it on to
 * GetServer(server, source). That method keeps one lazily created client per kind in static
 * fields, and tracking-gateway clients come from TrackingGateway.GetInstance keyed by source.
 * GetTestId and GetKeyHelp are plain lookups that return an empty string for kinds they don't
 * handle.
 */
using System;
using LanraVia.Live.Azure;
using LanraVia.Live.InReach;
using LanraVia.Live.QVTG;
using LanraVia.Live.Spot;

namespace LanraVia.Live
{
    public class LiveLocation
    {
        /// <summary>
        /// Created on first request and then shared by every later caller for the life of the
        /// process.
        /// </summary>
        static ILiveLocation serverAzure;
        static ILiveLocation serverSpot;
        static ILiveLocation serverInReach;

        public static ILiveLocation GetServer(eLiveLocationServer server, string source)
        {
            switch (server)
            {
                case eLiveLocationServer.QVM_Azure:
                    if (serverAzure == null) { serverAzure = new AzureRestClient(); }
                    return serverAzure;

                case eLiveLocationServer.Spot:
                    if (serverSpot == null) { serverSpot = new GlobalstarSpot(); }
                    return serverSpot;

                case eLiveLocationServer.InReach:
                    if (serverInReach == null) { serverInReach = new InReach.InReach(); }
                    return serverInReach;

                case eLiveLocationServer.QV_TrackingGateway:
                    // Unlike the other kinds, the source is passed through, so TrackingGateway
                    // decides which instance comes back.
                    return TrackingGateway.GetInstance(source);
            }
            // Reached for any enum value without a case, so callers must handle null.
            return null;
        }

        public static ILiveLocation GetServer(string source)
        {
            eLiveLocationServer server;
            // Prefix match on the enum member name: a source beginning with "InReach" selects
            // InReach, and anything unmatched, including an empty string, falls back to the Azure
            // client. A null source throws here.
            if (source.StartsWith(eLiveLocationServer.Spot.ToString()))
            { server = eLiveLocationServer.Spot; }
            else if (source.StartsWith(eLiveLocationServer.QV_TrackingGateway.ToString()))
            { server = eLiveLocationServer.QV_TrackingGateway; }
            else if (source.StartsWith(eLiveLocationServer.InReach.ToString()))
            { server = eLiveLocationServer.InReach; }
            else
            {
                server = eLiveLocationServer.QVM_Azure;
            }
            return GetServer(server,source);
        }

        /// <summary>
        /// Maps a few fixed command words to preset key strings, laid out as GetKeyHelp asks users
        /// to type them; Spot, unknown commands and unhandled kinds give an empty string.
        /// </summary>
        public static string GetTestId(eLiveLocationServer server, string command)
        {
            switch (server)
            {
                case eLiveLocationServer.QVM_Azure:
                    if (command == "sam") { return "LIVE_ID_PLACEHOLDER_1"; }
                    if (command == "alex") { return "LIVE_ID_PLACEHOLDER_2"; }
                    break;
                case eLiveLocationServer.InReach:
                    if (command == "robin") { return "PASSWORD_PLACEHOLDER,MAPSHARE_ID_PLACEHOLDER"; }
                    if (command == "qv" || command == "alex") { return ",AlexDemo"; }
                    break;
                case eLiveLocationServer.QV_TrackingGateway:
                    if (command == "alex") { return "Alex,PASSWORD_PLACEHOLDER"; }
                    break;
            }
            return string.Empty;
        }


        public static string GetKeyHelp(eLiveLocationServer server)
        {
            switch (server)
            {
                case eLiveLocationServer.InReach:
                    return "Enter password,mapshare-id of your account sep. by comma";
                case eLiveLocationServer.QVM_Azure:
                    return "Enter ID";
                case eLiveLocationServer.Spot:
                    return "Enter Spot GLID of device";
                case eLiveLocationServer.QV_TrackingGateway:
                    return "Enter username,password of your account sep. by comma";
                default:
                    break;
            }
            return "";
        }
    }
}
