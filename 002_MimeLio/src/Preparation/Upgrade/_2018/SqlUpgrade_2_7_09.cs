using EVMETOR.Core.Data;

namespace MimeLio.Preparation.Upgrade._2018
{
    /// <summary>
    /// The name has no leading zero, but the version recorded is 2.07.09.1.
    /// </summary>
    class SqlUpgrade_2_7_09 : SqlUpgradeBase, IDatabaseUpgrade
    {
        public override string Version
        {
            get { return "2.07.09.1"; }
        }

    }
}
