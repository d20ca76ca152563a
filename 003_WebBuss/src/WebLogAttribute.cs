using System;
using System.Web.Mvc;
using AlvaTo.Models.Sys;
using AlvaTo.Supplier.Business;
using MimeLio;

namespace WebBuss
{
    /// <summary>
    /// 操作日志：writes one line through IWeblogService (t_fm_supcust_weblog) before the action runs,
    /// while the user is still signed in (LogOut and Quit sign out inside the action). Nothing is
    /// written when no user is signed in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class WebLogAttribute : ActionFilterAttribute
    {
        public WebLogAttribute(string module, EnumOption option, string description = "")
        {
            Module = module;
            Option = option;
            Description = description;
        }

        public string Module { get; private set; }
        public EnumOption Option { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// This runs before the action, so LogOut and Quit are logged while the user is still
        /// signed in.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            try
            {
                var user = EVMETORContext.Current.CurrentUser;
                if (user == null)
                {
                    return;
                }
                // Each field is cut to a fixed length. For example, an OperId of 10 characters
                // keeps only its first 8.
                var log = new WeblogModel
                {
                    AccessDate = DateTime.Now,
                    OperId = Cut(user.OperId, 8),
                    SupcustNo = Cut(user.SupplierId, 8),
                    ComputerInfo = Cut(filterContext.HttpContext.Request.UserHostAddress, 20),
                    Remark = Cut(string.Format("{0} {1} {2}", Module, Option, Description).Trim(), 255)
                };
                EVMETORContext.Current.Container.Get<IWeblogService>().WriteOptionLog(log);
            }
            catch (Exception ex)
            {
                // Any failure here is only logged, so the action always runs even when the log
                // line cannot be written.
                Logger.Error("写入操作日志出错：", ex);
            }
        }

        /// <summary>
        /// Null and short values come back unchanged. Only values longer than length are cut.
        /// </summary>
        private static string Cut(string value, int length)
        {
            if (value == null || value.Length <= length)
            {
                return value;
            }
            return value.Substring(0, length);
        }
    }
}
