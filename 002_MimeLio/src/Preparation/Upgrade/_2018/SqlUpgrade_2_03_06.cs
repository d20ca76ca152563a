/*
 * Upgrade step whose overridden schema and data hooks add no commands, so Update runs only the
 * base batch and writes the version record.
 */
using EVMETOR.Core.Data;
using System.Collections.Generic;

namespace MimeLio.Preparation.Upgrade._2018
{
    public class SqlUpgrade_2_03_06 : SqlUpgradeBase, IDatabaseUpgrade
    {
        /// <summary>
        /// 升级到的版本号
        /// </summary>
        public override string Version
        {
            // Stored as the version value in t_sys_system and as versionNo in the log.
            get { return "2.04.02.1"; }
        }

        /// <summary>
        /// 需要升级数据库结构的脚本
        /// </summary>
        public override void SchemaTriggersUpdate(List<SqlCommandModel> dic)
        {
        }


        public override void SqlUpdate(List<SqlCommandModel> dic)
        {
        }
    }
}
