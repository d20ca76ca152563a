/*
 * Startup task at order 4 that fills the object container in four fixed steps: foundation objects,
 * interceptors, data provider, then business services. It comes after the database upgrade task
 * (order 3) and before the mapping task (order 5).
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;

namespace MimeLio.Preparation
{
    /// <summary>
    ///  对象注册任务
    /// </summary>
    public class ObjectRegistationTask : IStartupTask
    {
        /// <summary>
        /// 执行顺序，表示任务执行时的顺序，数字越小表示越优先被执行
        /// </summary>
        public int Order
        {
            get { return 4; }
        }

        /// <summary>
        /// 获取任务描述
        /// </summary>
        public string Description
        {
            get { return "对象注册任务"; }
        }


        /// <summary>
        /// 执行任务
        /// </summary>
        public void Execute()
        {
            ObjectRegistation.RegistFoundation();
            ObjectRegistation.RegistInterceptors();
            ObjectRegistation.RegistDataProvider();
            ObjectRegistation.RegistBusinessService();
        }





    }//class
}
