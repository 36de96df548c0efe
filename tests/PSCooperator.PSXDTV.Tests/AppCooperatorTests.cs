using System;
using Xunit;
using daldenia.PureSpace.Cooperator;

namespace PSCooperator.PSXDTV.Tests
{
    public class AppCooperatorTests
    {
        [Fact]
        public void ReportsItsIdentityFromTheEmbeddedResources()
        {
            AppCooperator coop = new AppCooperator();

            Assert.Equal(new Guid("564de664-3242-4a6c-b23d-8a92ff46cf28"), coop.AppID);
            Assert.Equal("PureSpace TV (PSXDTV)", coop.Name);
            Assert.Equal("TV", coop.ShortName);
            Assert.Equal("Watch and record TV with the PSXDTV application.", coop.Description);
        }
    }
}
