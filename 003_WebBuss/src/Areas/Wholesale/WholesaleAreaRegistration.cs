/*
 * Registers the Wholesale area's two routes, each limited to its own controller namespace, with
 * action defaulting to Index and id optional.
 */
using System.Web.Mvc;

namespace WebBuss.Areas.Wholesale
{
    public class WholesaleAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Wholesale";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Registered first because the default pattern would also match Wholesale/Business/...
            // and read Business as a controller name.
            context.MapRoute(
                "Wholesale_Business",
                "Wholesale/Business/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new string[] { "WebBuss.Areas.Wholesale.Controllers.Business" }
            );
            context.MapRoute(
                "Wholesale_default",
                "Wholesale/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new string[] { "WebBuss.Areas.Wholesale.Controllers" }
            );
        }
    }
}
