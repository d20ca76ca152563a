using System;
using System.Web.Mvc;

namespace WebBuss.Filters
{
    /// <summary>
    /// Stops every request while a start-up task has failed: AppInitialization records the error in
    /// Application["app_initialization_error"], and this filter shows it on the Error page instead of
    /// running the action.
    /// </summary>
    public class ApplicationIntializationErrorFilter : IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationContext filterContext)
        {
            var error = filterContext.HttpContext.Application["app_initialization_error"] as Exception;
            if (error == null)
            {
                return;
            }
            var controllerName = (string)filterContext.RouteData.Values["controller"];
            var actionName = (string)filterContext.RouteData.Values["action"];
            filterContext.HttpContext.Response.StatusCode = 500;
            filterContext.Result = new ViewResult
            {
                ViewName = "Error",
                ViewData = new ViewDataDictionary<HandleErrorInfo>(new HandleErrorInfo(error, controllerName, actionName))
            };
        }
    }
}
