using EVMETOR.Core.Data;
using System.Collections.Generic;

namespace MimeLio.Preparation.Upgrade._2018
{
    /// <summary>
    /// The name has no leading zero, but the version recorded is 2.07.16.1.
    /// </summary>
    class SqlUpgrade_2_7_16 : SqlUpgradeBase, IDatabaseUpgrade
    {
        public override string Version
        {
            get { return "2.07.16.1"; }
        }

        /// <summary>
        /// Empty, so only the version row is written.
        /// </summary>
        public override void SqlUpdate(List<SqlCommandModel> dic)
        {

        }

    }
}
