/*
 * Registers global MVC filters: the standard error handler, an application-initialization error
 * filter, a log4net exception filter and a stopwatch attribute, in that order.
 */
using System.Web.Mvc;

using WebBuss.Filters;

namespace WebBuss
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
            filters.Add(new ApplicationIntializationErrorFilter());
            filters.Add(new Log4NetExceptionFilter());
            filters.Add(new StopwatchAttribute());
        }
    }
}
