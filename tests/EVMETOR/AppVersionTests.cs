/*
 * Replays the package selection on version strings: keep the versions between the last update and
 * the app version, both ends included, then order them by PublishDate.
 */
using System.Linq;
using EVMETOR.Core;
using Xunit;

namespace Backend.Tests.EVMETOR
{
    // The version order DatabaseUpgradeTask rests on.
    public class AppVersionTests
    {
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
    }
}
