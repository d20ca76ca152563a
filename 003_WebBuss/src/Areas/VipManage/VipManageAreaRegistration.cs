/*
 * Registers the VipManage area with ASP.NET MVC by mapping two routes, each limited to its own
 * controller namespace.
 */
using System.Web.Mvc;

namespace WebBuss.Areas.VipManage
{
    public class VipManageAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "VipManage";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Mapped before the general route so VipManage/Business URLs resolve against the
            // Business namespace instead of treating Business as a controller name.
            context.MapRoute(
                "VipManage_Business",
                "VipManage/Business/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new[] { "WebBuss.Areas.VipManage.Controllers.Business" }
            );

            context.MapRoute(
                "VipManage_default",
                "VipManage/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new[] { "WebBuss.Areas.VipManage.Controllers" }
            );
        }
    }
}
