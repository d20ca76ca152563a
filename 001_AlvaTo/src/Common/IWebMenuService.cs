using System.Collections.Generic;
using AlvaTo.Models.Sys;

namespace AlvaTo.Common
{
    /// <summary>
    /// 网站菜单服务(t_web_menu)
    /// </summary>
    public interface IWebMenuService
    {
        /// <summary>
        /// 按菜单类别获取菜单
        /// </summary>
        /// <param name="menuClass"></param>
        /// <returns></returns>
        IList<WebMenuModel> GetListByClass(string menuClass);
    }
}
