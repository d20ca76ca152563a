/*
 * Registers the Supplier area's three routes, tried in order: Business, Sys and a default route
 * whose controller lookup is restricted to WebBuss.Areas.Supplier.Controllers.
 */
using System.Web.Mvc;

namespace WebBuss.Areas.Supplier
{
    public class SupplierAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Supplier";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // For example, "Supplier/Business/ReturnOrder/Detail/42" matches here and calls
            // ReturnOrderController.Detail with id "42"; without an action segment, Index is used.
            context.MapRoute(
                "Supplier_Business",
                "Supplier/Business/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );

            context.MapRoute(
                "Supplier_Sys",
                "Supplier/Sys/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );

            // Placed last because its pattern would also match the Business and Sys URLs, reading
            // "Business" or "Sys" as the controller name.
            context.MapRoute(
                "Supplier_default",
                "Supplier/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new string[] { "WebBuss.Areas.Supplier.Controllers" }
            );
        }
    }
}
