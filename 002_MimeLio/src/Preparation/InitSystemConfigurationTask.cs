/*
 * Runs first among the startup tasks, at order 1, and loads the configuration file into the shared
 * Config.Instance. DatabaseUpgradeTask, at order 3, reads its connection string from that same
 * instance.
 */
using System.Data.Common;
using EVMETOR.Core;
using EVMETOR.Core.Data;

namespace MimeLio.Preparation
{
    /// <summary>
    /// 系统基础数据及基本变量配置
    /// </summary>
    public class InitSystemConfigurationTask : IStartupTask
    {
        /// <summary>
        /// 执行顺序，表示任务执行时的顺序，数字越小表示越优先被执行
        /// </summary>
        public int Order
        {
            get { return 1; }
        }

        /// <summary>
        /// 获取任务描述
        /// </summary>
        public string Description
        {
            get { return "初始化系统配置任务"; }
        }

        /// <summary>
        /// 执行任务
        /// </summary>
        public void Execute()
        {

            Config config = Config.Instance;
            config.LoadConfigFromFile();
        }

    }//class
}
