using EVMETOR.Core.Data;
using System.Collections.Generic;

namespace MimeLio.Preparation.Upgrade._2018
{
    public class SqlUpgrade_2_09_06 : SqlUpgradeBase, IDatabaseUpgrade
    {
        /// <summary>
        /// 升级到的版本号
        /// </summary>
        public override string Version
        {
            get { return "2.09.06.1"; }
        }

        /// <summary>
        /// 需要升级数据库结构的脚本
        /// </summary>
        public override void SchemaTriggersUpdate(List<SqlCommandModel> dic)
        {
        }

        /// <summary>
        /// 函数变化
        /// </summary>
        /// <param name="dic"></param>
        public override void FunctionsUpdate(List<SqlCommandModel> dic)
        {
             
        }

        /// <summary>
        /// The view hook is not overridden, so with this empty body no group adds commands before
        /// the version record.
        /// </summary>
        public override void ProceduresUpdate(List<SqlCommandModel> dic)
        {

        }

        public override void SqlUpdate(List<SqlCommandModel> dic)
        {

        }
    }
}
