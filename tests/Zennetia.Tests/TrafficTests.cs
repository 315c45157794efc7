using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Support;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Traffic;

namespace Zennetia.Tests
{
    public class TrafficTests
    {
        [Fact]
        public void TrafficLocationsAreReadForBothSidesAndPacked()
        {
            const string xml = "<LOCATION><EBU_COUNTRY_CODE>1</EBU_COUNTRY_CODE><TABLE_ID>5</TABLE_ID>" +
                               "<RDS_DIRECTION>+</RDS_DIRECTION><LOCATION_ID>4321</LOCATION_ID></LOCATION>";
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                TmcCode[] codes = Support.TrafficLocationParser.ReadLocations(reader);
                Assert.Equal(new[] { "105+04321", "105P04321" }, System.Array.ConvertAll(codes, c => c.ToString()));
                Assert.Equal("105+04321", LinkIdToTMC.UnpackTMC(LinkIdToTMC.PackTMC(codes[0].ToString())));
                Assert.NotEqual(LinkIdToTMC.PackTMC(codes[0].ToString()), LinkIdToTMC.PackTMC(codes[1].ToString()));
            }
            // A location with an id but no direction has no code to pack, so it yields none.
            using (var reader = XmlReader.Create(new StringReader("<LOCATION EBU_COUNTRY_CODE=\"1\" TABLE_ID=\"5\" LOCATION_ID=\"4322\"/>")))
            {
                reader.MoveToContent();
                Assert.Empty(Support.TrafficLocationParser.ReadLocations(reader));
            }
        }

        [Fact]
        public void HereFlowFeedOfTheOlderLayoutIsReadWithoutAVersionOrWhitespace()
        {
            GbInit.Initialize();
            // The 2.0 layout, with no VERSION and each element right after the last: 57.9 mph on TMC 105+04321.
            const string feed = "<TRAFFICML_REALTIME TIMESTAMP=\"2026-01-01T10:00:00UTC\"><ID>105+04321</ID><LOCATION><EBU_COUNTRY_CODE>1</EBU_COUNTRY_CODE>" +
                                "<TABLE_ID>5</TABLE_ID><RDS_DIRECTION>+</RDS_DIRECTION><LOCATION_ID>4321</LOCATION_ID></LOCATION>" +
                                "<TRAVEL_TIME TYPE=\"current\"><AVERAGE_SPEED>57.9</AVERAGE_SPEED></TRAVEL_TIME></TRAFFICML_REALTIME>";
            var flow = new HERERealTimeTrafficSource(XmlReader.Create(new StringReader(feed)));
            Assert.Equal(57, flow.GetTrafficInfo("105+04321", DateTime.UtcNow).GetSpeed(SpeedUnit.MilesPerHour));
            Assert.Equal(57, flow.GetTrafficInfo("105P04321", DateTime.UtcNow).GetSpeed(SpeedUnit.MilesPerHour));
        }

        /// <summary>Speeds by link id: 30 mph on link 7, none (-1) elsewhere.</summary>
        private class LinkSpeeds : ILinkTrafficSource
        {
            public DateTime CreatedTime { get { return DateTime.UtcNow; } }
            public TrafficInfo GetTrafficInfo(ulong linkId, TrafficDirectionType direction, DateTime time) { return new TrafficInfo(linkId == 7 ? 30 : -1); }
            public TrafficInfo GetTrafficInfo(ulong linkId, TrafficDirectionType direction, DateTime time, Zennetia.SyraLor.TimeZone zone) { return GetTrafficInfo(linkId, direction, time); }
        }

        [Fact]
        public unsafe void TrafficAsksItsSourcesInTurnForLinkSpeeds()
        {
            GbInit.Initialize();
            // A HERE flow feed: 57.9 mph on TMC 105+04321 (both sides), held from 15 minutes before now to 15 after.
            const string feed = "<TRAFFICML_REALTIME VERSION=\"3.0\" CREATED_TIMESTAMP=\"2026-01-01T10:00:00Z\"><RWS EBU_COUNTRY_CODE=\"1\" TABLE_ID=\"5\">" +
                                "<RW LI=\"105+04321\"><TMC PC=\"4321\" QD=\"+\"/><CF TY=\"TR\" SP=\"57.9\"/></RW></RWS></TRAFFICML_REALTIME>";
            var flow = new HERERealTimeTrafficSource(XmlReader.Create(new StringReader(feed)));
            Assert.Equal(57, flow.GetTrafficInfo("105P04321", DateTime.UtcNow).GetSpeed(SpeedUnit.MilesPerHour));
            Assert.Null(flow.GetTrafficInfo("105+04322", DateTime.UtcNow));
            Assert.Null(flow.GetTrafficInfo("105+04321", DateTime.UtcNow.AddHours(1)));

            // The constructor stops at the traffic licence check (and its finaliser frees nothing); behind the
            // check, the object as Initialize leaves it.
            IGenericTrafficSource[] sources = { new LinkSpeeds(), flow };
            Assert.Throws<InvalidLicenseException>(() => new Traffic(sources));
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var traffic = (Traffic)FormatterServices.GetUninitializedObject(typeof(Traffic));
            traffic.native = NativeTrafficMethods.CreateTraffic();
            traffic.traffics = Array.ConvertAll(sources, TrafficSourceAdapterFactory.AsNativeTrafficSource);
            foreach (INativeTrafficSource source in traffic.traffics) NativeTrafficMethods.RegisterTrafficSource(traffic.native, source.UnmanagedSource);

            Assert.Equal(30 * 1.609344, traffic.GetSpeed(7, DateTime.UtcNow, SpeedUnit.KilometersPerHour), 3);
            Assert.Equal(-1, traffic.GetSpeed(8, DateTime.UtcNow, SpeedUnit.KilometersPerHour));
            // Links as the traffic renderer asks for them: link 8 carries the feed's TMC code, so the second source answers.
            var links = new LinkInfo[2];
            fixed (LinkInfo* p = links)
            {
                p[0].linkId = 7;
                p[1].linkId = 8;
                p[1].tmcs[0] = LinkIdToTMC.PackTMC("105+04321");
                p[0].time = p[1].time = (ulong)TimeConverter.ToNativeTime(DateTime.UtcNow);
                traffic.GetSpeedInt(p, 2);
            }
            Assert.Equal(new[] { 30, 57 }, Array.ConvertAll(links, l => l.trafficSpeedMph));
            traffic.Dispose();
        }
    }
}
