using EVMETOR.Core.Data;
using System.Collections.Generic;

namespace MimeLio.Preparation.Upgrade._2018
{
    class SqlUpgrade_2_05_28 : SqlUpgradeBase, IDatabaseUpgrade
    {
        /// <summary>
        /// 升级到的版本号
        /// </summary>
        public override string Version
        {
            get { return "2.05.28.1"; }
        }


        /// <summary>
        /// Empty override, so no function scripts are added for this release.
        /// </summary>
        public override void FunctionsUpdate(List<SqlCommandModel> dic)
        {
        }

        public override void SqlUpdate(List<SqlCommandModel> dic)
        {

        }
    }
}
