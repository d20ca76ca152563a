/*
 * Upgrade step whose function and data hooks add nothing, so Update runs only the base log-table
 * batch and writes its Version as the recorded database version.
 */
using EVMETOR.Core.Data;
using System.Collections.Generic;

namespace MimeLio.Preparation.Upgrade._2018
{
    public class SqlUpgrade_2_04_18 : SqlUpgradeBase, IDatabaseUpgrade
    {
        /// <summary>
        /// 升级到的版本号
        /// </summary>
        public override string Version
        {
            get { return "2.04.02.1"; }
        }


        public override void FunctionsUpdate(List<SqlCommandModel> dic)
        {
        }

        public override void SqlUpdate(List<SqlCommandModel> dic)
        {

        }
    }
}
