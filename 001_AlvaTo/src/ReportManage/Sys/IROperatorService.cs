using System;
using System.Collections.Generic;
using AlvaTo.Models.Sys;

namespace AlvaTo.ReportManage.Sys
{
    /// <summary>
    /// Operator account and menu lookups.
    /// </summary>
    public interface IROperatorService
    {
        /// <summary>
        /// 获取操作员帐号信息
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        OperatorModel GetOperatorById(String operId);
        /// <summary>
        /// 获取操作员菜单信息
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        IList<RoleMenuModel> GetOperatorMenus(String operId);
        /// <summary>
        /// Resolves an operator id from a web report flag and a numeric report id.
        /// </summary>
        string GetOperIdByWebRepflag(string web_repflag,int reportId);
    }
}
