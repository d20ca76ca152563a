/*
 * Registers the Bills area routes: one for controllers in the Business namespace and one for the
 * rest of the area.
 */
using System.Web.Mvc;

namespace WebBuss.Areas.Bills
{
    public class BillsAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Bills";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // This route is mapped first so that it matches first.
            // "Bills/Business/Checking/Edit/5" gives controller Checking in the Business
            // namespace, whereas the default route would read it as controller Business, action
            // Checking.
            context.MapRoute(
                "Bills_Business",
                "Bills/Business/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new string[] { "WebBuss.Areas.Bills.Controllers.Business" }
            );

            context.MapRoute(
                "Bills_default",
                "Bills/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new string[] { "WebBuss.Areas.Bills.Controllers" }
            );
        }
    }
}
