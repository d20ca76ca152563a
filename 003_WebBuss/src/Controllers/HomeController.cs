/*
 * Handles the site's home pages: it checks the logged-in operator, chooses which business area's
 * portal to open, loads display settings from the themes cookie and reports the software lock
 * state. Index and PortalIndex send the browser to /account/quit when EVMETORContext has no
 * current user, and PortalIndex otherwise redirects to the area chosen by GetIndexFlag. Index
 * passes display settings from GetCurrentUserSettings, which falls back to fixed defaults when the
 * cookie is missing. The other actions return views or small JSON payloads built from the
 * context's current user and lock data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using AlvaTo.Utils;
using AlvaTo.Exporter;
using AlvaTo.Models.Sys;
using MimeLio;
using AlvaTo.Supplier;
using AlvaTo.Supplier.Business;
using AlvaTo.Common;
using System;
using WebBuss.Filters;

namespace WebBuss.Controllers
{
    //默认登录权限开启
    [Log4NetExceptionFilter]
    [EVMETORAuthorize]
    public class HomeController : Controller
    {
        //
        // GET: /Home/
        [SkipCheckPermission(UserLoginRequired = true)]
        public ActionResult Index()
        {
            OperatorModel operData = EVMETORContext.Current.CurrentUser;
            if (operData == null)
            {
                return Redirect("/account/quit");
            }
            // An operator whose WebId equals this fixed value is also sent to quit, the same as a
            // missing user.
            if (operData.WebId == "CS0000")
            {
                return Redirect("/account/quit");
            }
            //版本和时间控制
            ViewData["checkVersion"] = EVMETORContext.CheckVersion();

            ISysParameterService comp = EVMETORContext.Current.Container.Get<ISysParameterService>();

            //用户配置
            ViewBag.Settings = GetCurrentUserSettings();
            return View();
        }

        public ActionResult sissonline()
        {
            return View();
        }

        public ActionResult PortalIndex()
        {
            OperatorModel operData = EVMETORContext.Current.CurrentUser;
            if (operData == null)
            {
                return Redirect("/account/quit");
            }
            // Flags map to areas as 0 Supplier, 1 ReportSys, 2 Wholesale and 4 Franchisee; any
            // other result, including null when the operator has no area enabled, falls through to
            // this controller's own view.
            var indexFlag = GetIndexFlag(operData);
            switch (indexFlag)
            {
                case "0":
                    return Redirect("/Supplier/Home/PortalIndex");
                case "1":
                    return Redirect("/ReportSys/Home/PortalIndex");
                case "2":
                    return Redirect("/Wholesale/Home/PortalIndex");
                case "4":
                    return Redirect("/Franchisee/Home/PortalIndex");
            }
            return View();
        }
        /// <summary>
        /// 获取默认打开的业务模块
        /// </summary>
        /// <param name="oper"></param>
        /// <returns></returns>
        private string GetIndexFlag(OperatorModel oper)
        {
            // flagList gathers every enabled flag and sortList only those with a portal, so flag 3
            // from SheetFlag is never chosen; both lists keep the order 0, 1, 2, 4.
            var flagList = new List<string>();
            var sortList = new List<string>();
            if (oper.SupcustFlag == "1")
            {
                flagList.Add("0");
                sortList.Add("0");
            }
            if (oper.ReportFlag == "1")
            {
                flagList.Add("1");
                sortList.Add("1");
            }
            if (oper.WholesaleFlag == "1")
            {
                flagList.Add("2");
                sortList.Add("2");
            }
            if (oper.SheetFlag == "1")
            {
                flagList.Add("3");
            }
            if (oper.BranchFlag == "1")
            {
                flagList.Add("4");
                sortList.Add("4");
            }
            //若默认打开的业务未启用，默认进入第一个有此功能的业务
            string flag1 = sortList.FirstOrDefault();
            string flag = oper.IndexFlag;
            bool isFlag = Array.IndexOf(flagList.ToArray(), flag) != -1;
            bool isFlag1 = Array.IndexOf(sortList.ToArray(), flag) != -1;
            // The saved IndexFlag is used only when it is in both lists; for example ReportFlag,
            // WholesaleFlag and SheetFlag set with IndexFlag "3" gives flagList [1,2,3] and
            // sortList [1,2], so "1" is returned.
            return isFlag && isFlag1 ? flag : flag1;
        }


        public ActionResult aboutMe()
        {
            return View();
        }

        /// <summary>
        /// 获取cookie数据
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetCurrentUserSettings()
        {
            // With no themes cookie the defaults are used; otherwise navigation and gridrows come
            // from the cookie, and theme stays bootstrap in both cases.
            if (Utility.GetCookies("themes") == null)
            {
                return GetDefaultUserSetttins();
            }
            return new Dictionary<string, object>
            {
                { "theme", "bootstrap" },
                { "navigation", Utility.GetCookies("themes", "navigation") },
                { "gridrows", Utility.GetCookies("themes", "gridrows") }
            };
        }

        /// <summary>
        /// 设置默认cookie
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetDefaultUserSetttins()
        {
            return new Dictionary<string, object>
            {
                { "theme", "bootstrap" },
                { "navigation", "Accordion" },
                { "gridrows", "20" }
            };
        }

        public void Download()
        {
            Exporter.Instance().Download();
        }

        /// <summary>
        /// 由于个人设置菜单是模态框页面显示，所以要把信息存储在后台Session，并返回到前台
        /// </summary>
        /// <returns></returns>
        public ContentResult ReloadCurrentConfig(string operId)
        {
            string ret = string.Empty;
            // The current user is serialized only when the requested id matches the logged-in
            // operator; any other id gets empty content.
            if (operId == EVMETORContext.Current.CurrentUser.OperId)
            {
                ret = Utility.ToJson(EVMETORContext.Current.CurrentUser);
            }
            return new ContentResult { Content = ret };
        }

        /// <summary>
        /// 错误页面
        /// </summary>
        /// <returns></returns>
        [SkipCheckPermission]
        public ActionResult Error()
        {
            return View();
        }

        /// <summary>
        /// 展示前台软件锁信息:序列号不存在 //过期 //禁用
        /// </summary>
        /// <returns></returns>
        public ActionResult LockerInfo()
        {
            return View();
        }

        /// <summary>
        /// 获取软件锁状态
        /// </summary>
        /// <returns></returns>
        [SkipCheckPermission]
        public ContentResult GetLockerState()
        {
            var json = "";
            // Without lock data the response is empty content rather than JSON.
            if (EVMETORContext.Current.LockerData != null)
            {
                var lockerNo = EVMETORContext.Current.LockerData.LockerNo;
                var lockerSeriesNo = EVMETORContext.Current.LockerData.LockerSeriesNo;
                if (string.IsNullOrEmpty(lockerSeriesNo))
                {
                    lockerSeriesNo = "";
                }
                else if (lockerSeriesNo.Length > 8)
                {
                    // Only the last 8 characters of a longer series number are shown; for example
                    // 1234567890 becomes 34567890.
                    lockerSeriesNo = lockerSeriesNo.Substring(lockerSeriesNo.Length - 8);
                }
                var stateCode = EVMETORContext.Current.LockerData.StateCode;
                // Code 1 maps to the registered label and 3 to the disabled label; any other code,
                // null included, keeps the trial label.
                var stateName = "试用";
                if (stateCode == "1")
                {
                    stateName = "已注册";
                }
                if (stateCode == "3")
                {
                    stateName = "已停用";
                }
                json = Utility.ToJson(new { lockerNo = lockerNo, lockerSeriesNo = lockerSeriesNo, stateName = stateName, stateCode = stateCode });
            }
            return new ContentResult { Content = json };
        }

        /// <summary>
        /// 注册软件锁：联网状态
        /// </summary>
        /// <returns></returns>
        [SkipCheckPermission]
        public ActionResult Register()
        {
            return View();
        }
        /// <summary>
        /// 从前台link过来的页面在后台没有Session 在这里手动同步Session信息 共享information 和 picImagePath
        /// </summary>
        public void SyncState(string sysGuidId)
        {
            // The session token is read only when a user is present and tokenCode is set, and it
            // is assigned to the parameter, which lives only for this call.
            if (EVMETORContext.Current.CurrentUser != null)
            {
                var isPicKey = Session["tokenCode"];
                if (isPicKey != null)
                {
                    sysGuidId = Session["tokenCode"].ToString();
                }
            }
        }


    }
}
