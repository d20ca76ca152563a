/*
 * Runs one versioned database upgrade against SQL Server in two batches. Update first picks the
 * database parameter name from the joined system type and builds a helper from the configured
 * connection string. It then runs a base batch that makes sure the version log table and its
 * web_sys_name column exist. Next it collects the subclass scripts in a fixed order, appends a
 * version-record command, and runs them all as a second batch. Subclasses supply Version and
 * override the empty hooks to append commands to the shared list, and the version command then
 * writes Version into t_sys_system and logs the change.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;

namespace MimeLio.Preparation.Upgrade
{
    public abstract class SqlUpgradeBase : ISqlUpgrade
    {
        /// <summary>
        /// Replaced with a new helper on each Update call and used only inside it.
        /// </summary>
        private MsSqlHelper _dbHelper;
        /// <summary>
        /// 升级到的版本号
        /// </summary>
        public abstract string Version { get; }

        /// <summary>
        /// 回退
        /// </summary>
        public virtual void Rollback()
        {
        }

        public virtual void Update()
        {
            // The name chosen here is read later by VersionUpdate as web_sys_name, so it must be
            // set before the scripts are built; for any other system type the previous value
            // stays.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3)
            {
                AlvaTo.Constant.DB_Parameter_Name = "web_issyytprov3";
            }
            else if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3)
            {
                AlvaTo.Constant.DB_Parameter_Name = "web_issyytv3";
            }
            else if (SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                AlvaTo.Constant.DB_Parameter_Name = "web_isszmv10";
            }
            _dbHelper = new MsSqlHelper(Config.Instance.DbConnectionString);
            var baseSqlCommands = new List<SqlCommandModel>();
            // The base batch runs on its own and always first, so the log table and column exist
            // before the version command's IF EXISTS check looks for them.
            BaseDataUpdate(baseSqlCommands);

            // 执行基础sql
            _dbHelper.ExecuteNonQuery(baseSqlCommands);
            var sqlCommands = new List<SqlCommandModel>();
            LoadScripts(sqlCommands);
            // The version record is appended after all subclass scripts, so it comes last in the
            // batch.
            VersionUpdate(sqlCommands);
            if (sqlCommands.Count == 0) return;
            _dbHelper.ExecuteNonQuery(sqlCommands);
        }

        /// <summary>
        /// update script
        /// </summary>
        /// <returns></returns>
        public void LoadScripts(List<SqlCommandModel> dic)
        {
            // The hooks are called in this order, so commands in later groups can rely on tables,
            // functions or views that earlier groups create.
            SchemaTriggersUpdate(dic);
            FunctionsUpdate(dic);

            ViewUpdate(dic);
            ProceduresUpdate(dic);
            SqlUpdate(dic);
        }

        /// <summary>
        /// U schema变更，表结构新增等变更
        /// </summary>
        public virtual void SchemaTriggersUpdate(List<SqlCommandModel> dic)
        {
            //可在子类重写
        }

        /// <summary>
        /// This hook and the ones below add nothing by default, so a subclass that leaves them
        /// alone still records its version.
        /// </summary>
        public virtual void FunctionsUpdate(List<SqlCommandModel> dic)
        {
            //可在子类重写
        }

        public virtual void ViewUpdate(List<SqlCommandModel> dic)
        {
            //可在子类重写
        }

        public virtual void ProceduresUpdate(List<SqlCommandModel> dic)
        {
            //可在子类重写
        }

        /// <summary>
        /// I 基础数据增加
        /// </summary>
        public virtual void SqlUpdate(List<SqlCommandModel> dic)
        {
            //可在子类重写
        }

        /// <summary>
        /// 升级数据SQL
        /// </summary>
        public void VersionUpdate(List<SqlCommandModel> dic)
        {
            dic.Add(new SqlCommandModel()
            {
                Sql = string.Format(@"IF NOT EXISTS(SELECT 1 FROM t_sys_system WHERE sys_var_id='{2}')  
                            BEGIN                                
	                            INSERT INTO dbo.t_sys_system ( sys_var_id , sys_var_value ,sys_var_name ) VALUES  ( '{2}' , '{0}' ,'{4}')
                                IF EXISTS(select 1 from syscolumns where id=object_id('t_web_version_log') and name='web_sys_name')
                                BEGIN
                                    INSERT INTO t_web_version_log(prevVersionNo,versionNo,webVersionNo,web_sys_name) VALUES ('0.0.0.0','{0}','{1}','{3}')
                                END
                            END 
                            ELSE
                            BEGIN
                                IF EXISTS(select 1 from syscolumns where id=object_id('t_web_version_log') and name='web_sys_name')
                                BEGIN
                                    INSERT INTO t_web_version_log(prevVersionNo,versionNo,webVersionNo,web_sys_name) SELECT sys_var_value,'{0}','{1}','{3}' FROM t_sys_system WHERE sys_var_id= '{2}' 
                                END	                            
                                UPDATE t_sys_system SET sys_var_value = '{0}',sys_var_name='{4}' WHERE sys_var_id = '{2}'
                            END",
                    Version,
                    EVMETORContext.AppVersion,
                    AlvaTo.Constant.Version_Name, AlvaTo.Constant.DB_Parameter_Name,"在线商务平台")
            });
        }

        /// <summary>
        /// Both commands check for existence first, so running them on every upgrade is harmless.
        /// </summary>
        public void BaseDataUpdate(List<SqlCommandModel> dic)
        {
            dic.Add(new SqlCommandModel(@"IF NOT EXISTS(select 1 from sysobjects where id = object_id('t_web_version_log') and type = 'U')
                BEGIN
	                create table t_web_version_log (
                       flowId               int                  identity,
                       prevVersionNo        varchar(60)          not null,
                       versionNo            varchar(60)          not null,
                       webVersionNo         varchar(60)          not null,
                       update_date          datetime             not null default getdate(),
                       web_sys_name         varchar(30)          null,
                       constraint PK_T_WEB_VERSION_LOG primary key (flowId)
                    )
                END "));
            // Adds the column when the table exists but lacks it; a table created by the command
            // above already has it.
            dic.Add(new SqlCommandModel(@"if not exists(select 1 from syscolumns where id=object_id('t_web_version_log') and name='web_sys_name') 
                   BEGIN 
                        ALTER TABLE t_web_version_log ADD web_sys_name varchar(30)
                   END"));
        }
    }
}
