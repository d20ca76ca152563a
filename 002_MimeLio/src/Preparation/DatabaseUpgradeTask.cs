/*
 * Brings the database up to the deployed program by running upgrade packages defined in code, in
 * publish-date order. Execute first stores the base version and the last applied package version
 * in EVMETORContext. It then instantiates the IDatabaseUpgrade classes the type finder returns,
 * records the newest package version as UpgradeVersion, and runs each package whose version lies
 * between the recorded one and AppVersion. Both reader methods log errors and return fallback
 * values instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;
using AlvaTo;
namespace MimeLio.Preparation
{
    /// <summary>
    /// 数据更新任务
    /// </summary>
    public class DatabaseUpgradeTask : IStartupTask
    {
        /// <summary>
        /// 执行顺序，表示任务执行时的顺序，数字越小表示越优先被执行
        /// </summary>
        public int Order
        {
            get { return 3; }
        }

        /// <summary>
        /// 获取任务描述
        /// </summary>
        public string Description
        {
            get { return "数据库更新任务"; }
        }


        public void Execute()
        {

             EVMETORContext.LastBaseVersion = GetLastBaseVersion();
             EVMETORContext.LastUpdateVersion = GetLastWebVersion();

            AppDomainTypeFinder finder = new AppDomainTypeFinder();


            // The types are instantiated twice below, once to find the newest version and once to
            // build the pending list, so each package constructor runs twice.
            var updatelst = finder.FindClassesOfType<IDatabaseUpgrade>(true).ToList();
            //取得最新升级包版本号
            var lastUpdateInfo = (from t in updatelst
                                  let instance = Activator.CreateInstance(t) as IDatabaseUpgrade
                                  select instance).OrderBy(t => AppVersion.TryParse(t.Version, true).PublishDate).ToList().LastOrDefault();
            EVMETORContext.UpgradeVersion = lastUpdateInfo == null ? AppVersion.TryParse("1.07.01.1", true) : AppVersion.TryParse(lastUpdateInfo.Version, true);

            //获取数据库所有未执行升级包列表
            var upgradeLst = (from t in updatelst
                              let instance = Activator.CreateInstance(t) as IDatabaseUpgrade
                              select instance).ToList().Where(t => t != null
                                && AppVersion.TryParse(t.Version, true) >= EVMETORContext.LastUpdateVersion
                                  && AppVersion.TryParse(t.Version, true) <= EVMETORContext.AppVersion).OrderBy(t => AppVersion.TryParse(t.Version, true).PublishDate).ToList();
            // Both bounds are inclusive, so a package equal to LastUpdateVersion runs as well as
            // one equal to AppVersion. Packages run oldest publish date first, and an exception
            // from Update stops the rest.
            foreach (var scrpt in upgradeLst)
            {
                scrpt.Update();
            }


        }
        /// <summary>
        /// Collects the statements from embedded .sql resources under the Setup.Upgrade prefix as
        /// dictionary keys with null parameters, one key per block.
        /// </summary>
        private void ReadScripts(Dictionary<string, DbParameter[]> dic)
        {
            var resources = (from n in System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames()
                             where n.StartsWith("MimeLio.Preparation.Setup.Upgrade.") && n.EndsWith(".sql")
                             select n);
            foreach (var r in resources)
            {
                using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(r))
                {
                    var read = new System.IO.StreamReader(stream, Encoding.Default, true);
                    string buffer = read.ReadToEnd();

                    // Splits on each occurrence of the exact text GO and drops empty pieces.
                    var instructions = buffer.Split(new[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var ininstructions in instructions)
                    {

                        // Only CR and LF are trimmed. For example, "\r\n-- note\r\nSELECT 1\r\n"
                        // becomes "-- note\r\nSELECT 1", and the regex below leaves "SELECT 1". A
                        // -- comment on the last line has no CRLF after trimming and is kept.
                        var ftemp = ininstructions.TrimStart(new char[] { '\r', '\n' });
                        var temp = ftemp.TrimEnd(new char[] { '\r', '\n' });

                        //去掉SQL脚本中的注释行
                        temp = Regex.Replace(temp, "--(?<any>.+?)\r\n", "");

                        //过滤注释代码（即/**/），注释代码并不执行，无需加入脚本集合中
                        if (!temp.StartsWith("/*") || !temp.EndsWith("*/"))
                        {
                            if (!string.IsNullOrWhiteSpace(temp))
                            {
                                dic.Add(temp, null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取系统最后执行升级Package的版本号
        /// </summary>
        /// <returns>版本号</returns>
        public AppVersion GetLastWebVersion()
        {
            try
            {
                MsSqlHelper db = new MsSqlHelper(Config.Instance.DbConnectionString);

                string strSql = string.Format("SELECT sys_var_value FROM t_sys_system WHERE sys_var_id = '{0}' ", Constant.Version_Name);

                object obj = db.ExecuteQueryAsSingle(strSql, CommandType.Text, null);
                // A missing row, a blank value and a failed query all give the same fixed default
                // version.
                if (obj == null || string.IsNullOrWhiteSpace(obj.ToString()))
                    return AppVersion.TryParse("1.05.01.1", true);

                
                return AppVersion.TryParse(obj.ToString(), true);
            }
            catch (Exception ex)
            {
                Logger.Error("获取用户最后更新版本号出错，已返回默认值", ex);
                return AppVersion.TryParse("1.05.01.1", true);
            }
        }
        /// <summary>
        /// 获取最后更新的基础数据库版本号
        /// </summary>
        /// <returns>版本号</returns>
        public string GetLastBaseVersion()
        {
            try
            {
                MsSqlHelper db = new MsSqlHelper(Config.Instance.DbConnectionString);

                // Any key containing DataBase_Version matches, and only the last eight characters
                // of its value come back; for ABC12345678 that is 12345678.
                string strSql = "select RIGHT(sys_var_value,8) from t_sys_system where sys_var_id like '%DataBase_Version%' ";

                object obj = db.ExecuteQueryAsSingle(strSql, CommandType.Text, null);
                // An empty string here is what CheckBaseVersion and CheckVersion treat as having
                // no base version.
                if (obj == null || string.IsNullOrWhiteSpace(obj.ToString()))
                    return string.Empty;

                return obj.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error("获取最后基础数据库更新版本号出错", ex);
                return string.Empty;
            }
        }
    }
}
