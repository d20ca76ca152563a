/*
 * Keeps one process-wide context and the static version values that decide whether the database
 * matches the deployed program. The first read of Current builds the context under _initLock, and
 * the constructor runs AppInitialization before the instance is stored. CurrentUser rebuilds the
 * operator on every read from the forms-authentication ticket. The JSON user data selects a web
 * user, and the login system chooses which operator service and login id turn it into an
 * OperatorModel. DatabaseUpgradeTask.Execute fills LastBaseVersion, LastUpdateVersion and
 * UpgradeVersion. The static CheckVersion compares them with AppVersion and LocalVersion and
 * returns a message on a mismatch, or an empty string otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Web;
using Newtonsoft.Json;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Caching;
using EVMETOR.Core.Data.Query;
using System.Web.UI;

using AlvaTo;
using static AlvaTo.CommonEnum;
using AlvaTo.Models;
using AlvaTo.Models.Sys;
using AlvaTo.Utils;
using AlvaTo.Common;
using AlvaTo.Supplier.Sys;
using AlvaTo.Wholesale.Sys;
using AlvaTo.ReportManage.Sys;
using MimeLio.Preparation;


namespace MimeLio
{
 /// <summary>
    /// 运行上下文，系统中被认作需要全局维护的量都可以放在这里
    /// </summary>
    public class EVMETORContext : IContext
    {
        /// <summary>
        /// 当前程序发布版本
        /// </summary>
        public static AppVersion AppVersion { get; set; }

        /// <summary>
        /// 改程序支持数据库最低版本号
        /// </summary>
        public static AppVersion LastUpdateVersion { get; set; }

        /// <summary>
        /// 最后更新的基础数据库版本号
        /// </summary>
        public static string LastBaseVersion { get; set; }

        /// <summary>
        /// 当前发布包 版本号
        /// </summary>
        public static string LocalVersion { get; set; }
        

        /// <summary>
        /// 当前升级包 版本号
        /// </summary>
        public static AppVersion UpgradeVersion { get; set; }




        /// <summary>
        /// 私有构造，请调用Current 进行初始化
        /// </summary>
        private EVMETORContext()
        {
            //初始化设置
            AppInitialization t = new AppInitialization();
            // The setter is private and this is its only assignment, so this list object is the
            // one Settings holds for the life of the context; it exists before t.Initialize runs.
            this.Settings = new List<ISetting>();
           
            
            // The new object reaches Singleton<IContext>.Instance only after this constructor,
            // including t.Initialize, has returned, so until then Current still sees no instance.
            t.Initialize();
        }

        /// <summary>
        /// Only Current takes this lock; calls to Initialize made directly do not go through it.
        /// </summary>
        private static readonly object _initLock = new object();

        /// <summary>
        /// 维护系统的Context指针
        /// </summary>
        public static IContext Current
        {
            get
            {
                // The null check is repeated under a lock, so only one first request builds the
                // context and runs the startup tasks.
                if (Singleton<IContext>.Instance == null)
                {
                    lock (_initLock)
                    {
                        Initialize(false);
                    }
                }
                // If the constructor threw, nothing was stored, so the exception reaches the
                // caller and the next read of Current tries the construction again.
                return Singleton<IContext>.Instance;
            }
        }

        /// <summary>
        /// 包装了Http缓存机制的缓冲管理接口
        /// </summary>
        public ICacheManager CacheManager { get { return Container.Get<ICacheManager>("app_static_cache_manager"); } }

        /// <summary>
        /// 获取当前的操作者信息
        /// </summary>
        public OperatorModel CurrentUser
        {
            // Each read repeats the whole lookup, with its service calls and a log line; nothing
            // here caches the result, and each failed check returns null.
            get
            {
                if (HttpContext.Current == null)
                {
                    return null;
                }

                if (HttpContext.Current.User == null || HttpContext.Current.User.Identity == null || !HttpContext.Current.User.Identity.IsAuthenticated)
                {
                    return null;
                }

                // Only a FormsIdentity carries the ticket whose UserData holds the cookie model;
                // any other identity type gives null.
                System.Web.Security.FormsIdentity id = HttpContext.Current.User.Identity as System.Web.Security.FormsIdentity;
                if (id == null || id.Ticket == null)
                {
                    return null;
                }
                OperatorModel currentUser = null;
                // UserData that does not start with "{" is not parsed as JSON, and currentUser
                // stays null.
                if (id.Ticket.UserData.StartsWith("{"))
                {
                    UserCookieModel userCookie = JsonConvert.DeserializeObject<UserCookieModel>(id.Ticket.UserData);
                    if (userCookie != null)
                    {
                        IWebUserService WebUserService = Container.Get<IWebUserService>();

                        WebUserModel webUser = null;
                        // The id "CS0000" skips the web user service: GetCsUser builds the web
                        // user from the cookie's own flags and login ids.
                        if (userCookie.UserId == "CS0000")
                        {
                            webUser = GetCsUser(userCookie);
                        }
                        else
                        {
                            webUser = WebUserService.GetModel(userCookie.UserId);
                        }
                        // A cookie whose ExpiredTime is earlier than now, or a user id with no web
                        // user, leaves currentUser null even though the ticket is authenticated.
                        if (webUser != null && userCookie.ExpiredTime >= DateTime.Now)
                        {
                            // The login system picks both the login id and the service; for
                            // example, a Supplier request looks up webUser.LoginSupcust and passes
                            // the cookie's OperClass along.
                            switch (Utility.GetLoginSystem())
                            {
                                case SystemType.Supplier:
                                    currentUser = GetSupplierUser(webUser.LoginSupcust, userCookie.OperClass);
                                    break;
                                case SystemType.Report:
                                    currentUser = GetReportUser(webUser.LoginReport);
                                    break;
                                case SystemType.Wholesale:
                                    currentUser = GetWholesaleUser(webUser.LoginWholesale);
                                    break;
                                case SystemType.Sheet:
                                    // Sheet logins reuse the report operator service with the
                                    // LoginSheet id, then copy the web user's sheet_branch onto
                                    // the operator.
                                    currentUser = GetReportUser(webUser.LoginSheet);
                                    if (currentUser != null)
                                        currentUser.SheetBranch = webUser.sheet_branch;
                                    break;
                                case SystemType.Branch:
                                    currentUser = GetFranchiseeUser(webUser.LoginBranch);
                                    break;
                                default:
                                    // Any other system type builds the operator directly from the
                                    // web user, with no service call.
                                    currentUser = GetDefaultUser(webUser);
                                    break;
                            }
                        }
                        if (currentUser != null)
                        {
                            // WebId keeps the cookie's user id, which can differ from OperId on
                            // the resolved operator.
                            currentUser.WebId = userCookie.UserId;
                            string strLog = string.Format("页面地址：{0}，用户类型：{1}，用户ID:{2}", System.Web.HttpContext.Current.Request.Url.LocalPath, Utility.GetLoginSystem(), currentUser.OperId);
                            Logger.Info(strLog);//操作日志记录
                        }
                    }
                }

                return currentUser;
            }
        }
        /// <summary>
        /// An operClass of "2" uses GetCSOperatorById and overwrites ValidDate with a fixed
        /// constant. Any other value, null included, uses GetOperatorById. OperClass is then
        /// written onto whichever operator was found.
        /// </summary>
        private OperatorModel GetSupplierUser(string userid, string operClass)
        {
            //供应商专用版操作员
            var OperatorService = Container.Get<ISOperatorService>();


            OperatorModel currentUser = null;
            if (operClass == "2")
            {
                currentUser = OperatorService.GetCSOperatorById(userid);
                if (currentUser != null)
                    currentUser.ValidDate = Convert.ToDateTime("2999-01-01");
            }
            else
            {
                currentUser = OperatorService.GetOperatorById(userid);
            }

            if (currentUser != null)
            {
                currentUser.OperClass = operClass;
                return currentUser;
            }
            return null;
        }

        /// <summary>
        /// Serves both Report and Sheet logins and returns whatever the report operator service
        /// gives, null included.
        /// </summary>
        private OperatorModel GetReportUser(string userid)
        {
            //报表专用版操作员
            var OperatorService = Container.Get<IROperatorService>();
            OperatorModel currentUser = OperatorService.GetOperatorById(userid);
            return currentUser;
        }


        /// <summary>
        /// OperId takes WebId and SupplierId is set to an empty string; fields not listed keep
        /// their defaults.
        /// </summary>
        private OperatorModel GetDefaultUser(WebUserModel webuserModel)
        {
            if (webuserModel == null)
            {
                return null;
            }
            return new OperatorModel()
            {
                OperId = webuserModel.WebId,
                OperName = webuserModel.WebName,
                SupplierId = "",
                SupcustFlag = webuserModel.SupcustFlag,
                ReportFlag = webuserModel.ReportFlag,
                WholesaleFlag = webuserModel.WholesaleFlag,
                SheetFlag = webuserModel.SheetFlag,
                BranchFlag = webuserModel.BranchFlag,
                LoginSupcust = webuserModel.LoginSupcust,
                LoginReport = webuserModel.LoginReport,
                LoginWholesale = webuserModel.LoginWholesale,
                LoginSheet = webuserModel.LoginSheet,
                LoginBranch = webuserModel.LoginBranch,
                IndexFlag = webuserModel.IndexFlag
            };
        }

        /// <summary>
        /// Only the fields listed are taken from the cookie; BranchFlag and LoginBranch are not
        /// among them.
        /// </summary>
        private WebUserModel GetCsUser(UserCookieModel userCookie)
        {
            if (userCookie == null)
            {
                return null;
            }
            return new WebUserModel()
            {
                WebId = userCookie.UserId,
                WebName = "CS",
                SupcustFlag = userCookie.SupcustFlag,
                ReportFlag = userCookie.ReportFlag,
                WholesaleFlag = userCookie.WholesaleFlag,
                SheetFlag = userCookie.SheetFlag,
                LoginSupcust = userCookie.LoginSupcust,
                LoginReport = userCookie.LoginReport,
                LoginWholesale = userCookie.LoginWholesale,
                LoginSheet = userCookie.LoginSheet,
                sheet_branch = userCookie.sheet_branch
            };
        }

        /// <summary>
        /// Same shape as GetReportUser, but resolved through the wholesale operator service.
        /// </summary>
        private OperatorModel GetWholesaleUser(string userid)
        {
            //批发专用版操作员
            var OperatorService = Container.Get<IWOperatorService>();
            OperatorModel currentUser = OperatorService.GetOperatorById(userid);
            return currentUser;
        }

        /// <summary>
        /// Same shape as GetReportUser, but resolved through the franchisee operator service.
        /// </summary>
        private OperatorModel GetFranchiseeUser(string userid)
        {
            //加盟专用版操作员
            var OperatorService = Container.Get<IFOperatorService>();
            OperatorModel currentUser = OperatorService.GetOperatorById(userid);
            return currentUser;
        }

        /// <summary>
        /// 锁定器内容
        /// </summary>
        public LockerInfo LockerData { get; set; }

        /// <summary>
        /// 配置元素的集合
        /// </summary>
        public IList<ISetting> Settings { get; private set; }

        /// <summary>
        /// Ioc容器
        /// </summary>
        public IObjectContainer Container
        {
            get
            {
                // Resolved on every access, so CurrentUser and CacheManager use whatever container
                // ObjectContainerManager returns at that moment.
                return MimeLio.DependencyManagement.ObjectContainerManager.GetCurrentObjectContainer();
            }
           
        }

        /// <summary>
        /// 初始化Context
        /// </summary>
        /// <param name="forceRecreate">是否强制重新实例化</param>
        /// <returns></returns>
        public static IContext Initialize(bool forceRecreate)
        {
            // With forceRecreate true, the existing context is replaced by a new one, which runs
            // AppInitialization again; with false, a context is built only when none exists.
            if (Singleton<IContext>.Instance == null || forceRecreate)
            {
                Singleton<IContext>.Instance = new EVMETORContext();
            }
            return Singleton<IContext>.Instance;
        }



        #region 静态方法

        /// <summary>
        /// Returns true only when LastBaseVersion is non-blank, parses with the pattern yyyyMMdd,
        /// and is not earlier than AppVersion.PublishDate. A blank value, an unparsable value or an
        /// older base all give false.
        /// </summary>
        public static bool CheckBaseVersion()
        {
            if (string.IsNullOrWhiteSpace(EVMETORContext.LastBaseVersion))
                return false;

            DateTime baseverdt = DateTime.Now;
            bool success = DateTime.TryParseExact(EVMETORContext.LastBaseVersion, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out baseverdt);
            if (!success)
                return false;

            if (AppVersion.PublishDate > baseverdt)
                return false;

            return true;

        }
        
        /// <summary>
        /// Re-reads LastBaseVersion from the database on each call, then checks by system type. An
        /// empty result means no mismatch was found; any other string is a message for the user.
        /// </summary>
        public static string CheckVersion()
        {
            DatabaseUpgradeTask dp = new DatabaseUpgradeTask();
            LastBaseVersion = dp.GetLastBaseVersion();

            // For ESTORE10, a base version that passes CheckBaseVersion is compared with
            // LocalVersion. Otherwise the package versions decide: AppVersion below
            // UpgradeVersion, or UpgradeVersion different from LastUpdateVersion, produces a
            // message.
            if (SystemJoinContext.Current.System == SystemJoinType.ESTORE10)
            {
                if (CheckBaseVersion())
                {
                    // Both strings go through Convert.ToInt32; for example, 12345678 against
                    // 12345679 gives the too-low message. A non-numeric LocalVersion throws
                    // FormatException.
                    if (Convert.ToInt32(LastBaseVersion.ToString().Trim()) < Convert.ToInt32(LocalVersion))
                        return string.Format("程序发布日期:[{0}]，基础数据库升级日期：[{1}]，基础数据库版本过低,请先升级数据库", LocalVersion, LastBaseVersion.ToString().Trim());
                }
                else
                {
                    // Uses the UpgradeVersion and LastUpdateVersion stored by
                    // DatabaseUpgradeTask.Execute, because this method refreshes only
                    // LastBaseVersion.
                    if (AppVersion < UpgradeVersion)
                        return string.Format("程序版本:[{0}]，升级包版本：[{1}]，升级包未执行,请检查发布版本是否正确", AppVersion.ToString(), UpgradeVersion.ToString());
                    if (UpgradeVersion != LastUpdateVersion)
                        return string.Format("升级包版本与数据库版本不一致，升级包版本：[{0}]，数据库版本：[{1}]", UpgradeVersion, LastUpdateVersion);

                }

            }
            else
            {
                // Other systems overwrite LocalVersion with a fixed value for each listed type; an
                // unlisted type keeps the current LocalVersion.
                if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3)
                    LocalVersion = "20190313";
                else if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3)
                    LocalVersion = "20190417";
                else if (SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
                    LocalVersion = "20190417";


                // Here a blank base version passes without a message, whereas for ESTORE10 a blank
                // one falls through to the package checks.
                if (string.IsNullOrWhiteSpace(LastBaseVersion))
                    return "";

                // There is no parse check in this branch, so a stored value that is not all digits
                // makes Convert.ToInt32 throw FormatException.
                if (Convert.ToInt32(LastBaseVersion.ToString().Trim()) < Convert.ToInt32(LocalVersion))
                    return string.Format("产品最低版本要求:[{0}],当前产品版本:[{1}],版本过低,请先使用孕婴童2017数据库升级程序升级数据库。", LocalVersion, LastBaseVersion.ToString().Trim());
            }


            return "";
        }
       
        #endregion


    }
}
