using System.Collections.Generic;
using AlvaTo.Models;
using AlvaTo.Models.Sys;

namespace AlvaTo.Common
{
    /// <summary>
    /// 网站用户服务(t_sys_webuser)
    /// </summary>
    public interface IWebUserService
    {
        /// <summary>
        /// 根据用户编号获取网站用户
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        WebUserModel GetModel(string userId);

        /// <summary>
        /// 登录校验，成功时Data为用户编号
        /// </summary>
        /// <param name="userName">登录名</param>
        /// <param name="encryptedPassword">已加密的密码</param>
        /// <returns></returns>
        WebResponseModel ValidateLogin(string userName, string encryptedPassword);

        /// <summary>
        /// 当前用户在当前登录系统下的菜单
        /// </summary>
        /// <returns></returns>
        IList<RoleMenuModel> GetUserMenuList();

        /// <summary>
        /// 修改密码(密码已加密)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel UpdatePassword(OperatorSetPwdModel model);
    }
}
