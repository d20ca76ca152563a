/*
 * An MVC authorization filter for controllers and actions decides whether a request goes on.
 * OnAuthorization stores the action's SkipCheckPermission in HttpContext.Items so that
 * AuthorizeCore, which only receives the context, can read it. AuthorizeCore honours that
 * attribute and then runs CheckCSLogin, which turns a web_repflag link into a forms-auth ticket.
 * It then requires a forms identity and a current operator. On failure a status code is written to
 * the response (402, 407 or 408), and HandleUnauthorizedRequest maps it to a redirect, a JSON
 * reply or the Error view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Newtonsoft.Json;
using AlvaTo.Utils;
using AlvaTo.Models.Sys;
using System.Security.Principal;
using System.Web.Routing;
using AlvaTo;
using Castle.Windsor;
using AlvaTo.Supplier.Sys;
using log4net;
using AlvaTo.ReportManage.Sys;
using MimeLio;

namespace WebBuss
{
    /// <summary>
    /// 自定义权限
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method
       , Inherited = true, AllowMultiple = true)]
    public class EVMETORAuthorizeAttribute : AuthorizeAttribute
    {
        private readonly ISOperatorService _operatorService;
        
        /// <summary>
        /// 设置权限认证方式
        /// </summary>
        public EVMETORAuthorizeAttribute()
        {
            // Resolved once, when the attribute is built. MVC can reuse filter attributes across
            // requests, so this service lives as long as the attribute does.
            _operatorService = EVMETORContext.Current.Container.Get<ISOperatorService>();
        }
        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            // Only attributes on the action are read, so a SkipCheckPermission on the controller
            // class is not seen here. When the action has none, null is stored.
            filterContext.HttpContext.Items[typeof(SkipCheckPermission)] = (SkipCheckPermission)filterContext.ActionDescriptor
                .GetCustomAttributes(typeof(SkipCheckPermission), false).FirstOrDefault();
            base.OnAuthorization(filterContext);
        }
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            var _checkPermissionAttribute = httpContext.Items[typeof(SkipCheckPermission)] as SkipCheckPermission;
            // isDialog=true (any case) makes an XHR request count as non-Ajax, which only matters
            // for the operator 1001 shortcut below.
            string isDialog = httpContext.Request.Params.Get("isDialog");
            bool isAjax = httpContext.Request.IsAjaxRequest();
            if (isDialog != null && isDialog.ToUpper() == "TRUE")
            {
                isAjax = false;
            }
            // The parameterless constructor leaves UserLoginRequired false, so a bare
            // [SkipCheckPermission] bypasses both the login check and the permission check.
            if (_checkPermissionAttribute != null && _checkPermissionAttribute.UserLoginRequired == false)
            {//不需要验证用户是否登录
                return true;
            }
            //报表系统点击链接进入采购商系统，使用采购商系统的cookie登录，并跳转至相应页面
            if (!CheckCSLogin(httpContext))
            {
                // CheckCSLogin has already written 402 or 408 to the status, and
                // HandleUnauthorizedRequest acts on that code.
                return false;
            }
            //判断是否已经登陆
            FormsIdentity formsIdentity = httpContext.User.Identity as FormsIdentity;
            if (formsIdentity == null)
            {
                Logger.Debug("no identity...");
                
                // 407 marks a lost login. HandleUnauthorizedRequest answers it with JSON for Ajax
                // calls and with a redirect to /account/quit otherwise.
                httpContext.Response.StatusCode = 407;
                return false;
            }
            OperatorModel loggedOperator = EVMETORContext.Current.CurrentUser;
          
            if (loggedOperator == null)
            {
                Logger.Debug("user data:"+formsIdentity.Ticket.UserData);
                
                httpContext.Response.StatusCode = 407;
                return false; ;
            }
            
            
            // SkipCheckPermission(true) still requires a login but skips the permission check.
            // Apart from that, operator 1001 passes any non-Ajax request that reaches this point.
            if ((_checkPermissionAttribute != null && _checkPermissionAttribute.UserLoginRequired)
                || !isAjax && loggedOperator!=null && loggedOperator.OperId.Equals("1001"))
            {//如果是admin ，直接返回true
                return true;
            }
            //验证权限
            if (isAjax)
            {
                return base.AuthorizeCore(httpContext);
            }
            // The base check requires an authenticated principal and, when Users or Roles are set,
            // membership in them. A failure here writes no status code, so the base 401 result
            // stands.
            return base.AuthorizeCore(httpContext);
        }

        /// <summary>
        /// 处理失败情形
        /// </summary>
        /// <param name="filterContext"></param>
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            Logger.Debug(filterContext.RequestContext.HttpContext.Request.Url.ToString()  + " request denied");
            // The base call sets an HttpUnauthorizedResult. The branches below replace it
            // according to the status code written during AuthorizeCore, and any other code keeps
            // the base result.
            base.HandleUnauthorizedRequest(filterContext);
            if (filterContext.HttpContext.Response.StatusCode == 401)
            {
                 filterContext.Result = new RedirectResult("/account/quit");
            }
            else if (filterContext.HttpContext.Response.StatusCode == 407)
            {
                if(filterContext.HttpContext.Request.IsAjaxRequest())
               {
                    // Ajax callers get a false/message pair and the SESSIONSTATUS: TIMEOUT header,
                    // so client script can tell an expired login from a redirect page.
                    filterContext.Result = new JsonResult { Data = new bf<bool, string>(false, "您的登录信息已丢失,请重新登录后操作!"), JsonRequestBehavior = JsonRequestBehavior.AllowGet };
                    filterContext.HttpContext.Response.AddHeader("SESSIONSTATUS", "TIMEOUT");
               }
               else
               {
                   filterContext.Result = new RedirectResult("/account/quit");
               }
                
            }
            else if (filterContext.HttpContext.Response.StatusCode == 402)
            {
                string controllerName = (string)filterContext.RouteData.Values["controller"];
                // In this class, 402 comes only from CheckCSLogin. The Error view shows a
                // no-permission message, and a fixed error caption fills the action slot.
                HandleErrorInfo hei = new HandleErrorInfo(new Exception("您没有访问该页面的权限"), controllerName, "出错啦！"); 
                filterContext.Result = new ViewResult()
                {
                    ViewName = "Error",
                    ViewData = new ViewDataDictionary<HandleErrorInfo>(hei)
                };
            }
            else if (filterContext.HttpContext.Response.StatusCode == 408)
            {
                // 408 follows a ticket that CheckCSLogin has just issued. The redirect makes the
                // browser come back with that cookie, and on that visit the flag prevents another
                // 408. For example, ?web_repflag=abc&rid=12 becomes
                // ?web_repflag=abc&rid=12&flag=1.
                filterContext.Result = new RedirectResult(filterContext.RequestContext.HttpContext.Request.Url.ToString()
                    + "&flag=1");
            }
        }
        /// <summary>
        /// Maps web_repflag plus rid to an operator id; rid becomes 0 when it is missing or not an
        /// integer. With no identity the method issues a new ticket; with one, it switches the
        /// operator held in the existing ticket. Every false return first sets 402 or 408, and with
        /// no web_repflag the method returns true and changes nothing.
        /// </summary>
        private bool CheckCSLogin(HttpContextBase httpContext)
        {
            string webRepflag = httpContext.Request.Params.Get("web_repflag");
            string branchNo = httpContext.Request.Params.Get("BranchNo");
            string rid = httpContext.Request.Params.Get("rid");
            int sheetBillId = 0;
            int.TryParse(rid, out sheetBillId);
            string flag = httpContext.Request.Params.Get("flag");
            if (!string.IsNullOrWhiteSpace(webRepflag))
            {//somebody want to login
                string operID = _operatorService.GetOperIdByWebRepflag(webRepflag, sheetBillId);
                
                FormsIdentity formsIdentity = httpContext.User.Identity as FormsIdentity;
               
                if (formsIdentity == null)
                {
                    if (string.IsNullOrWhiteSpace(operID))
                    {
                        Logger.Debug("cs operid is null...");
                        httpContext.Response.StatusCode = 402;
                        return false;
                    }
                    
                    UserCookieModel ucm = GetOperModel(operID, branchNo, null);
                    if (ucm == null)
                    {
                        Logger.Debug("cs oper is null...");
                        httpContext.Response.StatusCode = 402;
                        return false;
                    }
                    // The ticket goes only into the response, so this request's identity is
                    // unchanged. The 408 redirect lets the next request carry the ticket.
                    AddCookies(ucm, webRepflag, httpContext);
                    if (string.IsNullOrWhiteSpace(flag))
                    {
                        httpContext.Response.StatusCode = 408;
                        return false;
                    }
                }
                else
                {
                    // The user data is the JSON written by AddCookies or UpdateCookies.
                    UserCookieModel cookie = JsonConvert.DeserializeObject<UserCookieModel>(formsIdentity.Ticket.UserData);
                    if (cookie != null && !string.IsNullOrWhiteSpace(operID))
                    {//更改权限

                        UserCookieModel ucm = GetOperModel(operID, branchNo, cookie);
                        if (ucm == null)
                        {
                            Logger.Debug("cs oper is null...");
                            httpContext.Response.StatusCode = 402;
                            string cacheKey = string.Format("webuser_model_{0}", "CS0000");
                            EVMETORContext.Current.CacheManager.Remove(cacheKey);
                            FormsAuthentication.SignOut();
                            return false;
                        }
                        if (ucm.UpdateCookie)
                        {
                            // ucm is the same object as cookie, because GetOperModel returns the
                            // cookie it was given. This step therefore writes the switched
                            // operator back into the ticket.
                            UpdateCookies(cookie, webRepflag, httpContext);
                        }
                        if (string.IsNullOrWhiteSpace(flag))
                        {
                            httpContext.Response.StatusCode = 408;
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null only for a blank operID. Otherwise it returns the given cookie, or a new
        /// one from InitializeCS, with the current system's login id matched to operID. Under
        /// CSReport with LoginReport "A" and operID "B", operator B is loaded and SetReport stores
        /// its OperId; if LoginReport is already "B", nothing is loaded. Other system types leave
        /// the cookie unchanged.
        /// </summary>
        private UserCookieModel GetOperModel(string operID, string branchNo, UserCookieModel cookie)
        {
            OperatorModel om = null;
            if (string.IsNullOrWhiteSpace(operID))
            {
                return null;
            }
            if (cookie == null)
            {
                cookie = new UserCookieModel().InitializeCS();
            }
            switch (Utility.GetLoginSystem())
            {
                case CommonEnum.SystemType.CSSupplier:
                    if (cookie.LoginSupcust != operID)
                    {
                        ISOperatorService fs = EVMETORContext.Current.Container.Get<ISOperatorService>();
                        om = fs.GetCSOperatorById(operID);
                        cookie.SetSupplier(om.OperId);
                    }
                    break;
                case CommonEnum.SystemType.CSReport:
                    if (cookie.LoginReport != operID)
                    {
                        IROperatorService fs = EVMETORContext.Current.Container.Get<IROperatorService>();
                        om = fs.GetOperatorById(operID);
                        cookie.SetReport(om.OperId);
                    }
                    break;
                case CommonEnum.SystemType.CSSheet:
                    if (cookie.LoginSheet != operID)
                    {
                        IROperatorService fs = EVMETORContext.Current.Container.Get<IROperatorService>();
                        om = fs.GetOperatorById(operID);
                        // The sheet system also records BranchNo, but only when the operator
                        // changes.
                        cookie.SetSheet(om.OperId, branchNo);
                    }
                    break;
            }

            return cookie;

        }
        /// <summary>
        /// Builds a persistent ticket named after the web_repflag value, with the cookie model as
        /// JSON and an expiry of now plus the forms timeout. The cookie lasts a year, but the
        /// ticket's own expiry still ends the login. Add appends to the response cookies rather
        /// than replacing one with the same name.
        /// </summary>
        private void AddCookies(UserCookieModel userCookieData, string regFlag, HttpContextBase httpContext)
        {

            string customInfo = userCookieData.ToJson();
            FormsAuthenticationTicket ticket1 =
                 new FormsAuthenticationTicket(
                 1,
                 regFlag,
                 DateTime.Now,
                 DateTime.Now.Add(FormsAuthentication.Timeout),
                 true,
                 customInfo,
                 FormsAuthentication.FormsCookiePath
                 );
            String encryptedTicket = FormsAuthentication.Encrypt(ticket1);
            HttpCookie authcookie = new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket);
            authcookie.Expires = DateTime.Now.AddYears(1);
            httpContext.Response.Cookies.Add(authcookie);
        }
        /// <summary>
        /// Builds the same ticket as AddCookies, but Set replaces any forms cookie already in the
        /// response, so only one is sent.
        /// </summary>
        private void UpdateCookies(UserCookieModel userCookieData, string regFlag, HttpContextBase httpContext)
        {
            string customInfo = userCookieData.ToJson();
            FormsAuthenticationTicket ticket1 =
                 new FormsAuthenticationTicket(
                 1,
                 regFlag,
                 DateTime.Now,
                 DateTime.Now.Add(FormsAuthentication.Timeout),
                 true,
                 customInfo,
                 FormsAuthentication.FormsCookiePath
                 );
            String encryptedTicket = FormsAuthentication.Encrypt(ticket1);
            HttpCookie authcookie = new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket);
            authcookie.Expires = DateTime.Now.AddYears(1);
            httpContext.Response.Cookies.Set(authcookie);
        }
    }

    /// <summary>
    /// 忽略用户权限检查
    /// </summary>
    [Serializable,AttributeUsage(AttributeTargets.Class | AttributeTargets.Method
   , Inherited = true, AllowMultiple = true)]
    public class SkipCheckPermission : Attribute
    {
        /// <summary>
        /// False, the default, skips both the login check and the permission check. True still
        /// requires a logged-in operator but skips the permission check.
        /// </summary>
        public bool UserLoginRequired { get; set; }

        /// <summary>
        /// 初始化一个<see cref="SkipCheckPermission"/>类型的实例
        /// </summary>
        public SkipCheckPermission()
        {
        }
         
        /// <summary>
        /// 初始化一个<see cref="SkipCheckPermission"/>类型的实例
        /// </summary>
        public SkipCheckPermission(bool userLoginRequired)
        {
            this.UserLoginRequired = userLoginRequired;
        }
    }
}
