using EVMETOR.Core.Data;
using System.Collections.Generic;

namespace MimeLio.Preparation.Upgrade._2018
{
    public class SqlUpgrade_2_03_20 : SqlUpgradeBase, IDatabaseUpgrade
    {
        /// <summary>
        /// 升级到的版本号
        /// </summary>
        public override string Version
        {
            get { return "2.04.02.1"; }
        }

        /// <summary>
        /// No data changes; the step only writes the version row.
        /// </summary>
        public override void SqlUpdate(List<SqlCommandModel> dic)
        {
        }
    }
}
