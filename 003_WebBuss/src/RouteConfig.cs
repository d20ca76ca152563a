/*
 * Sets the application's root routes: resource handlers and common static file types bypass MVC,
 * and every other URL falls to a default route.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace WebBuss
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // Route constraints must match the whole value, so "Scripts/app.js" matches and is
            // left to the static file handler.
            routes.IgnoreRoute("{*fileType}", new { fileType = @".*\.(gif|js|jpg|png|xml|ico|swf|jpeg|bmp|txt|asp|rar?)" });
            
            // An empty path goes to Account/LogOn, and the namespace limits matching to
            // controllers in WebBuss.Controllers.
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Account", action = "LogOn", id = UrlParameter.Optional },
                namespaces: new string[] { "WebBuss.Controllers" }
            );
        }
    }
}
