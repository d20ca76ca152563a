/*
 * Handles sign-in, sign-out, the menu tree, password changes and the site's name and logo. LogOn
 * prepares the login page: it can first sign the user out, then records the web version, sends
 * users who are already signed in to Home, and fills in the name and logo through GetSysConfig.
 * Login checks the captcha and then the credentials. On success it issues a forms authentication
 * cookie whose ticket carries a JSON UserCookieModel. LogOut and Quit end the session, remove the
 * cached user model under "user_model_{OperId}" and sign out. SysConfig, SaveLogo and UpLoad
 * manage the name and logo, which come from system parameters; the logo is stored as a PNG under
 * /upfile/Login/.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Security.Principal;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;
using AlvaTo.Models;
using AlvaTo.Utils;
using AlvaTo.Models.Sys;
using AlvaTo.Common;
using MimeLio;
using AlvaTo.Supplier.Sys;
using WebBuss.Handlers;
using AlvaTo.Models.BaseData;

namespace WebBuss.Controllers
{
    public class AccountController : Controller
    {
        private ISOperatorService _operatorService;
        private IWebUserService _webUserService;

        public AccountController(ISOperatorService operatorService, IWebUserService webUserService)
        {
            this._operatorService = operatorService;
            this._webUserService = webUserService;


        }

        [HttpGet]
        public ActionResult LogOn(bool logout = false)
        {
            //test cooike
            HttpCookie ck = new HttpCookie(".sr9_test", "test");
            // A ten-year expiry makes this a persistent cookie rather than one that ends with the
            // browser session.
            ck.Expires = DateTime.Now.AddYears(10);
            HttpContext.Response.Cookies.Add(ck);

            // Sign-out runs before the authenticated check below, so a logout request clears the
            // session and forms cookie first.
            if (logout)
            {
                //退出
                Session.Abandon();
                HttpContext.User = null;
                FormsAuthentication.SignOut();
            }
            //获取当前web版本
            var vPath = GetLocalVersion();
            // Spaces are removed before "V10" is, so assembly comments of "V10 1.2.3" become
            // "V101.2.3" and then "1.2.3".
            EVMETORContext.LocalVersion =  vPath.Replace(" ", "").Replace("V10", "");
            // Both the context user and an authenticated identity are needed to skip the login
            // page.
            if (EVMETORContext.Current.CurrentUser != null && HttpContext.User.Identity.IsAuthenticated)
            {
                return RedirectToAction("Index", "Home");
            }
            var SysParameterservice = EVMETORContext.Current.Container.Get<ISysParameterService>();
            // The latest version is assigned on each login page render, before CheckVersion runs
            // for the view.
            EVMETORContext.LastUpdateVersion = SysParameterservice.GetLastWebVersion();
            ViewData["checkVersion"] = EVMETORContext.CheckVersion();
            ViewData["CurrentVersion"] = EVMETORContext.AppVersion.ToString();
            GetSysConfig();
            // A new GUID is made on each render and handed to the view through ViewBag.
            ViewBag.TokenCode = Guid.NewGuid().ToString();
            return View();
        }

        public ContentResult GetSysName()
        {
            var v = "";
            // The default system name stays unless the "iss_web_name" parameter has a value that
            // is not blank; a null config list also keeps the default.
            v = SystemJoinContext.Current.DefaultSystemName;
            var SysParameterservice = EVMETORContext.Current.Container.Get<ISysParameterService>();
            var result = SysParameterservice.GetMySysConfig();
            if (result!=null)
            {
                var v1 = result.Where(r => r.Parameter == "iss_web_name").Select(a => a.Value).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(v1))
                {
                    v = v1;
                }
            }
            var jsonString = AlvaTo.Utils.Utility.ToJson(new { Name = v });
            return new ContentResult() { Content = jsonString };
        }

        /// <summary>
        /// Fills the login page's name and logo: it sets the defaults first, then applies any
        /// non-blank "iss_web_logo_flag", "iss_web_logo" and "iss_web_name" parameters.
        /// </summary>
        private void GetSysConfig()
        {
            ViewData["webName"] = SystemJoinContext.Current.DefaultSystemName;
            ViewData["webLogo"] = SystemJoinContext.Current.DefaultLogo;
            ViewData["webLogoFlag"] = "0";
            var SysParameterservice = EVMETORContext.Current.Container.Get<ISysParameterService>();
            var result = SysParameterservice.GetMySysConfig();
            if (result != null)
            {
                var v = result.Where(r => r.Parameter == "iss_web_logo_flag").Select(a => a.Value).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(v))
                {
                    ViewData["webLogoFlag"] = v;
                }
                var v1 = result.Where(r => r.Parameter == "iss_web_logo").Select(a => a.Value).FirstOrDefault();
                // The flag is read above before this check, so a custom logo is used only when the
                // flag is "1"; with the flag "0" and a logo set, the default logo stays.
                if (!string.IsNullOrWhiteSpace(v1) && ((ViewData["webLogoFlag"]).ToString() == "1"))
                {
                    ViewData["webLogo"] = v1;
                }
                var v2 = result.Where(r => r.Parameter == "iss_web_name").Select(a => a.Value).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(v2))
                {
                    ViewData["webName"] = v2;
                }
            }
        }
        //获取当前的版本号
        public string GetLocalVersion()
        {
            Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            FileInfo fi = new FileInfo(asm.Location);
            //获取注释中取得版本号

            System.Diagnostics.FileVersionInfo ctrVer = System.Diagnostics.FileVersionInfo.GetVersionInfo(asm.Location);
            // The version text comes from the Comments field of the running assembly's file
            // version info, not from its version number.
            return ctrVer.Comments;
        }
        public string Login(FormCollection form)
        {
            var userName = form["UserName"];
            var password = form["Password"];
            // Convert.ToBoolean turns a missing value into false and parses "true" or "false" in
            // any letter case.
            var keepLogin = Convert.ToBoolean(form["RememberMe"]);
            var verificationCode = form["verificationCode"];//验证码


            #region 添加密码加密

            // The password is trimmed and encrypted before anything else, so ValidateLogin
            // receives only the encrypted value, and the same value is later put into the cookie
            // data.
            password = AlvaTo.Utils.SIEncrypt.Encrypt(password.Trim());

            #endregion

            // The captcha is checked before the credentials, so a wrong code returns Code 3
            // without calling ValidateLogin.
            bool yzResult = VerificationCode.Validation(verificationCode);
            if (!yzResult)
            {
                return JsonConvert.SerializeObject(new { Code = 3, Message = "验证码不正确!" });
            }
            var obj1 = this._webUserService.ValidateLogin(userName, password);


            string response = string.Empty;
            string Value = string.Empty;
            if (obj1.Success)
            {
                var serverInfo = new ServerInfoData();

                // The token from the form is kept in the session only when the configuration has
                // WithEncrypt turned on.
                if (MimeLio.Config.Instance.WithEncrypt)
                {
                    Session["tokenCode"] = form["IsscyMsCode"];  //安全口令
                }
                serverInfo.Code = "0";
                if (serverInfo.Code == "0")
                {
                    var user = form["UserName"].ToString().Trim();
                    string verifyMachine = form["IsscyMsCode"];
                    FormsAuthentication.Initialize();
                    // Number of days used for the ExpiredTime inside the cookie data, separate
                    // from the ticket's own two-year expiry.
                    int duration = 1;

                    //　用户验证信息加密送及校验
                    UserCookieModel UserCookie = new UserCookieModel
                    {
                        UserId = obj1.Data.ToString(),
                        OperClass = "1",
                        TokenId = verifyMachine,
                        SessionId = Session.SessionID,
                        EncryptPwd = password,
                        ExpiredTime = DateTime.Now.AddDays(duration)
                    };
                    var data = AlvaTo.Utils.Utility.ToJson(UserCookie);

                    // This is a version 1 ticket named after the user, issued now and expiring in
                    // two years. It is marked persistent when the user chose to stay logged in,
                    // and its user data is the JSON built above.
                    var ticket = new FormsAuthenticationTicket(1, userName, DateTime.Now,
                        DateTime.Now.AddYears(2), keepLogin, data, FormsAuthentication.FormsCookiePath);
                    string encryptedTicket = FormsAuthentication.Encrypt(ticket);
                    var formsCookie = new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket);
                    // Without this the cookie has no Expires and ends with the browser session;
                    // with it the cookie lasts until DateTime.MaxValue.
                    if (keepLogin)
                    {
                        formsCookie.Expires = DateTime.MaxValue;
                    }
                    HttpContext.Response.Cookies.Add(formsCookie);
                    // The client reads Code 0 as success, and both failure paths return Code 3
                    // with a message.
                    response = AlvaTo.Utils.Utility.ToJson(new { Code = 0 });
                }
            }
            else
            {
                response = JsonConvert.SerializeObject(new { Code = 3, Message = obj1.Message });
            }

            return response;
        }
        /// <summary>
        /// The WebLog attribute logs the login; the action itself only redirects to the home page.
        /// </summary>
        [Controllers.WebLog("用户", EnumOption.登录系统, "")]
        public ActionResult Logined()
        {
            return new RedirectResult("/Home/Index");
        }
        [Controllers.WebLog("用户", EnumOption.退出系统, "")]
        public ActionResult LogOut()
        {
            Session.Abandon();
            if (EVMETORContext.Current.CurrentUser != null)
            {
                // The cached user model is keyed by the operator id, so operator 42 is removed
                // under "user_model_42".
                var cahcheKey = string.Format("user_model_{0}", EVMETORContext.Current.CurrentUser.OperId);
                EVMETORContext.Current.CacheManager.Remove(cahcheKey);
            }
            HttpContext.User = null;
            FormsAuthentication.SignOut();
            return RedirectToAction("LogOn");
        }
        [Controllers.WebLog("用户", EnumOption.退出系统, "")]
        public ActionResult Quit()
        {
            // Same cleanup as LogOut, but the cache entry is removed before the session is
            // abandoned, and the Quit view is returned instead of a redirect.
            if (EVMETORContext.Current.CurrentUser != null)
            {
                var cahcheKey = string.Format("user_model_{0}", EVMETORContext.Current.CurrentUser.OperId);
                EVMETORContext.Current.CacheManager.Remove(cahcheKey);
            }
            Session.Abandon();
            HttpContext.User = null;
            FormsAuthentication.SignOut();
            return View("~/Views/Account/Quit.cshtml");
        }

        [EVMETORAuthorize]
        public string GetMenu()
        {
            // Menus are sorted by Order before the tree is built, so each level of the tree keeps
            // that order.
            var menus = this._webUserService.GetUserMenuList();
            menus = menus.OrderBy(x => x.Order).ToList();
            // Builds up to three levels: roots have ParentId "-1", and each level's children have
            // a ParentId equal to the parent's Id. Deeper items and items with no root ancestor
            // are left out. Second-level nodes carry no IconCls and third-level nodes carry no
            // Type.
            var modelVm =
                (from a in menus
                 where a.ParentId.Equals("-1")
                 select new
                 {
                     ID = a.Id,
                     Name = a.Name,
                     Type = a.Type,
                     IconCls = a.IconCls,
                     MenuInfo = new { Url = a.Url, ParntId = a.ParentId },
                     children =
                     (
                     from b in menus
                     where b.ParentId == a.Id
                     select new
                     {
                         ID = b.Id,
                         Name = b.Name,
                         Type = b.Type,
                         MenuInfo = new { Url = b.Url, ParntId = b.ParentId },
                         children =
                         (
                         from c in menus
                         where c.ParentId == b.Id
                         select new
                         {
                             ID = c.Id,
                             Name = c.Name,
                             IconCls = c.IconCls,
                             MenuInfo = new { Url = c.Url, ParntId = c.ParentId }
                         }
                         )
                     }
                     )
                 }).ToList();

            var result = Utility.ToJson(modelVm);
            return result;
        }
        [EVMETORAuthorize]
        public ActionResult UpdatePassword()
        {
            // The view model carries only the signed-in operator's id; the password fields are
            // filled in by the form.
            var userId = EVMETORContext.Current.CurrentUser.OperId;
            var model = new OperatorModel { OperId = userId };
            return View(model);
        }
        [EVMETORAuthorize]
        [Controllers.WebLog("用户", EnumOption.修改密码, "")]
        public string SetPassword()
        {
            var request = new WebRequestModel();
            var model = request.GetFormModel<OperatorSetPwdModel>();


            #region 添加密码加密

            // Both passwords are trimmed and encrypted with the same SIEncrypt.Encrypt call Login
            // uses, so the service receives them in the same form as at sign-in.
            model.OldPassword = AlvaTo.Utils.SIEncrypt.Encrypt(model.OldPassword.Trim());
            model.NewPassword = AlvaTo.Utils.SIEncrypt.Encrypt(model.NewPassword.Trim());

            #endregion
            var result = this._webUserService.UpdatePassword(model);
            return result.ToString();
        }
        /// <summary>
        /// 系统参数配置字典页面
        /// </summary>
        /// <returns></returns>
        [EVMETORAuthorize]
        public ActionResult SysConfig()
        {
            // Unlike GetSysConfig, this loads the stored logo whatever the flag is, and passes the
            // default logo separately as webLogo_default.
            ViewData["webName"] = SystemJoinContext.Current.DefaultSystemName;
            ViewData["webLogo"] = string.Empty;
            ViewData["webLogo_default"] = SystemJoinContext.Current.DefaultLogo;
            ViewData["webLogoFlag"] = "0";
            var SysParameterservice = EVMETORContext.Current.Container.Get<ISysParameterService>();
            var result = SysParameterservice.GetMySysConfig();
            if (result != null)
            {
                var v = result.Where(r => r.Parameter == "iss_web_logo_flag").Select(a => a.Value).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(v))
                {
                    ViewData["webLogoFlag"] = v;
                }
                var v1 = result.Where(r => r.Parameter == "iss_web_logo").Select(a => a.Value).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(v1))
                {
                    ViewData["webLogo"] = v1;
                }
                var v2 = result.Where(r => r.Parameter == "iss_web_name").Select(a => a.Value).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(v2))
                {
                    ViewData["webName"] = v2;
                }
            }
            //Logo地址为默认值时设置为空值
            if ((ViewData["webLogo"]).ToString() == SystemJoinContext.Current.DefaultLogo)
            {
                ViewData["webLogo"] = string.Empty;
            }
            return View();
        }

        [EVMETORAuthorize]
        public string SaveLogo()
        {
            var request = new WebRequestModel();
            var sysParameterservice = EVMETORContext.Current.Container.Get<ISysParameterService>();
            var model = request.GetFormModel<SysConfigModel>();
            // The posted name, logo and flag fields go to UpdateLogo, and its response text is
            // returned as is.
            var result = sysParameterservice.UpdateLogo(model);
            return result.ToString();
        }

        [EVMETORAuthorize]
        public string UpLoad()//上传
        {
            // Starts as a success with no Data, which is what the client gets when no file is
            // posted.
            WebResponseModel rtnModel = new WebResponseModel() { Success = true };
            HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;
            string showPath = "";//返回前台显示图片的文件地址
            // Only the first posted file is handled; any others are ignored.
            if (files.Count > 0)//这了个示例只做单个文件上传
            {
                var fileSize = files[0].ContentLength; //文件大小
                var fileName = files[0].FileName; //文件名称
                // The extension is lowercased, so "logo.PNG" passes the ".png" check below.
                var fileExt = System.IO.Path.GetExtension(fileName).ToLower(); //文件后缀

                if (fileExt != ".png")
                {
                    //不是图片
                    rtnModel = new WebResponseModel() { Success = false, Message = "上传失败，登录Logo只能上传(.png)格式" };
                    return rtnModel.ToString();
                }
                // The limit is 500 * 1024 = 512000 bytes, so a 512000-byte file is accepted and a
                // 512001-byte file is rejected.
                if (files[0].ContentLength > 500 * 1024)
                {
                    rtnModel = new WebResponseModel() { Success = false, Message = "上传失败，登录Logo上传文件大小限制500KB以内" };
                    return rtnModel.ToString();
                }
                try
                {
                    string serverPath = "/upfile/Login/";//上传到服务的虚拟路径
                    // The name is fixed as bg_login.png, so each upload replaces the previous
                    // file, and "/upfile/Login/bg_login.png" is returned for saving.
                    showPath = serverPath + "bg_login" + fileExt;//返回保存到数据库的地址
                    string fullPath = Server.MapPath(showPath);//完整的文件地址

                    // The folder is created on first use so that SaveAs has a target directory.
                    if (!Directory.Exists(Server.MapPath(serverPath)))//判断是否有这个文件夹如果没有则创建
                    {
                        Directory.CreateDirectory(Server.MapPath(serverPath));
                    }
                    files[0].SaveAs(fullPath);//把文件放到服务器的路径
                    rtnModel = new WebResponseModel() { Success = true, Data = showPath };
                }
                catch (Exception ex)
                {
                    Logger.Error("登录Logo上传出错：", ex);
                    // The logged error and the client message both carry the full exception text.
                    rtnModel = new WebResponseModel() { Success = false, Message = ex.ToString() };
                }
            }
            return rtnModel.ToString();
        }
    }
}
