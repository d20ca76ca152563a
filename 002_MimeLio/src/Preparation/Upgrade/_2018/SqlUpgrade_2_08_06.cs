using EVMETOR.Core.Data;
using System.Collections.Generic;
namespace MimeLio.Preparation.Upgrade._2018
{
    class SqlUpgrade_2_08_06 : SqlUpgradeBase, IDatabaseUpgrade
    {
        /// <summary>
        /// 升级到的版本号
        /// </summary>
        public override string Version
        {
            get { return "2.08.06.1"; }
        }


        public override void SqlUpdate(List<SqlCommandModel> dic)
        {

        }
    }
}
