using System.IO;
using System.Xml;
using Xunit;
using Zennetia.SyraLor;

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
        }
    }
}
