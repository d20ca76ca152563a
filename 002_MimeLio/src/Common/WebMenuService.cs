/*
 * Reads the website menus of one menu class from t_web_menu, ordered by sort number;
 * WebUserService turns these rows into the menus of the document, wholesale and franchise systems.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using AlvaTo.Common;
using AlvaTo.Models.Sys;

namespace MimeLio.Common
{
    /// <summary>
    /// 网站菜单(t_web_menu)
    /// </summary>
    public class WebMenuService : ServiceBase, IWebMenuService
    {
        /// <summary>
        /// 数据库操作类
        /// </summary>
        private IDatabaseHelper _helper;

        public WebMenuService(IDatabaseHelper helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// 按菜单类别获取菜单，按排序号排列
        /// </summary>
        /// <param name="menuClass">菜单类别</param>
        /// <returns></returns>
        public IList<WebMenuModel> GetListByClass(string menuClass)
        {
            // Each column is aliased to a WebMenuModel property name so ExecuteQueryAsList can
            // fill the models by name; ORDER BY sort_no fixes the order that callers keep when
            // they build menus.
            var sql = @"SELECT menu_id AS MenuId, menu_name AS MenuName, menu_type AS MenuType, menu_class AS MenuClass, menu_icon AS MenuIcon,
                            menu_url AS MenuUrl, parent_id AS ParentId, is_show_page AS IsShowPage, is_show_admin AS IsShowAdmin, sort_no AS SortNo,
                            other1 AS Other1, other2 AS Other2, other3 AS Other3, other4 AS Other4, other5 AS Other5
                        FROM t_web_menu WHERE menu_class = @menu_class ORDER BY sort_no";
            // The class is passed as VarChar of size 5, so a longer class value would not match
            // any row as given.
            return _helper.ExecuteQueryAsList<WebMenuModel>(sql, CommandType.Text,
                new SqlParameter("@menu_class", menuClass) { SqlDbType = SqlDbType.VarChar, Size = 5 });
        }
    }
}
