/*
 * Startup task at order 2, which falls between loading the configuration and the database upgrade.
 * Its helper reads one named embedded SQL resource and splits it into statement keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.Common;
using EVMETOR.Core;
using EVMETOR.Core.Data;

namespace MimeLio.Preparation
{
    /// <summary>
    /// 环境检查任务
    /// </summary>
    public class EnviroumentCheckTask : IStartupTask
    {
        /// <summary>
        /// 执行顺序，表示任务执行时的顺序，数字越小表示越优先被执行
        /// </summary>
        public int Order
        {
            get { return 2; }
        }

        /// <summary>
        /// 获取任务描述
        /// </summary>
        public string Description
        {
            get { return "环境检查任务"; }
        }

        /// <summary>
        /// 执行任务
        /// </summary>
        public void Execute()
        {
        }


        private void ReadScripts(string file, Dictionary<string, DbParameter[]> dic)
        {
            // The name must match a manifest resource exactly; otherwise an ArgumentException
            // naming the file is thrown before anything is read.
            if (!System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames().Contains(file))
                throw new ArgumentException(string.Format("找不到系统初始化文件:{0}", file));

            using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
            {
                var read = new System.IO.StreamReader(stream, Encoding.Default, true);
                string buffer = read.ReadToEnd();

                // Splits the same way as DatabaseUpgradeTask.ReadScripts: each exact GO text ends
                // a block, and empty pieces are dropped.
                var instructions = buffer.Split(new[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var ininstructions in instructions)
                {
                    var ftemp = ininstructions.TrimStart(new char[] { '\r', '\n' });
                    var temp = ftemp.TrimEnd(new char[] { '\r', '\n' });

                    //去掉SQL脚本中的注释行
                    temp = Regex.Replace(temp, "--(?<any>.+?)\r\n", "");

                    //过滤注释代码（即/**/），注释代码并不执行，无需加入脚本集合中
                    if (!temp.StartsWith("/*") || !temp.EndsWith("*/"))
                    {
                        if (!string.IsNullOrWhiteSpace(temp))
                        {
                            // Duplicate block text makes Add throw ArgumentException.
                            dic.Add(temp, null);
                        }
                    }
                }
            }
        }



    }//class
}
