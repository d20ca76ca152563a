/*
 * Registers the Franchisee MVC area with two routes, each limited to its own controller namespace,
 * where the action defaults to Index and the id segment is optional.
 */
using System.Web.Mvc;

namespace WebBuss.Areas.Franchisee 
{
    public class FranchiseeAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Franchisee";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Routes are tried in the order they are added, so Franchisee/Business/Orders/List
            // reaches the Orders controller in the Business namespace before the general route
            // below could read Business as a controller name.
            context.MapRoute(
                "Franchisee_Business",
                "Franchisee/Business/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new[] { "WebBuss.Areas.Franchisee.Controllers.Business" }
            );

            context.MapRoute(
                "Franchisee_default",
                "Franchisee/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new[] { "WebBuss.Areas.Franchisee.Controllers" }
            );
        }
    }
}
