using System;
using System.Web.Mvc;
using MimeLio;

namespace WebBuss.Filters
{
    /// <summary>
    /// Writes an action's unhandled exception to the error log (log4net logger "ErrorAppender").
    /// Used as a global filter and on controllers; one instance per scope, so nothing is logged twice.
    /// The exception is left unhandled for HandleErrorAttribute to show the Error page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class Log4NetExceptionFilter : FilterAttribute, IExceptionFilter
    {
        public void OnException(ExceptionContext filterContext)
        {
            var request = filterContext.HttpContext.Request;
            Logger.Error(filterContext.Exception, string.Format("请求出错：{0} {1}", request.HttpMethod, request.RawUrl));
        }
    }
}
