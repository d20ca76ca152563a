using EVMETOR.Core.Data;

namespace MimeLio.Preparation.Upgrade._2018
{
    class SqlUpgrade_2_06_25 : SqlUpgradeBase, IDatabaseUpgrade
    {
        public override string Version
        {
            get { return "2.06.25.1"; }
        }

    }
}
