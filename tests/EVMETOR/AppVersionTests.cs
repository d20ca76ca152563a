using System;
using System.Linq;
using EVMETOR.Core;
using Xunit;

namespace Backend.Tests.EVMETOR
{
    // The version rules DatabaseUpgradeTask and EVMETORContext.CheckVersion rest on.
    public class AppVersionTests
    {
        [Theory]
        [InlineData("1.07.01.1", 2017, 7, 1)]   // package text
        [InlineData("2.7.02.1", 2018, 7, 2)]    // unpadded month
        [InlineData("2.9.6.1", 2018, 9, 6)]     // assembly version text
        public void PublishDateComesFromTheText(string text, int year, int month, int day)
        {
            var version = AppVersion.TryParse(text, true);

            Assert.Equal(new DateTime(year, month, day), version.PublishDate);
            Assert.Equal(text, version.ToString());
        }

        [Fact]
        public void PackagesBetweenLastUpdateAndAppVersionRunInPublishDateOrder()
        {
            // As DatabaseUpgradeTask.Execute selects them (package versions of Preparation/Upgrade).
            var packages = new[] { "2.06.04.1", "1.07.01.1", "2.05.21.1", "2.04.02.1", "2.07.09.1", "2.05.14.1", "2.07.02.1", "1.08.21.1" };
            var lastUpdate = AppVersion.TryParse("2.05.14.1", true);
            var app = AppVersion.TryParse("2.7.2.1", true);

            var run = packages.Where(p => AppVersion.TryParse(p, true) >= lastUpdate && AppVersion.TryParse(p, true) <= app)
                              .OrderBy(p => AppVersion.TryParse(p, true).PublishDate).ToList();

            Assert.Equal(new[] { "2.05.14.1", "2.05.21.1", "2.06.04.1", "2.07.02.1" }, run);
            Assert.True(app == AppVersion.TryParse("2.07.02.1", true));
            Assert.True(app < AppVersion.TryParse("2.07.09.1", true));
            Assert.True(app != AppVersion.TryParse("2.07.02.2", true));
        }

        [Theory]
        [InlineData("")]
        [InlineData("2.05.x.1")]
        [InlineData("1.2.3.4.5")]
        public void TextThatIsNoVersionGivesNull(string text)
        {
            Assert.Null(AppVersion.TryParse(text, true));
        }
    }
}
