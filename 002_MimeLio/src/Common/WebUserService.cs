/*
 * Checks website-user logins against t_sys_webuser, loads and caches a user's profile, builds the
 * menu list for the system the user is logged into, and changes a user's password. Login compares
 * the already-encrypted password in SQL and then checks web_status. Menus come from the supplier
 * or report operator services or from WebMenuService, and are merged without duplicate menu ids. A
 * password change drops the cached profile, so the next GetModel reads the table again.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EVMETOR.Core.Data;
using AlvaTo;
using AlvaTo.Common;
using AlvaTo.Models;
using AlvaTo.Models.Sys;
using AlvaTo.ReportManage.Sys;
using AlvaTo.Supplier.Sys;
using AlvaTo.Utils;

namespace MimeLio.Common
{
    /// <summary>
    /// 网站用户(t_sys_webuser)：登录校验、用户信息、菜单、修改密码。
    /// 密码以SIEncrypt.Encrypt加密后保存和传入；web_status为'1'的用户才可登录。
    /// </summary>
    public class WebUserService : ServiceBase, IWebUserService
    {
        /// <summary>
        /// 网站用户模型缓存KEY
        /// </summary>
        public const string WEBUSER_MODEL_CACHE_KEY = "webuser_model_{0}";

        /// <summary>
        /// 数据库操作类
        /// </summary>
        private IDatabaseHelper _helper;

        public WebUserService(IDatabaseHelper helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// 根据用户编号获取网站用户(不含密码)，结果按用户编号缓存
        /// </summary>
        /// <param name="userId">用户编号(web_id)</param>
        /// <returns>不存在时为null</returns>
        public WebUserModel GetModel(string userId)
        {
            // A blank id returns null at once, so no cache key is built and no query is run.
            if (string.IsNullOrWhiteSpace(userId))
            {
                return null;
            }
            // The key holds the user id, so each user has an entry of their own; for example, user
            // "000123" is cached under "webuser_model_000123".
            var key = string.Format(WEBUSER_MODEL_CACHE_KEY, userId);
            // The query inside the delegate runs only when the cache has no entry for the key;
            // otherwise the cached model is returned without touching the database.
            return EVMETORContext.Current.CacheManager.TryGet<WebUserModel>(key, () =>
            {
                // The web_pwd column is not selected, so a cached model never holds the password;
                // RTRIM strips padding from the fixed-width text columns.
                var sql = @"SELECT RTRIM(web_id) AS WebId, RTRIM(web_name) AS WebName, supcust_flag AS SupcustFlag, report_flag AS ReportFlag,
                                wholesale_flag AS WholesaleFlag, sheet_flag AS SheetFlag, branch_flag AS BranchFlag,
                                RTRIM(login_supcust) AS LoginSupcust, RTRIM(login_report) AS LoginReport, RTRIM(login_wholesale) AS LoginWholesale,
                                RTRIM(login_sheet) AS LoginSheet, RTRIM(login_branch) AS LoginBranch, index_flag AS IndexFlag,
                                RTRIM(sheet_branch) AS sheet_branch, web_status AS WebStatus
                            FROM t_sys_webuser WHERE web_id = @web_id";
                // FirstOrDefault yields null when no row has this web_id.
                return _helper.ExecuteQueryAsList<WebUserModel>(sql, CommandType.Text,
                    new SqlParameter("@web_id", userId) { SqlDbType = SqlDbType.VarChar, Size = 6 }).FirstOrDefault();
            });
        }

        /// <summary>
        /// 登录校验：用户名与加密后的密码一致且用户已启用时成功，Data为用户编号
        /// </summary>
        /// <param name="userName">登录名(web_name)</param>
        /// <param name="encryptedPassword">SIEncrypt.Encrypt加密后的密码</param>
        /// <returns></returns>
        public WebResponseModel ValidateLogin(string userName, string encryptedPassword)
        {
            // An empty or blank name is refused before any query is run.
            if (string.IsNullOrWhiteSpace(userName))
            {
                return new WebResponseModel { Success = false, Message = "请输入用户名!" };
            }
            // The name and the encrypted password are both matched in SQL, so a wrong password and
            // an unknown name give the same empty result.
            var sql = @"SELECT RTRIM(web_id) AS WebId, web_status AS WebStatus FROM t_sys_webuser WHERE web_name = @web_name AND web_pwd = @web_pwd";
            // The name is trimmed before matching, and a null password is sent as an empty string,
            // so a null never reaches the parameter.
            var user = _helper.ExecuteQueryAsList<WebUserModel>(sql, CommandType.Text,
                new SqlParameter("@web_name", userName.Trim()) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@web_pwd", encryptedPassword ?? string.Empty) { SqlDbType = SqlDbType.VarChar, Size = 20 }).FirstOrDefault();
            // The credentials are checked before the status, so a disabled user who gives a wrong
            // password gets the wrong-password message, not the disabled one.
            if (user == null)
            {
                return new WebResponseModel { Success = false, Message = "用户名或密码错误!" };
            }
            // Only web_status "1" may log in; any other value, null included, counts as disabled.
            if (user.WebStatus != "1")
            {
                return new WebResponseModel { Success = false, Message = "该用户已停用!" };
            }
            return new WebResponseModel { Success = true, Data = user.WebId };
        }

        /// <summary>
        /// 当前用户在当前登录系统下的菜单：供应商系统按经营方式取菜单，报表系统取报表操作员菜单，
        /// 单据、批发、加盟系统取该类别的网站菜单；入口页(不属于任何系统)取该网站用户已开通的各系统的菜单。
        /// </summary>
        /// <returns></returns>
        public IList<RoleMenuModel> GetUserMenuList()
        {
            // With no logged-in user, or a login system that no case covers, this empty list is
            // returned.
            var menus = new List<RoleMenuModel>();
            var user = EVMETORContext.Current.CurrentUser;
            if (user == null)
            {
                return menus;
            }
            var container = EVMETORContext.Current.Container;
            // The menu source is chosen by the system the current login belongs to.
            switch (Utility.GetLoginSystem())
            {
                case CommonEnum.SystemType.Supplier:
                    AddMenus(menus, container.Get<ISOperatorService>().GetOperatorMenus(user.OperType));
                    break;
                case CommonEnum.SystemType.Report:
                    AddMenus(menus, container.Get<IROperatorService>().GetOperatorMenus(user.OperId));
                    break;
                case CommonEnum.SystemType.Sheet:
                case CommonEnum.SystemType.Wholesale:
                case CommonEnum.SystemType.Branch:
                    // The system type picks the menu class through SystemMenuClass: Sheet gives
                    // "B", Wholesale "W" and Branch "F".
                    AddMenus(menus, GetClassMenus(SystemMenuClass[Utility.GetLoginSystem()]));
                    break;
                // On the entry page the menus of every system whose flag is "1" are merged in a
                // fixed order: supplier, report, document, wholesale, franchise.
                case CommonEnum.SystemType.Default:
                    if (user.SupcustFlag == "1")
                    {
                        // The supplier operator is looked up by the user's LoginSupcust, and its
                        // OperType selects the menus; if no operator is found, supplier menus are
                        // skipped.
                        var supplier = container.Get<ISOperatorService>().GetOperatorById(user.LoginSupcust);
                        if (supplier != null)
                        {
                            AddMenus(menus, container.Get<ISOperatorService>().GetOperatorMenus(supplier.OperType));
                        }
                    }
                    if (user.ReportFlag == "1")
                    {
                        // Report menus are fetched with the user's LoginReport as the operator id.
                        AddMenus(menus, container.Get<IROperatorService>().GetOperatorMenus(user.LoginReport));
                    }
                    if (user.SheetFlag == "1")
                    {
                        AddMenus(menus, GetClassMenus(SystemMenuClass[CommonEnum.SystemType.Sheet]));
                    }
                    if (user.WholesaleFlag == "1")
                    {
                        AddMenus(menus, GetClassMenus(SystemMenuClass[CommonEnum.SystemType.Wholesale]));
                    }
                    if (user.BranchFlag == "1")
                    {
                        AddMenus(menus, GetClassMenus(SystemMenuClass[CommonEnum.SystemType.Branch]));
                    }
                    break;
            }
            return menus;
        }

        /// <summary>
        /// 单据、批发、加盟系统的网站菜单类别(t_web_menu.menu_class)
        /// </summary>
        private static readonly IDictionary<CommonEnum.SystemType, string> SystemMenuClass = new Dictionary<CommonEnum.SystemType, string>
        {
            { CommonEnum.SystemType.Sheet, "B" },
            { CommonEnum.SystemType.Wholesale, "W" },
            { CommonEnum.SystemType.Branch, "F" }
        };

        /// <summary>
        /// 某一类别的网站菜单
        /// </summary>
        private static IList<RoleMenuModel> GetClassMenus(string menuClass)
        {
            // The container resolves IWebMenuService, and each web menu row is copied into a
            // RoleMenuModel in the sort_no order of the query.
            return EVMETORContext.Current.Container.Get<IWebMenuService>().GetListByClass(menuClass).Select(r => new RoleMenuModel
            {
                Id = r.MenuId,
                Name = r.MenuName,
                Url = r.MenuUrl,
                ParentId = r.ParentId,
                IconCls = r.MenuIcon,
                Type = r.MenuType,
                Order = r.SortNo,
                IsShowPage = r.IsShowPage
            }).ToList();
        }

        /// <summary>
        /// 加入尚未加入的菜单(按菜单编号)
        /// </summary>
        private static void AddMenus(List<RoleMenuModel> menus, IList<RoleMenuModel> items)
        {
            // A null source adds nothing.
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                // A menu is added only if its Id is not in the list yet, so the earlier source
                // wins: if the report and document menus both hold Id 10, the report one is kept.
                // Duplicates within one source are dropped the same way, because the list grows
                // while it is scanned.
                if (!menus.Any(m => m.Id == item.Id))
                {
                    menus.Add(item);
                }
            }
        }

        /// <summary>
        /// 修改当前网站用户的密码，原密码与新密码均为加密后的值
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel UpdatePassword(OperatorSetPwdModel model)
        {
            var user = EVMETORContext.Current.CurrentUser;
            // A missing model, no current user, or a current user without a WebId gives the
            // lost-login message before any query.
            if (model == null || user == null || string.IsNullOrWhiteSpace(user.WebId))
            {
                return new WebResponseModel { Success = false, Message = "您的登录信息已丢失,请重新登录后操作!" };
            }
            // The old password is checked by counting rows that match both id and encrypted
            // password.
            var checkSql = "SELECT COUNT(1) FROM t_sys_webuser WHERE web_id = @web_id AND web_pwd = @web_pwd";
            var count = _helper.ExecuteQueryAsSingle(checkSql, CommandType.Text,
                new SqlParameter("@web_id", user.WebId) { SqlDbType = SqlDbType.VarChar, Size = 6 },
                new SqlParameter("@web_pwd", model.OldPassword ?? string.Empty) { SqlDbType = SqlDbType.VarChar, Size = 20 });
            // A count that TryInt turns into 0 means the old password does not match, and nothing
            // is updated.
            if (AlvaTo.Extensions.TryInt(count) == 0)
            {
                return new WebResponseModel { Success = false, Message = "原密码不正确!" };
            }
            var sql = "UPDATE t_sys_webuser SET web_pwd = @web_pwd WHERE web_id = @web_id";
            // A null new password is stored as an empty string.
            _helper.ExecuteNonQuery(sql, CommandType.Text,
                new SqlParameter("@web_pwd", model.NewPassword ?? string.Empty) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                new SqlParameter("@web_id", user.WebId) { SqlDbType = SqlDbType.VarChar, Size = 6 });
            // The cached profile of this user is removed, so the next GetModel reloads it from the
            // table.
            EVMETORContext.Current.CacheManager.Remove(string.Format(WEBUSER_MODEL_CACHE_KEY, user.WebId));
            return new WebResponseModel { Success = true, Message = "密码修改成功!" };
        }
    }
}
