using System.Collections.Generic;
using EVMETOR.Core;
using AlvaTo.Models;
using AlvaTo.Models.Sys;

namespace AlvaTo.Common
{
    /// <summary>
    /// 系统参数服务(t_sys_system)
    /// </summary>
    public interface ISysParameterService
    {
        /// <summary>
        /// 获取最后更新的网站版本号
        /// </summary>
        /// <returns></returns>
        AppVersion GetLastWebVersion();

        /// <summary>
        /// 获取金额、单价、数量的小数位数
        /// </summary>
        /// <returns></returns>
        SysCommonModel GetSysCommonModel();

        /// <summary>
        /// 获取指定系统设置的值，如果获取不到则使用defalutValue替代
        /// </summary>
        /// <param name="sysId"></param>
        /// <param name="defalutValue"></param>
        /// <returns></returns>
        string GetSysValue(string sysId, string defalutValue);

        /// <summary>
        /// 获取个性化网站配置
        /// </summary>
        /// <returns></returns>
        IList<SysParameterModel> GetMySysConfig();

        /// <summary>
        /// 更新logo
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel UpdateLogo(SysConfigModel model);
    }
}
