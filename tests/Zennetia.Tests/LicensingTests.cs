using Xunit;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;

namespace Zennetia.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void TheLicenceCheckRefusesEveryFeature()
        {
            // No licence is installed: the provider finds none, so every check stays closed.
            var refused = Assert.Throws<InvalidLicenseException>(() => SyraLorLicense.CheckCanUseTraffic());
            Assert.Equal("Failed to validate license", refused.Message);
            Assert.Throws<InvalidLicenseException>(() => SyraLorLicense.CheckCanCluster());
        }
    }
}
