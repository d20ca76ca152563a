using System.Diagnostics;
using System.Web.Mvc;
using MimeLio;

namespace WebBuss.Filters
{
    /// <summary>
    /// Times each action with its result and logs the requests slower than
    /// Config.ActionExecutingThreshold milliseconds (WebBuss.xml; 0 or less turns it off). The
    /// Stopwatch lives in HttpContext.Items because one instance serves every request.
    /// </summary>
    public class StopwatchAttribute : ActionFilterAttribute
    {
        private const string StopwatchKey = "WebBuss.Filters.Stopwatch";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            filterContext.HttpContext.Items[StopwatchKey] = Stopwatch.StartNew();
        }

        public override void OnResultExecuted(ResultExecutedContext filterContext)
        {
            var stopwatch = filterContext.HttpContext.Items[StopwatchKey] as Stopwatch;
            if (stopwatch == null)
            {
                return;
            }
            stopwatch.Stop();
            var threshold = Config.Instance.ActionExecutingThreshold;
            if (threshold > 0 && stopwatch.ElapsedMilliseconds > threshold)
            {
                Logger.Warn(string.Format("请求耗时 {0} 毫秒：{1}", stopwatch.ElapsedMilliseconds,
                    filterContext.HttpContext.Request.RawUrl));
            }
        }
    }
}
